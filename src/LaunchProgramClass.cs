/*
 * Runs the start-up pass for the main window: it greets the user by time of day, shows whether
 * Windows autostart is on, and fills the voice, microphone and model pickers with buttons. It then
 * restores saved choices into those pickers. Start must run first, because it stores the main
 * window and subscribes LaunchProgram to EventManager.LaunchedProgram, and LaunchProgram reads
 * that stored window. Every picker button comes from GetButtonPanel. The assistant is switched on
 * automatically only when every saved choice still matches something found on this machine.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using NAudio.CoreAudioApi;
using Microsoft.Win32;
using Vosk;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Input;
using System.Speech.Synthesis;

namespace BoberMate
{
    public class LaunchProgramClass
    {
        /// <summary>
        /// Set by Start and used by every later method here, including GetButtonPanel when it looks
        /// up the button template resource.
        /// </summary>
        private MainWindow _mainWindow;

        /// <summary>
        /// Must run once the application's main window exists; if the current main window is not a
        /// MainWindow, the field stays null and LaunchProgram would fail on its first use.
        /// </summary>
        public void Start()
        {
            _mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            EventManager.LaunchedProgram += LaunchProgram;
        }

        public void LaunchProgram()
        {
            // Hours 0–5 give the night greeting, 6–11 morning, 12–17 day and 18–23 evening; for
            // example, hour 17 fails the first two tests and passes time < 18, so it gives the day
            // greeting.
            int time = DateTime.Now.Hour;

            if (time < 6)
            {
                _mainWindow.VoiceAssistantMessageText.Text = "Доброй ночи, ";
            }
            else if (time < 12)
            {
                _mainWindow.VoiceAssistantMessageText.Text = "Доброе утро, ";
            }
            else if (time < 18)
            {
                _mainWindow.VoiceAssistantMessageText.Text = "Добрый день, ";
            }
            else
            {
                _mainWindow.VoiceAssistantMessageText.Text = "Добрый вечер, ";
            }

            // Appends to whichever greeting was picked, so any later error text lands after the
            // name.
            _mainWindow.VoiceAssistantMessageText.Text += Environment.UserName + " ^_^";

            try
            {
                /**** Проверка на включённую опцию "Автозапуск с Windows" ****/
                if (CheckIfTaskExists())
                {
                    // The box is only ever set here, never cleared, so it keeps its designer
                    // default when the registry value is absent.
                    _mainWindow.ExeAutoStartCheckBox.IsChecked = true;
                }

                /**** Заполнение ComboBox'ов (голосы, устройства захвата звука, доступные модели) ****/
                SpeechSynthesizer synthesizer = new SpeechSynthesizer();

                List<string> availableVoices = new List<string>();

                foreach (var voice in synthesizer.GetInstalledVoices())
                {
                    availableVoices.Add(voice.VoiceInfo.Name);
                }
                // The voice names are already copied into the list as strings, so the synthesizer
                // is no longer needed.
                synthesizer.Dispose();
                // This list is also used below to check that the saved voices are still installed.
                _mainWindow.ProgramSettingsClass.VoicesList = availableVoices;

                _mainWindow.RussianVoiceButton.Content = "Выберите доступный голос";

                // Both voice panels are built from the same installed-voice list, so either
                // language setting can name any installed voice.
                foreach (var voice in _mainWindow.ProgramSettingsClass.VoicesList)
                {
                    // Children.Count is read before the Add below, so it equals the new button's
                    // index, and only the first button gets the top margin.
                    Button button = GetButtonPanel(voice, _mainWindow.RussianVoicePanel.Children.Count, _mainWindow.RussianVoicePanel.Width);

                    button.Click += _mainWindow.RussianVoicePanelButton_Click;

                    _mainWindow.RussianVoicePanel.Children.Add(button);
                }

                _mainWindow.EnglishVoiceButton.Content = "Выберите доступный голос";

                foreach (var voice in _mainWindow.ProgramSettingsClass.VoicesList)
                {
                    Button button = GetButtonPanel(voice, _mainWindow.EnglishVoicePanel.Children.Count, _mainWindow.EnglishVoicePanel.Width);

                    button.Click += _mainWindow.EnglishVoicePanelButton_Click;

                    _mainWindow.EnglishVoicePanel.Children.Add(button);
                }

                // The default capture device for the multimedia role gets number 0, and the other
                // active devices follow in enumeration order, skipping the default by name. For
                // example, with default "A" and devices [B, A, C], A=0, B=1, C=2.
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                MMDevice defaultDevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
                MMDeviceCollection devices = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                int number = 0;

                _mainWindow.ProgramSettingsClass.MicrophoneDictionary.Add
                (
                    defaultDevice.FriendlyName,
                    new MicrophoneInfo
                    {
                        Name = defaultDevice.FriendlyName,
                        Number = number++,
                        SampleRate = defaultDevice.AudioClient.MixFormat.SampleRate,
                        Channels = defaultDevice.AudioClient.MixFormat.Channels
                    }
                );

                foreach (var device in devices)
                {
                    // The default device was already added before the loop, so this check keeps it
                    // from being added twice under the same key.
                    if (device.FriendlyName != defaultDevice.FriendlyName)
                    {
                        _mainWindow.ProgramSettingsClass.MicrophoneDictionary.Add
                        (
                            device.FriendlyName,
                            new MicrophoneInfo
                            {
                                Name = device.FriendlyName,
                                Number = number++,
                                SampleRate = device.AudioClient.MixFormat.SampleRate,
                                Channels = device.AudioClient.MixFormat.Channels
                            }
                        );
                    }

                    // A button is added for every active device, including the default, whether or
                    // not it was added to the dictionary on this pass.
                    Button button = GetButtonPanel(device.FriendlyName, _mainWindow.MicrophonePanel.Children.Count, _mainWindow.MicrophonePanel.Width);

                    button.Click += _mainWindow.MicrophonePanelButton_Click;

                    _mainWindow.MicrophonePanel.Children.Add(button);
                }

                _mainWindow.MicrophoneButton.Content = "Выберите доступный микрофон";

                List<string> availableModels = new List<string>();

                // Creating the folder when it is missing lets the enumeration below succeed with
                // zero models instead of failing.
                if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models")))
                {
                    Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models"));
                }

                foreach (var directory in Directory.GetDirectories(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models")))
                {
                    // The full directory path is stored, so a saved ModelPath has to match that
                    // exact path to be restored.
                    availableModels.Add(directory);

                    Button button = GetButtonPanel(directory, _mainWindow.ModelPathPanel.Children.Count, _mainWindow.ModelPathPanel.Width);

                    button.Click += _mainWindow.ModelPathPanelButton_Click;

                    _mainWindow.ModelPathPanel.Children.Add(button);
                }

                _mainWindow.ModelPathButton.Content = "Выберите доступную модель";


                /**** Установка настроек программы ****/
                if (_mainWindow.ProgramSettingsClass.CurrentSettings != null)
                {
                    // Starts true and is cleared by each saved choice that is empty or no longer
                    // available, and by a disabled autostart option; it ends up true only when all
                    // of them pass.
                    bool autoStart = true;

                    if (_mainWindow.ProgramSettingsClass.CurrentSettings.RussianVoice != string.Empty && availableVoices.Contains(_mainWindow.ProgramSettingsClass.CurrentSettings.RussianVoice))
                    {
                        _mainWindow.RussianVoiceButton.Content = _mainWindow.ProgramSettingsClass.CurrentSettings.RussianVoice;
                    }
                    else
                    {
                        autoStart = false;
                    }

                    if (_mainWindow.ProgramSettingsClass.CurrentSettings.EnglishVoice != string.Empty && availableVoices.Contains(_mainWindow.ProgramSettingsClass.CurrentSettings.EnglishVoice))
                    {
                        _mainWindow.EnglishVoiceButton.Content = _mainWindow.ProgramSettingsClass.CurrentSettings.EnglishVoice;
                    }
                    else
                    {
                        autoStart = false;
                    }

                    // The saved microphone is only restored if its name is still a key in the
                    // dictionary built from the current devices.
                    if ((object)_mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone != (object)new MicrophoneInfo() && _mainWindow.ProgramSettingsClass.MicrophoneDictionary.ContainsKey(_mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Name))
                    {
                        _mainWindow.MicrophoneButton.Content = _mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Name;
                        _mainWindow.SampleRateText.Text = _mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.SampleRate.ToString();
                        _mainWindow.ChannelsText.Text = _mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Channels.ToString();
                        // The saved number is replaced with the one assigned on this run, because
                        // numbering depends on the current default device and enumeration order.
                        _mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Number = _mainWindow.ProgramSettingsClass.MicrophoneDictionary[_mainWindow.MicrophoneButton.Content.ToString()].Number;
                    }
                    else
                    {
                        autoStart = false;
                    }

                    if (_mainWindow.ProgramSettingsClass.CurrentSettings.ModelPath != string.Empty && availableModels.Contains(_mainWindow.ProgramSettingsClass.CurrentSettings.ModelPath))
                    {
                        _mainWindow.ModelPathButton.Content = _mainWindow.ProgramSettingsClass.CurrentSettings.ModelPath;
                    }
                    else
                    {
                        autoStart = false;
                    }

                    // This value is shown without any check and does not affect the autostart
                    // decision.
                    _mainWindow.PercentageOfCompliance.Text = _mainWindow.ProgramSettingsClass.CurrentSettings.RequiredPercentageOfCompliance.ToString();
                    
                    if (_mainWindow.ProgramSettingsClass.CurrentSettings.AutoStartAssistant)
                    {
                        _mainWindow.AutoStartCheckBox.IsChecked = _mainWindow.ProgramSettingsClass.CurrentSettings.AutoStartAssistant;
                    }
                    else
                    {
                        autoStart = false;
                    }

                    if (_mainWindow.ProgramSettingsClass.CurrentSettings.AutoStartAssistant && autoStart)
                    {
                        // Reached only when all four pickers were restored and the autostart
                        // option is on.
                        EventManager.SwitchOperatingModeVoid();
                    }
                }
                else
                {
                    // With no loaded settings, the save routine runs right away and no saved
                    // choices are applied.
                    EventManager.SaveSettingsVoid();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above stops the rest of the setup and is shown
                // below the greeting after a blank line, with its full ToString text.
                _mainWindow.VoiceAssistantMessageText.Text += $"\n\nОшибка! {ex}";
            }
        }

        /// <summary>
        /// Reports whether a value with the fixed name exists under the current user's Run key. It
        /// returns false when the key cannot be opened or when anything throws, so a registry
        /// failure reads the same as autostart being off.
        /// </summary>
        private bool CheckIfTaskExists()
        {
            try
            {
                string appName = "MyApplication";

                string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

                // The key is opened writable even though it is only read here; disposing it
                // through using closes the handle on every return path.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
                {
                    if (key == null)
                    {
                        Console.WriteLine("Не удалось получить доступ к ключу реестра.");
                        return false;
                    }

                    if (key.GetValue(appName) != null)
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds one picker row with the given text. A childNumber of 0 gives it a 15-unit top
        /// margin to separate the first row from what is above it, and later rows get none. Width
        /// is taken from the caller's panel so rows fill it; the template comes from the main
        /// window's resources, so this needs Start to have run.
        /// </summary>
        public Button GetButtonPanel(string buttonText, int childNumber, double width)
        {
            return new Button
            {
                Content = new TextBlock
                {
                    Text = buttonText,
                    Margin = new Thickness(12, 0, 0, 0)
                },
                Padding = new Thickness(12, 0, 0, 0),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4E5058")),
                Foreground = Brushes.White,
                Cursor = System.Windows.Input.Cursors.Hand,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(12, 0, 0, 0),
                Height = 31,
                Margin = new Thickness(0, childNumber == 0 ? 15 : 0, 0, 0),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Width = width,
                FontFamily = new System.Windows.Media.FontFamily(new Uri(@"pack://application:,,,/"), "./fonts/#Onest Medium"),
                Template = (ControlTemplate)_mainWindow.FindResource("PanelButtonTemplate")
            };
        }
    }
}
