/*
 * Reproduces program starts over the JSON files in the test run's base folder. It can delete the
 * files, start a new ProgramSettingsClass that alone is subscribed to the events, and save a known
 * set of commands before loading them into a second start. Tests using it rely on running one at a
 * time, since they share these files and the static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace BoberMate.Tests
{
    /// <summary>
    /// Starts ProgramSettingsClass as MainWindow does, over the save files beside the test run.
    /// </summary>
    public static class SaveFiles
    {
        /// <summary>
        /// Written by the launch test and started by the "запусти скрипт" command.
        /// </summary>
        public static readonly string LaunchScriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "launch-script.sh");
        /// <summary>
        /// Never created, so the "открой пропажу" command fails to start.
        /// </summary>
        public static readonly string MissingProgramPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "no-such-program.sh");

        /// <summary>
        /// Uses the same file names as ProgramSettingsClass; File.Delete does nothing when a file
        /// is absent.
        /// </summary>
        public static void Delete()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.json"));
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Commands.json"));
        }

        /// <summary>
        /// A new start: the previous instances leave the events, as they would with the program closed.
        /// </summary>
        public static ProgramSettingsClass StartProgramSettings()
        {
            // Field-like events keep their delegates in private static fields of EventManager;
            // setting each to null drops every subscriber, so older instances no longer load or
            // save.
            foreach (FieldInfo field in typeof(EventManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                field.SetValue(null, null);
            }
            ProgramSettingsClass programSettings = new ProgramSettingsClass();
            // Subscribes only this instance to the load and save events.
            programSettings.Start();
            return programSettings;
        }

        /// <summary>
        /// Saves one command of every type, starts again, loads them back and hands the loaded
        /// instance to CommandClass, as its Start does.
        /// </summary>
        public static ProgramSettingsClass LoadSavedCommands()
        {
            Delete();
            ProgramSettingsClass firstStart = StartProgramSettings();
            // Writes default settings, so the reloaded instance has a non-null CurrentSettings,
            // which Translate needs for its address.
            EventManager.SaveSettingsVoid();
            CommandsInfo commands = firstStart.CurrentCommands;
            commands.CoinCommandsDictionary.Add("Монетка", new CoinCommandInfo { ColorCode = "#6D6F78", ActivationWords = new List<string> { "брось монетку" }, Answer = "Монетка:" });
            commands.CubeCommandsDictionary.Add("Кубик", new CubeCommandInfo { ActivationWords = new List<string> { "брось кубик" }, Answer = "Выпало" });
            commands.TranslateCommandsDictionary.Add("Перевод", new TranslateCommandInfo { ActivationWords = new List<string> { "переведи" }, Answer = "Перевод:" });
            commands.ReadTheTextCommandsDictionary.Add("Чтение", new ReadTheTextCommandInfo { ActivationWords = new List<string> { "прочитай" }, Answer = "Читаю:" });
            commands.PauseCommandsDictionary.Add("Пауза", new PauseCommandInfo { ActivationWords = new List<string> { "пауза" }, Answer = "Пауза" });
            // With an empty answer, the calculator reply is just the expression and its value.
            commands.CalculateCommandsDictionary.Add("Калькулятор", new CalculateCommandInfo { ActivationWords = new List<string> { "посчитай" }, Answer = string.Empty });
            commands.LaunchCommandsDictionary.Add("Скрипт", new LaunchCommandInfo { ActivationWords = new List<string> { "запусти скрипт" }, PathsToProgram = new List<string> { LaunchScriptPath }, Answer = "Запускаю" });
            // A second launch command whose path does not exist, for the failure test.
            commands.LaunchCommandsDictionary.Add("Пропажа", new LaunchCommandInfo { ActivationWords = new List<string> { "открой пропажу" }, PathsToProgram = new List<string> { MissingProgramPath }, Answer = "Открываю" });
            // One command with two activation words, both of which must reach the lookup.
            commands.CodeCommandsDictionary.Add("Код", new CodeCommandInfo { ActivationWords = new List<string> { "кодовое слово", "пароль" }, Answer = "Код принят" });
            // Only the next start's load brings these commands back and builds their activation
            // words.
            firstStart.SaveCommands();

            ProgramSettingsClass nextStart = StartProgramSettings();
            // Reads both files into nextStart and builds its activation-word lookup.
            EventManager.LoadSettingsVoid();
            // Sets CommandClass's private static settings field by reflection, because
            // CommandClass.Start would read it from the main window.
            typeof(CommandClass).GetField("_programSettingsClass", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, nextStart);
            return nextStart;
        }
    }
}
