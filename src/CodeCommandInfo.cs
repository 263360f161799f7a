/*
 * Marks code-word commands, which add no fields to CommandInfo.
 */
namespace BoberMate
{
    public class CodeCommandInfo : CommandInfo
    {
    }
}
