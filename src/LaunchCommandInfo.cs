/*
 * Holds the launch command, the only type adding data: the paths it starts.
 */
using System.Collections.Generic;

namespace BoberMate
{
    public class LaunchCommandInfo : CommandInfo
    {
        public List<string> PathsToProgram = new List<string>();
    }
}
