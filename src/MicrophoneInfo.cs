namespace BoberMate
{
    /// <summary>
    /// A capture device: its name, its number in the enumeration and its format.
    /// </summary>
    public class MicrophoneInfo
    {
        public string Name = string.Empty;
        public int Number;
        public int SampleRate;
        public int Channels;
    }
}
