using System.Collections.Generic;

namespace BoberMate
{
    /// <summary>
    /// What every command holds: its tile colour, the words that start it and the answer it leads
    /// its reply with.
    /// </summary>
    public class CommandInfo
    {
        public string ColorCode;
        public List<string> ActivationWords = new List<string>();
        public string Answer;
    }
}
