/*
 * Marks coin-toss commands, which add no fields to CommandInfo.
 */
namespace BoberMate
{
    public class CoinCommandInfo : CommandInfo
    {
    }
}
