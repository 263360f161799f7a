/*
 * Checks that settings and commands survive a save and a fresh start, and what a first start
 * without files looks like. Each fresh start clears EventManager's subscribers first, so a raised
 * event reaches only the newest instance. Saving and loading are driven through the events, as the
 * program drives them.
 */
using System.Linq;
using Xunit;

namespace BoberMate.Tests
{
    [Collection("Save files")]
    public class ProgramSettingsClassTests
    {
        [Fact]
        public void SavedSettingsComeBackAtTheNextStart()
        {
            // Starts from no files, so nothing left by another test leaks in.
            SaveFiles.Delete();
            ProgramSettingsClass firstStart = SaveFiles.StartProgramSettings();
            firstStart.CurrentSettings = new SettingsInfo
            {
                RussianVoice = "Microsoft Irina Desktop",
                EnglishVoice = "Microsoft Zira Desktop",
                ModelPath = "/Models/vosk-model-small-ru",
                SelectedMicrophone = new MicrophoneInfo { Name = "USB Microphone", Number = 1, SampleRate = 48000, Channels = 1 },
                RequiredPercentageOfCompliance = 85,
                AutoStartAssistant = true
            };
            // Only firstStart is subscribed now, so its settings are the ones written.
            EventManager.SaveSettingsVoid();

            // The new start unsubscribes firstStart, so the load fills only nextStart.
            ProgramSettingsClass nextStart = SaveFiles.StartProgramSettings();
            EventManager.LoadSettingsVoid();

            SettingsInfo settings = nextStart.CurrentSettings;
            Assert.Equal("Microsoft Irina Desktop", settings.RussianVoice);
            Assert.Equal("Microsoft Zira Desktop", settings.EnglishVoice);
            Assert.Equal("/Models/vosk-model-small-ru", settings.ModelPath);
            // Compares the nested microphone as one tuple, so a mismatch shows all four values
            // together.
            Assert.Equal(("USB Microphone", 1, 48000, 1), (settings.SelectedMicrophone.Name, settings.SelectedMicrophone.Number, settings.SelectedMicrophone.SampleRate, settings.SelectedMicrophone.Channels));
            Assert.Equal(85, settings.RequiredPercentageOfCompliance);
            Assert.True(settings.AutoStartAssistant);
        }

        [Fact]
        public void FirstStartKeepsSettingsNullUntilSaveWritesTheDefaults()
        {
            SaveFiles.Delete();
            ProgramSettingsClass firstStart = SaveFiles.StartProgramSettings();
            // With no files, loading changes nothing.
            EventManager.LoadSettingsVoid();

            Assert.Null(firstStart.CurrentSettings);
            // The field initialiser leaves empty dictionaries rather than null, so the command
            // lookup can be built without files.
            Assert.Empty(firstStart.CurrentCommands.CodeCommandsDictionary);
            Assert.Empty(firstStart.AllKeysDictionary);

            // CurrentSettings is null here, so SaveSettings creates and writes the defaults.
            EventManager.SaveSettingsVoid();
            ProgramSettingsClass nextStart = SaveFiles.StartProgramSettings();
            EventManager.LoadSettingsVoid();

            SettingsInfo settings = nextStart.CurrentSettings;
            Assert.Equal(string.Empty, settings.RussianVoice);
            Assert.Equal(string.Empty, settings.EnglishVoice);
            Assert.Equal(string.Empty, settings.ModelPath);
            Assert.Equal(string.Empty, settings.SelectedMicrophone.Name);
            // Checks the default only as a valid percentage, not its exact value.
            Assert.InRange(settings.RequiredPercentageOfCompliance, 0, 100);
            Assert.False(settings.AutoStartAssistant);
        }

        [Fact]
        public void SavedCommandsComeBackWithEveryActivationWord()
        {
            ProgramSettingsClass programSettings = SaveFiles.LoadSavedCommands();

            CommandsInfo commands = programSettings.CurrentCommands;
            // Activation words come back in the order they were saved.
            Assert.Equal(new[] { "кодовое слово", "пароль" }, commands.CodeCommandsDictionary["Код"].ActivationWords);
            Assert.Equal("Код принят", commands.CodeCommandsDictionary["Код"].Answer);
            Assert.Equal("#6D6F78", commands.CoinCommandsDictionary["Монетка"].ColorCode);
            Assert.Equal(new[] { SaveFiles.LaunchScriptPath }, commands.LaunchCommandsDictionary["Скрипт"].PathsToProgram);
            // Ten words from nine commands, because the code command has two; both sides are
            // sorted because dictionary key order is not part of the check.
            Assert.Equal(
                new[] { "брось монетку", "брось кубик", "переведи", "прочитай", "пауза", "посчитай", "запусти скрипт", "открой пропажу", "кодовое слово", "пароль" }.OrderBy(word => word),
                programSettings.AllKeysDictionary.Keys.OrderBy(word => word));
        }
    }
}
