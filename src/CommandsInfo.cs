/*
 * Groups the user's commands into eight dictionaries, one per command type, each keyed by command
 * name. Newtonsoft serialises these public fields to and from the commands file. Loading walks
 * every dictionary's values to collect activation words, and each handler searches its own type's
 * dictionary by activation word rather than by key.
 */
using System.Collections.Generic;

namespace BoberMate
{
    /// <summary>
    /// The user's commands, command name to command, one dictionary per type; saved to
    /// Commands.json beside the exe.
    /// </summary>
    public class CommandsInfo
    {
        /// <summary>
        /// Keys must be unique within one type; the same name may appear under different types.
        /// </summary>
        public Dictionary<string, CoinCommandInfo> CoinCommandsDictionary = new Dictionary<string, CoinCommandInfo>();
        public Dictionary<string, CubeCommandInfo> CubeCommandsDictionary = new Dictionary<string, CubeCommandInfo>();
        public Dictionary<string, TranslateCommandInfo> TranslateCommandsDictionary = new Dictionary<string, TranslateCommandInfo>();
        public Dictionary<string, ReadTheTextCommandInfo> ReadTheTextCommandsDictionary = new Dictionary<string, ReadTheTextCommandInfo>();
        public Dictionary<string, PauseCommandInfo> PauseCommandsDictionary = new Dictionary<string, PauseCommandInfo>();
        public Dictionary<string, CalculateCommandInfo> CalculateCommandsDictionary = new Dictionary<string, CalculateCommandInfo>();
        public Dictionary<string, LaunchCommandInfo> LaunchCommandsDictionary = new Dictionary<string, LaunchCommandInfo>();
        public Dictionary<string, CodeCommandInfo> CodeCommandsDictionary = new Dictionary<string, CodeCommandInfo>();
    }
}
