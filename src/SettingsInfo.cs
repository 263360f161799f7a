namespace BoberMate
{
    /// <summary>
    /// The settings the user picks; saved to Settings.json beside the exe.
    /// </summary>
    public class SettingsInfo
    {
        public string RussianVoice = string.Empty;
        public string EnglishVoice = string.Empty;
        public string ModelPath = string.Empty;
        public MicrophoneInfo SelectedMicrophone = new MicrophoneInfo();
        public int RequiredPercentageOfCompliance = 70;
        public bool AutoStartAssistant;
        // Адрес сервиса перевода, текст дописывается в конец
        public string TranslateServiceAddress = "https://translate.googleapis.com/translate_a/single?client=gtx&sl=ru&tl=en&dt=t&q=";
    }
}
