/*
 * Runs the voice assistant: once Start hooks the mode-switch event, each switch either launches or
 * stops it. Launching checks both voices, the microphone and the Vosk model in turn and collects
 * the settings controls of the parts that failed. Any failure stops the assistant and opens
 * settings with those controls highlighted; otherwise recording begins. Each captured audio chunk
 * goes to the recognizer: partial text is shown live, and each final phrase is matched against the
 * command keys by edit distance, its handler is run on the rest of the phrase, and the answer is
 * logged and optionally spoken. _worked and _inProgress are shared by launch, stop and switch to
 * keep the toggle in step with the UI and to ignore switches while a launch or stop is running.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Speech.Synthesis;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Vosk;

namespace BoberMate
{
    public class AssistantWork
    {
        /// <summary>
        /// Created anew on each launch. StopAssistant touches it only when _worked is true, so a
        /// stop after a failed first launch never reaches it.
        /// </summary>
        WaveInEvent waveIn;
        private VoskRecognizer recognizer;
        private Model model;
        /// <summary>
        /// Holds the last partial text shown, so that identical partials are skipped. It is reset
        /// to null after each final phrase.
        /// </summary>
        private string currentResult = string.Empty;


        /// <summary>
        /// _worked is true between a successful launch and the next stop. _inProgress is true while
        /// a launch or stop is running, and it makes SwitchAssistant ignore toggles.
        /// </summary>
        bool _worked = false;
        bool _inProgress = false;

        /// <summary>
        /// Reused for voice output. TextVoiceover replaces it when a new answer arrives while it is
        /// still speaking.
        /// </summary>
        SpeechSynthesizer synth = new SpeechSynthesizer();
        MainWindow mainWindow;

        /// <summary>
        /// Assigned from outside, and both must be set before a launch or stop, since each of those
        /// recolors and relabels them.
        /// </summary>
        public Border SwitchControlButtonBorder;
        public TextBlock SwitchControlButtonTextBlock;

        /// <summary>
        /// Must run once before the assistant is used: it caches the main window that every other
        /// method writes to, and it subscribes the toggle to the mode-switch event.
        /// </summary>
        public void Start()
        {
            mainWindow = Application.Current.MainWindow as MainWindow;

            EventManager.SwitchingOperatingMode += SwitchAssistant;
        }

        /// <summary>
        /// A launch runs to its end here, awaiting the model load, while _inProgress blocks any
        /// further toggles.
        /// </summary>
        public async void SwitchAssistant()
        {
            if (_inProgress == false)
            {
                if (_worked == false)//Запуск
                {
                    await LaunchAssistant();
                }
                else//Остановка
                {
                    StopAssistant();
                }
            }
        }

        public async Task LaunchAssistant()
        {
            // A direct call made during a launch or stop returns at once.
            if (_inProgress == true) { return; }

            // Both texts are cleared so that each failing check below can tell from an empty
            // message whether it is the first failure and must write the heading.
            mainWindow.VoiceAssistantLogText.Text = string.Empty;
            mainWindow.VoiceAssistantMessageText.Text = string.Empty;

            _inProgress = true;
            mainWindow.BlackoutRectangle.Visibility = Visibility.Visible;
            mainWindow.VoiceAssistantLogText.Text += $"---Начало инициализации---\n\n";

            // The button is greyed and relabelled for the launch phase. It turns darker grey on
            // success, or red after StopAssistant.
            SwitchControlButtonBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#383A40"));
            SwitchControlButtonTextBlock.Text = "Запуск ассистента";

            // Collects the settings control tied to each failed check. All four checks run even
            // after a failure, so every problem is reported in one pass.
            List<object> objectsWithError = new List<object>();

            #region Русский голос

            try
            {
                mainWindow.VoiceAssistantLogText.Text += $"Голос для русского - {mainWindow.RussianVoiceButton.Content}.\n";

                // The voice is only tested here: SelectVoice throws when the configured voice
                // can't be selected, which lands in the catch. On success the synthesizer is
                // disposed right away.
                SpeechSynthesizer russianSynth = new SpeechSynthesizer();
                russianSynth.SelectVoice(mainWindow.ProgramSettingsClass.CurrentSettings.RussianVoice);
                russianSynth.Dispose();
                mainWindow.VoiceAssistantLogText.Text += $"Русский голос для озвучки инициализирован.\n\n";
            }
            catch
            {
                if (mainWindow.VoiceAssistantMessageText.Text == "")
                {
                    mainWindow.VoiceAssistantMessageText.Text = $"Не удалось запустить ассистента :(\n\n- Русский голос для озвучки не инициализирован.";
                }
                else
                {
                    mainWindow.VoiceAssistantMessageText.Text += $"\n- Русский голос для озвучки не инициализирован.";
                }

                mainWindow.VoiceAssistantLogText.Text += $"Ошибка! Русский голос для озвучки не инициализирован.\n\n";
                objectsWithError.Add(mainWindow.RussianVoiceButton);
            }
            #endregion

            #region Английский голос

            try
            {
                mainWindow.VoiceAssistantLogText.Text += $"Голос для английского - {mainWindow.EnglishVoiceButton.Content}.\n";

                SpeechSynthesizer englishSynth = new SpeechSynthesizer();
                englishSynth.SelectVoice(mainWindow.ProgramSettingsClass.CurrentSettings.EnglishVoice);
                englishSynth.Dispose();
                mainWindow.VoiceAssistantLogText.Text += $"Английский голос для озвучки инициализирован.\n\n";
            }
            catch
            {
                if (mainWindow.VoiceAssistantMessageText.Text == "")
                {
                    mainWindow.VoiceAssistantMessageText.Text = $"Не удалось запустить ассистента :(\n\n- Английский голос для озвучки не инициализирован.";
                }
                else
                {
                    mainWindow.VoiceAssistantMessageText.Text += $"\n- Английский голос для озвучки не инициализирован.";
                }
                mainWindow.VoiceAssistantLogText.Text += $"Ошибка! Английский голос для озвучки не инициализирован.\n\n";
                objectsWithError.Add(mainWindow.EnglishVoiceButton);
            }
            #endregion
            #region Микрофон
            try
            {
                mainWindow.VoiceAssistantLogText.Text += $"Инициализация микрофона...\n";
                mainWindow.VoiceAssistantLogText.Text += $"Выбранный микрофон - {mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Name} ({mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Number}).\n";
                mainWindow.VoiceAssistantLogText.Text += $"Частота дискретизации - {mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.SampleRate}.\n";
                mainWindow.VoiceAssistantLogText.Text += $"Кол-во каналов - {mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Channels}.\n";

                // Recording itself starts later in StartRecording, which has its own catch.
                waveIn = new WaveInEvent
                {
                    DeviceNumber = mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Number,
                    WaveFormat = new WaveFormat(mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.SampleRate, mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Channels)
                };
                mainWindow.VoiceAssistantLogText.Text += $"Микрофон инициализирован.\n\n";
            }
            catch
            {
                if (mainWindow.VoiceAssistantMessageText.Text == "")
                {
                    mainWindow.VoiceAssistantMessageText.Text = $"Не удалось запустить ассистента :(\n\n- Микрофон не инициализирован.";
                }
                else
                {
                    mainWindow.VoiceAssistantMessageText.Text += $"\n- Микрофон не инициализирован.";
                }
                mainWindow.VoiceAssistantLogText.Text += $"Ошибка! Микрофон не инициализирован.\n\n";
                objectsWithError.Add(mainWindow.MicrophoneButton);
            }
            #endregion
            #region Модель
            try
            {
                mainWindow.VoiceAssistantLogText.Text += $"Инициализация модели...\n";
                mainWindow.VoiceAssistantLogText.Text += $"Текущая модель - {mainWindow.ProgramSettingsClass.CurrentSettings.ModelPath}.\n";

                // The model folder must exist and contain at least one subfolder. Otherwise the
                // failure is reported without any exception being thrown.
                if (Directory.Exists(mainWindow.ProgramSettingsClass.CurrentSettings.ModelPath) && Directory.GetDirectories(mainWindow.ProgramSettingsClass.CurrentSettings.ModelPath).Length > 0)
                {
                    Vosk.Vosk.SetLogLevel(0);
                    Vosk.Vosk.GpuInit();
                    // Model loading runs on a worker thread, so the window stays responsive. After
                    // the await, the code is back on the UI thread and can write to the log.
                    await Task.Run(() =>
                    {
                        model = new Model(mainWindow.ProgramSettingsClass.CurrentSettings.ModelPath);
                        // The recognizer reads the interleaved channels as one stream, so its rate
                        // is the sample rate times the channel count: 16000 Hz mono stays 16000,
                        // stereo becomes 32000. Any change here must match the capture format in
                        // the WaveFormat above.
                        recognizer = new VoskRecognizer(model, mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.SampleRate * mainWindow.ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Channels);
                    });
                    mainWindow.VoiceAssistantLogText.Text += $"Процент соответствия - {mainWindow.ProgramSettingsClass.CurrentSettings.RequiredPercentageOfCompliance}%.\n";
                    mainWindow.VoiceAssistantLogText.Text += $"Модель инициализирована.\n\n";
                }
                else
                {
                    if (mainWindow.VoiceAssistantMessageText.Text == "")
                    {
                        mainWindow.VoiceAssistantMessageText.Text = $"Не удалось запустить ассистента :(\n\n- Модель не инициализирована.";
                    }
                    else
                    {
                        mainWindow.VoiceAssistantMessageText.Text += $"\n- Модель не инициализирована.";
                    }

                    mainWindow.VoiceAssistantLogText.Text += $"Ошибка! Модель не инициализирована.\n\n";
                    objectsWithError.Add(mainWindow.ModelPathButton);
                }
            }
            catch
            {
                if (mainWindow.VoiceAssistantMessageText.Text == "")
                {
                    mainWindow.VoiceAssistantMessageText.Text += $"Не удалось запустить ассистента :(\n\n- Модель не инициализирована.";
                }
                else
                {
                    mainWindow.VoiceAssistantMessageText.Text += $"\n- Модель не инициализирована.";
                }
                mainWindow.VoiceAssistantLogText.Text += $"Ошибка! Модель не инициализирована.\n\n";
                objectsWithError.Add(mainWindow.ModelPathButton);
            }
            #endregion

            // StopAssistant overwrites the message with a greeting, so the collected error text is
            // saved first and put back afterwards. Settings then open with the failed controls
            // highlighted.
            if (objectsWithError.Count > 0)
            {
                string errorMessage = mainWindow.VoiceAssistantMessageText.Text;
                StopAssistant();
                mainWindow.VoiceAssistantMessageText.Text = errorMessage;
                OpeningSettingsDueToError(objectsWithError);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return;
            }

            // A failed save is reported but does not stop the launch.
            try
            {
                EventManager.SaveSettingsVoid();
                mainWindow.VoiceAssistantLogText.Text += $"Настройки сохранены.\n\n";
            }
            catch
            {
                mainWindow.VoiceAssistantMessageText.Text += $"Ошибка! Не удалось сохранить настройки.\n";
                mainWindow.VoiceAssistantLogText.Text += $"Ошибка! Не удалось сохранить настройки.\n\n";
            }

            // If recording can't start, the same save-and-restore of the message keeps the error
            // visible after StopAssistant runs.
            try
            {
                waveIn.StartRecording();
                mainWindow.VoiceAssistantLogText.Text += $"---Ассистент запущен---\n\n";
                waveIn.DataAvailable += WaveIn_DataAvailable;
            }
            catch
            {
                mainWindow.VoiceAssistantMessageText.Text += $"Ошибка! Не удалось начать запись с микрофона.\n";
                mainWindow.VoiceAssistantLogText.Text += $"Ошибка! Не удалось начать запись с микрофона.\n";
                string errorMessage = mainWindow.VoiceAssistantMessageText.Text;
                StopAssistant();
                mainWindow.VoiceAssistantMessageText.Text = errorMessage;
                return;
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // The notification block takes 45 pixels at the top, so the settings list is pushed
            // down by that much. StopAssistant moves it back up only when _worked is true, so each
            // shift is undone exactly once.
            mainWindow.SettingNotificationBlock.Visibility = Visibility.Visible;
            mainWindow.SettingsScrollViewer.Margin = new Thickness(0, mainWindow.SettingsScrollViewer.Margin.Top + 45, 0, 0);
            EventManager.SaveSettingsVoid();

            SwitchControlButtonBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4E5058"));
            SwitchControlButtonTextBlock.Text = "Остановить";

            // Item 1 of the tray menu is the start/stop entry. Its label and the tray icon mirror
            // the running state.
            mainWindow.TrayIcon.ContextMenuStrip.Items[1].Text = "Остановить ассистента";
            mainWindow.TrayIcon.Icon = new System.Drawing.Icon(Application.GetResourceStream(new Uri("/images/BoberMate icon.ico", UriKind.Relative)).Stream);
            // The flags are set last, so a launch that returned early leaves _worked false.
            _worked = true;
            _inProgress = false;
        }

        /// <summary>
        /// Also called from LaunchAssistant on failure, while _worked is still false. In that case
        /// the recorder and layout are left alone, and only the controls, tray and message are
        /// reset.
        /// </summary>
        public void StopAssistant()
        {
            _inProgress = true;

            if (_worked == true)
            {
                mainWindow.SettingNotificationBlock.Visibility = Visibility.Hidden;
                mainWindow.SettingsScrollViewer.Margin = new Thickness(0, mainWindow.SettingsScrollViewer.Margin.Top - 45, 0, 0);
                waveIn.StopRecording();
                waveIn.DataAvailable -= WaveIn_DataAvailable;
            }

            mainWindow.VoiceAssistantLogText.Text += $"---Ассистент остановлен---\n";

            SwitchControlButtonBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F52A49"));
            SwitchControlButtonTextBlock.Text = "Запустить";
            mainWindow.BlackoutRectangle.Visibility = Visibility.Hidden;

            mainWindow.TrayIcon.ContextMenuStrip.Items[1].Text = "Запустить ассистента";
            mainWindow.TrayIcon.Icon = new System.Drawing.Icon(Application.GetResourceStream(new Uri("/images/Tray-icon-OFF.ico", UriKind.Relative)).Stream);

            _inProgress = false;
            _worked = false;
            // The greeting is chosen by hour: 0–5 night, 6–11 morning, 12–17 day, 18–23 evening.
            // At 14:00 the message reads "Добрый день, " followed by the user name.
            int hourseOfDay = DateTime.Now.Hour;

            if (hourseOfDay < 6)
            {
                mainWindow.VoiceAssistantMessageText.Text = $"Доброй ночи, ";
            }
            else if (hourseOfDay < 12)
            {
                mainWindow.VoiceAssistantMessageText.Text = $"Доброе утро, ";
            }
            else if (hourseOfDay < 18)
            {
                mainWindow.VoiceAssistantMessageText.Text = $"Добрый день, ";
            }
            else
            {
                mainWindow.VoiceAssistantMessageText.Text = $"Добрый вечер, ";
            }
            mainWindow.VoiceAssistantMessageText.Text += Environment.UserName + " ^_^";
        }

        /// <summary>
        /// NAudio calls this for each recorded buffer, off the UI thread, so every UI write goes
        /// through Dispatcher.Invoke. AcceptWaveform returns true when Vosk ends an utterance; the
        /// final text is then handled, and otherwise the partial text is shown.
        /// </summary>
        private void WaveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            int bytesRecorded = e.BytesRecorded;
            if (recognizer.AcceptWaveform(e.Buffer, bytesRecorded))
            {
                // Vosk returns JSON, and the two Substring calls cut the wrapper before and after
                // the text value, leaving only the recognized phrase.
                currentResult = recognizer.Result();
                currentResult = currentResult.Substring(14);
                currentResult = currentResult.Substring(0, currentResult.Length - 3);

                if (!String.IsNullOrEmpty(currentResult))
                {
                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        mainWindow.VoiceAssistantMessageText.Text = currentResult;
                    });

                    // The command is handled synchronously inside this handler. currentResult is
                    // then cleared, so the next partial is shown even if it equals the old text.
                    ResponseProcessing(currentResult);
                    currentResult = null;
                }
            }
            else
            {
                // Same trimming as above, for the partial form, whose field name is longer.
                string result = recognizer.PartialResult();
                result = result.Substring(17);
                result = result.Substring(0, result.Length - 3);

                if (!String.IsNullOrEmpty(result))
                {
                    // Repeated partials are skipped, so the UI is not rewritten with the same
                    // text.
                    if (currentResult == result) { return; }
                    else { currentResult = result; }

                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        mainWindow.VoiceAssistantMessageText.Text = result;
                        result = null;
                    });
                }
            }
        }

        /// <summary>
        /// Finds the command key whose words best match the start of the phrase. It then calls that
        /// key's handler from AllKeysDictionary with the rest of the phrase and the key.
        /// </summary>
        private void ResponseProcessing(string result)
        {
            try
            {
                ConstClass.OperationAnswer operationAnswer;
                string bestKey = string.Empty;
                string bestResult = string.Empty;
                double bestMatchPercentage = 0.0;
                int numberOfWords = 0;

                // The phrase is lower-cased and split on spaces. Empty entries from double spaces
                // are dropped.
                List<string> wordsInResult = result.ToLower().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                foreach (string keys in mainWindow.ProgramSettingsClass.AllKeysDictionary.Keys)
                {
                    string potentialResult = string.Empty;
                    List<string> wordsInKey = keys.ToLower().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                    // Takes as many leading words of the phrase as the key has, or all of them if
                    // the phrase is shorter. With a three-word key and a two-word phrase, word 0
                    // is added and i becomes 1; then word 1 is added and i becomes 2, which
                    // exceeds the last index 1, so the loop stops.
                    for (int i = 0; i < wordsInKey.Count;)
                    {
                        potentialResult += " " + wordsInResult[i];
                        if (++i > wordsInResult.Count - 1)
                        {
                            break;
                        }
                    }
                    potentialResult = potentialResult.Trim();

                    int n = potentialResult.Length;
                    int m = keys.Length;
                    // dp[i, j] is the edit distance between the first i characters of the
                    // candidate and the first j characters of the key. Row 0 and column 0 hold the
                    // costs of pure insertions or deletions.
                    var dp = new int[n + 1, m + 1];

                    for (int i = 0; i <= n; i++)
                    {
                        for (int j = 0; j <= m; j++)
                        {
                            if (i == 0)
                            {
                                dp[i, j] = j;
                            }
                            else if (j == 0)
                            {
                                dp[i, j] = i;
                            }
                            else
                            {
                                int cost = (potentialResult[i - 1] == keys[j - 1]) ? 0 : 1;
                                dp[i, j] = Math.Min(Math.Min(dp[i - 1, j] + 1, dp[i, j - 1] + 1), dp[i - 1, j - 1] + cost);
                            }
                        }
                    }
                    // The distance is turned into a similarity share of the longer string. For
                    // example, "open notepad" against "open notepod" gives distance 1 and length
                    // 12, so (12 - 1) / 12 * 100 ≈ 91.7%.
                    int maxLength = Math.Max(potentialResult.Length, keys.Length);
                    double matchPercentage = ((double)(maxLength - dp[n, m]) / maxLength) * 100;

                    // Only a strictly higher score replaces the best. On an equal score with an
                    // equal word count, the key met earlier stays.
                    if (matchPercentage > bestMatchPercentage)
                    {
                        bestResult = potentialResult;
                        numberOfWords = wordsInKey.Count;
                        bestMatchPercentage = matchPercentage;
                        bestKey = keys;
                    }
                    //Если проценты совпадения одинаковые, выбираем ответ с большим кол-м слов
                    else if (matchPercentage == bestMatchPercentage && wordsInKey.Count > numberOfWords)
                    {
                        bestResult = potentialResult;
                        numberOfWords = wordsInKey.Count;
                        bestMatchPercentage = matchPercentage;
                        bestKey = keys;
                    }
                }

                // The best score must be strictly above the configured percentage; at exactly the
                // threshold, nothing runs.
                if (mainWindow.ProgramSettingsClass.AllKeysDictionary.ContainsKey(bestKey) && bestMatchPercentage > mainWindow.ProgramSettingsClass.CurrentSettings.RequiredPercentageOfCompliance)
                {
                    // The handler gets the phrase minus as many leading characters as the matched
                    // words took. For "открой папку загрузки" matched on two words, the candidate
                    // is 12 characters long, so the argument becomes " загрузки", with its leading
                    // space.
                    operationAnswer = mainWindow.ProgramSettingsClass.AllKeysDictionary[bestKey](result.Remove(0, bestResult.Length), bestKey);

                    // A handler that returns neither text leaves the log and message untouched.
                    if (operationAnswer.AnswerForLog != null || operationAnswer.AnswerForVoice != null)
                    {
                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            mainWindow.VoiceAssistantLogText.Text += $"Распознано - {bestKey} ({bestMatchPercentage}%)\n{operationAnswer.AnswerForLog}\n\n";
                            mainWindow.VoiceAssistantMessageText.Text += $"\n\n•••\n\n" + operationAnswer.AnswerForLog;
                            if (operationAnswer.AnswerForVoice != null)
                            {
                                // English is picked only when the spoken answer is made solely of
                                // Latin letters and whitespace. "Hello world" is voiced in
                                // English, but "Hello, world" falls to the Russian voice.
                                TextVoiceover(operationAnswer.AnswerForVoice, Regex.IsMatch(operationAnswer.AnswerForVoice, @"^[a-zA-Z\s]+$") ? "en" : "ru");
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in matching or in the handler is written, with the full exception,
                // to both the log and the message instead of escaping the capture callback.
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.VoiceAssistantLogText.Text += $"Ошибка обработки ответа!\n{ex}\n\n";
                    mainWindow.VoiceAssistantMessageText.Text += $"\n\n•••\n\nОшибка обработки ответа!\n{ex}";
                });
            }
        }

        /// <summary>
        /// When the synthesizer is still speaking, it is disposed and replaced, so the new answer
        /// is not queued behind the old one. A language other than "ru" or "en" keeps whatever
        /// voice is already selected.
        /// </summary>
        void TextVoiceover(string text, string language = "ru")
        {
            if (synth.State == SynthesizerState.Speaking)
            {
                synth.Dispose();
                synth = new SpeechSynthesizer();
            }

            if (language == "ru")
            {
                synth.SelectVoice(mainWindow.ProgramSettingsClass.CurrentSettings.RussianVoice);
            }
            else if (language == "en")
            {
                synth.SelectVoice(mainWindow.ProgramSettingsClass.CurrentSettings.EnglishVoice);
            }

            synth.SetOutputToDefaultAudioDevice();
            synth.SpeakAsync(text);
        }

        /// <summary>
        /// Declared async void, so LaunchAssistant returns without waiting for it. The window is
        /// expanded and the settings panel is opened if hidden, then given 200 ms before the failed
        /// controls are marked.
        /// </summary>
        private async void OpeningSettingsDueToError(List<object> objectsWithError)
        {
            mainWindow.ExpandApp();

            if (mainWindow.SettingsGrid.Visibility != Visibility.Visible)
            {
                mainWindow.SettingsButton_Click(null, null);
                await Task.Delay(200);
            }

            foreach (var objectWithError in objectsWithError)
            {
                VisualDisplayOfError(objectWithError);
            }
        }

        /// <summary>
        /// Every object passed in is cast to UIElement for shaking. Only a TextBox or a Button also
        /// gets an error color; anything else is only shaken.
        /// </summary>
        private void VisualDisplayOfError(object objectWithError)
        {
            mainWindow.ShakeElement((UIElement)objectWithError);

            if (objectWithError is TextBox textBox)
            {
                mainWindow.TextBoxErrorColor(textBox);
            }
            else if (objectWithError is Button button)
            {
                mainWindow.ButtonErrorColor(button);
            }
        }
    }
}
