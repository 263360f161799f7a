/*
 * Marks translation commands, which add no fields to CommandInfo.
 */
namespace BoberMate
{
    public class TranslateCommandInfo : CommandInfo
    {
    }
}
