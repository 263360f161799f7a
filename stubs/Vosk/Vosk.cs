// Stand-in for the Vosk speech recogniser (its package is not served here): it recognises nothing.
namespace Vosk
{
    /// <summary>
    /// Library-wide switches of the recogniser; the stand-in has nothing to switch.
    /// </summary>
    public static class Vosk
    {
        public static void SetLogLevel(int level)
        {
        }

        public static void GpuInit()
        {
        }
    }

    /// <summary>
    /// A model folder; the stand-in loads nothing from it.
    /// </summary>
    public class Model
    {
        public Model(string path)
        {
        }
    }

    /// <summary>
    /// Every buffer ends an utterance with empty text, in Vosk's JSON layout that AssistantWork cuts
    /// by position.
    /// </summary>
    public class VoskRecognizer
    {
        public VoskRecognizer(Model model, float sampleRate)
        {
        }

        public bool AcceptWaveform(byte[] data, int length)
        {
            return true;
        }

        public string Result()
        {
            return "{\n  \"text\" : \"\"\n}";
        }

        public string PartialResult()
        {
            return "{\n  \"partial\" : \"\"\n}";
        }
    }
}
