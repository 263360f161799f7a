/*
 * Loads and saves the program's settings and commands as indented JSON files in the application's
 * base folder. It also builds the lookup from every activation word to the handler of its command.
 * Start must run first, because settings load and save only when EventManager raises
 * LoadedSettings or SavedSettings; SaveCommands is instead called directly.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace BoberMate
{
    /// <summary>
    /// Holds the settings, the commands and the activation words, and keeps the settings and the
    /// commands in two JSON files beside the exe.
    /// </summary>
    public class ProgramSettingsClass
    {
        /// <summary>
        /// Translate reads the service address from here, so this must be non-null before a
        /// translate command runs.
        /// </summary>
        public SettingsInfo CurrentSettings;
        public CommandsInfo CurrentCommands = new CommandsInfo();
        public List<string> VoicesList = new List<string>();
        public Dictionary<string, MicrophoneInfo> MicrophoneDictionary = new Dictionary<string, MicrophoneInfo>();
        /// <summary>
        /// Maps each lower-cased activation word to a handler; the handler takes the rest of the
        /// phrase and the activation word as objects and casts both to string.
        /// </summary>
        public Dictionary<string, Func<object, object, ConstClass.OperationAnswer>> AllKeysDictionary = new Dictionary<string, Func<object, object, ConstClass.OperationAnswer>>();

        private readonly string _settingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.json");
        private readonly string _commandsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Commands.json");

        public void Start()
        {
            // Every call adds another subscription, so calling Start twice on one instance would
            // make each event load or save twice.
            EventManager.SavedSettings += SaveSettings;
            EventManager.LoadedSettings += LoadSettings;
        }

        /// <summary>
        /// With no settings file CurrentSettings stays null, so LaunchProgram writes the defaults.
        /// </summary>
        private void LoadSettings()
        {
            if (File.Exists(_settingsPath))
            {
                CurrentSettings = JsonConvert.DeserializeObject<SettingsInfo>(File.ReadAllText(_settingsPath));
            }

            // A missing file leaves the current value, so on a first start CurrentCommands keeps
            // its empty dictionaries.
            if (File.Exists(_commandsPath))
            {
                // Replaces the whole object; handlers reach it through this field, so they see the
                // newly loaded commands.
                CurrentCommands = JsonConvert.DeserializeObject<CommandsInfo>(File.ReadAllText(_commandsPath));
            }

            // Те же обработчики, что добавляет SaveTilesButton_Click
            AllKeysDictionary.Clear();
            // Clearing first drops the words of deleted commands; types are added in this order,
            // so a word used by two types maps to the later one, for example to CodeWords over
            // Coin.
            AddActivationWords(CurrentCommands.CoinCommandsDictionary.Values, (value, command) => BoberMate.CommandClass.Coin((string)command));
            AddActivationWords(CurrentCommands.CubeCommandsDictionary.Values, (value, command) => BoberMate.CommandClass.Cube((string)command));
            // Only translate, read and calculate use the rest of the phrase; the other handlers
            // ignore their first argument.
            AddActivationWords(CurrentCommands.TranslateCommandsDictionary.Values, (text, command) => BoberMate.CommandClass.Translate((string)text, (string)command));
            AddActivationWords(CurrentCommands.ReadTheTextCommandsDictionary.Values, (text, command) => BoberMate.CommandClass.ReadTheText((string)text, (string)command));
            AddActivationWords(CurrentCommands.PauseCommandsDictionary.Values, (value, command) => BoberMate.CommandClass.Pause((string)command));
            AddActivationWords(CurrentCommands.CalculateCommandsDictionary.Values, (text, command) => BoberMate.CommandClass.Calculate((string)text, (string)command));
            AddActivationWords(CurrentCommands.LaunchCommandsDictionary.Values, (value, command) => BoberMate.CommandClass.Launch((string)command));
            AddActivationWords(CurrentCommands.CodeCommandsDictionary.Values, (value, command) => BoberMate.CommandClass.CodeWords((string)command));
        }

        private void AddActivationWords(IEnumerable<CommandInfo> commands, Func<object, object, ConstClass.OperationAnswer> handler)
        {
            foreach (CommandInfo command in commands)
            {
                foreach (string activationWord in command.ActivationWords)
                {
                    // Keys are lower-cased and the indexer overwrites, so a word repeated across
                    // commands keeps the last handler instead of throwing as Add would.
                    AllKeysDictionary[activationWord.ToLower()] = handler;
                }
            }
        }

        private void SaveSettings()
        {
            if (CurrentSettings == null)
            {
                // With nothing loaded, the defaults of SettingsInfo are written, which is how a
                // first start gets a settings file.
                CurrentSettings = new SettingsInfo();
            }

            File.WriteAllText(_settingsPath, JsonConvert.SerializeObject(CurrentSettings, Formatting.Indented));
        }

        public void SaveCommands()
        {
            // Overwrites the whole file with the current commands.
            File.WriteAllText(_commandsPath, JsonConvert.SerializeObject(CurrentCommands, Formatting.Indented));
        }
    }
}
