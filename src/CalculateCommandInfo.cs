/*
 * Marks calculator commands, which add no fields to the shared CommandInfo ones.
 */
namespace BoberMate
{
    public class CalculateCommandInfo : CommandInfo
    {
    }
}
