/*
 * Marks media-pause commands, which add no fields to CommandInfo.
 */
namespace BoberMate
{
    public class PauseCommandInfo : CommandInfo
    {
    }
}
