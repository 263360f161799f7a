/*
 * Marks dice commands, which add no fields to CommandInfo.
 */
namespace BoberMate
{
    public class CubeCommandInfo : CommandInfo
    {
    }
}
