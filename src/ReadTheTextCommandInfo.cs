/*
 * Marks read-aloud commands, which add no fields to CommandInfo.
 */
namespace BoberMate
{
    public class ReadTheTextCommandInfo : CommandInfo
    {
    }
}
