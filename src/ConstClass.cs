namespace BoberMate
{
    /// <summary>
    /// Types shared by the window, the settings and the command handlers.
    /// </summary>
    public class ConstClass
    {
        public enum CommandType
        {
            Launch,
            Coin,
            Cube,
            Translate,
            ReadTheText,
            Pause,
            Calculate,
            CodeCommand
        }

        /// <summary>
        /// A command's reply: the text for the log and message box, and the text to speak.
        /// </summary>
        public class OperationAnswer
        {
            public string AnswerForLog;
            public string AnswerForVoice;
        }
    }
}
