/*
 * Runs the spoken commands. Each handler gets the activation word that was heard, and some also
 * get the rest of the phrase. It finds the command that owns that word in its own type's
 * dictionary of the shared settings, does its work and builds a reply, mostly through Reply. Start
 * must run before any handler, because every handler reads the static settings field that Start
 * fills. Handlers let exceptions through to the caller: an unmatched word, a failed download, an
 * unknown calculator word or a path that will not start.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace BoberMate
{
    /// <summary>
    /// The handlers of the spoken commands. They run on the capture thread, so they reach the
    /// settings through the field that Start fills on the UI thread, not through the window.
    /// </summary>
    public class CommandClass
    {
        /// <summary>
        /// Null until Start runs, so any handler called earlier throws at its first dictionary
        /// lookup.
        /// </summary>
        private static ProgramSettingsClass _programSettingsClass;
        private static readonly Random _random = new Random();

        /// <summary>
        /// Virtual-key code of the media play/pause key; Pause sends it down and then up.
        /// </summary>
        private const byte VK_MEDIA_PLAY_PAUSE = 0xB3;
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        // Числа словами, как их пишет распознаватель
        private static readonly Dictionary<string, long> _numberWords = new Dictionary<string, long>
        {
            { "ноль", 0 }, { "один", 1 }, { "одна", 1 }, { "два", 2 }, { "две", 2 }, { "три", 3 }, { "четыре", 4 },
            { "пять", 5 }, { "шесть", 6 }, { "семь", 7 }, { "восемь", 8 }, { "девять", 9 }, { "десять", 10 },
            { "одиннадцать", 11 }, { "двенадцать", 12 }, { "тринадцать", 13 }, { "четырнадцать", 14 }, { "пятнадцать", 15 },
            { "шестнадцать", 16 }, { "семнадцать", 17 }, { "восемнадцать", 18 }, { "девятнадцать", 19 },
            { "двадцать", 20 }, { "тридцать", 30 }, { "сорок", 40 }, { "пятьдесят", 50 }, { "шестьдесят", 60 },
            { "семьдесят", 70 }, { "восемьдесят", 80 }, { "девяносто", 90 },
            { "сто", 100 }, { "двести", 200 }, { "триста", 300 }, { "четыреста", 400 }, { "пятьсот", 500 },
            { "шестьсот", 600 }, { "семьсот", 700 }, { "восемьсот", 800 }, { "девятьсот", 900 }
        };

        /// <summary>
        /// Case forms of thousand and million, so "две тысячи" and "пять тысяч" both scale by 1000;
        /// Calculate adds each scaled group to the running total instead of multiplying the total.
        /// </summary>
        private static readonly Dictionary<string, long> _multiplierWords = new Dictionary<string, long>
        {
            { "тысяча", 1000 }, { "тысячи", 1000 }, { "тысяч", 1000 },
            { "миллион", 1000000 }, { "миллиона", 1000000 }, { "миллионов", 1000000 }
        };

        /// <summary>
        /// Maps operator words to the symbols DataTable.Compute reads; "минус" is read as a sign
        /// instead when no number has begun.
        /// </summary>
        private static readonly Dictionary<string, string> _operationWords = new Dictionary<string, string>
        {
            { "плюс", "+" }, { "минус", "-" }, { "умножить", "*" }, { "разделить", "/" }
        };

        /// <summary>
        /// Holds the same object the window holds at this moment; if the main window is not a
        /// MainWindow, the cast gives null and this line throws.
        /// </summary>
        public void Start()
        {
            _programSettingsClass = (Application.Current.MainWindow as MainWindow).ProgramSettingsClass;
        }

        public static ConstClass.OperationAnswer Coin(string command)
        {
            CoinCommandInfo commandInfo = FindCommand(_programSettingsClass.CurrentCommands.CoinCommandsDictionary, command);
            // Next(2) returns 0 or 1, so each side comes up with even odds; with the answer
            // "Монетка:" the reply reads "Монетка: Орёл" or "Монетка: Решка".
            return Reply(commandInfo.Answer, _random.Next(2) == 0 ? "Орёл" : "Решка");
        }

        public static ConstClass.OperationAnswer Cube(string command)
        {
            CubeCommandInfo commandInfo = FindCommand(_programSettingsClass.CurrentCommands.CubeCommandsDictionary, command);
            // The upper bound of Next is exclusive, so the roll is 1 to 6.
            return Reply(commandInfo.Answer, _random.Next(1, 7).ToString());
        }

        /// <summary>
        /// The service answers with a JSON array whose first element lists the translated segments.
        /// Only the translation is spoken, so the English voice takes it.
        /// </summary>
        public static ConstClass.OperationAnswer Translate(string text, string command)
        {
            TranslateCommandInfo commandInfo = FindCommand(_programSettingsClass.CurrentCommands.TranslateCommandsDictionary, command);

            string response;
            using (WebClient webClient = new WebClient { Encoding = Encoding.UTF8 })
            {
                // The trimmed text is percent-encoded and appended to the configured address,
                // which must end in the query parameter that takes it; a failed request throws
                // WebException out of the handler.
                response = webClient.DownloadString(_programSettingsClass.CurrentSettings.TranslateServiceAddress + Uri.EscapeDataString(text.Trim()));
            }
            // Joins the first item of every segment in the first array; for [[["hello
            // world","привет мир"]],null,"ru"] this gives "hello world".
            string translation = string.Concat(JArray.Parse(response)[0].Select(segment => (string)segment[0]));

            return new ConstClass.OperationAnswer { AnswerForLog = $"{commandInfo.Answer} {translation}".Trim(), AnswerForVoice = translation };
        }

        public static ConstClass.OperationAnswer ReadTheText(string text, string command)
        {
            ReadTheTextCommandInfo commandInfo = FindCommand(_programSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary, command);
            // The rest of the phrase is spoken back after the answer: "Читаю:" and " доброе утро"
            // give "Читаю: доброе утро".
            return Reply(commandInfo.Answer, text.Trim());
        }

        public static ConstClass.OperationAnswer Pause(string command)
        {
            PauseCommandInfo commandInfo = FindCommand(_programSettingsClass.CurrentCommands.PauseCommandsDictionary, command);

            // The key is pressed and then released; without the key-up event the key would count
            // as held down.
            keybd_event(VK_MEDIA_PLAY_PAUSE, 0, 0, UIntPtr.Zero);
            keybd_event(VK_MEDIA_PLAY_PAUSE, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);

            // With an empty result, Reply gives just the answer text.
            return Reply(commandInfo.Answer, string.Empty);
        }

        /// <summary>
        /// Turns the spoken words into an expression, such as "два плюс два умножить на три" into
        /// "2 + 2 * 3", and evaluates it with the usual precedence.
        /// </summary>
        public static ConstClass.OperationAnswer Calculate(string text, string command)
        {
            CalculateCommandInfo commandInfo = FindCommand(_programSettingsClass.CurrentCommands.CalculateCommandsDictionary, command);

            // Tokens of the expression, signed numbers and operator symbols, in spoken order.
            List<string> expression = new List<string>();
            // total holds the part already scaled by тысяча or миллион, and group holds the words
            // since the last scale; each finished number is total + group.
            long total = 0;
            long group = 0;
            // Tells an operator whether a number is waiting to be flushed, and tells "минус"
            // whether it is a sign or a subtraction.
            bool numberStarted = false;
            string sign = string.Empty;
            string previousWord = string.Empty;

            // Only spaces split words and case is folded, so "Два" matches "два".
            foreach (string word in text.ToLower().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Digits are added like number words, so "две тысячи 24" gives 2000 + 24 = 2024.
                if (long.TryParse(word, out long digits))
                {
                    group += digits;
                    numberStarted = true;
                }
                else if (_numberWords.ContainsKey(word))
                {
                    // Number words add up within a group: "сто двадцать пять" gives 100 + 20 + 5 =
                    // 125.
                    group += _numberWords[word];
                    numberStarted = true;
                }
                else if (_multiplierWords.ContainsKey(word))
                {
                    // "тысяча" без числа перед ней - это одна тысяча
                    total += (group == 0 ? 1 : group) * _multiplierWords[word];
                    // Resetting group lets the words after a scale start a fresh part: "тысяча
                    // двадцать" gives 1000 and then 20, so 1020.
                    group = 0;
                    numberStarted = true;
                }
                else if (word == "минус" && !numberStarted)
                {
                    // Минус перед числом - знак этого числа
                    sign = "-";
                }
                else if (_operationWords.ContainsKey(word))
                {
                    // An operator flushes the pending number with its sign; two operators in a row
                    // only add the second symbol.
                    if (numberStarted)
                    {
                        // Sign and value are joined as text, so "минус три" becomes "-3".
                        expression.Add(sign + (total + group));
                        total = 0;
                        group = 0;
                        numberStarted = false;
                        sign = string.Empty;
                    }
                    expression.Add(_operationWords[word]);
                }
                else if (!(word == "на" && (previousWord == "умножить" || previousWord == "разделить")))
                {
                    throw new FormatException($"Не удалось распознать слово \"{word}\".");
                }
                // Set for skipped words too, so a second "на" after "умножить на" is no longer
                // skipped and throws.
                previousWord = word;
            }
            // The last number has no operator after it, so it is flushed here.
            if (numberStarted)
            {
                expression.Add(sign + (total + group));
            }

            string expressionText = string.Join(" ", expression);
            // Compute returns the value for the reply: "2 + 2 * 3" gives 8, and "2024 - 1000000"
            // gives -997976.
            return Reply(commandInfo.Answer, $"{expressionText} = {new DataTable().Compute(expressionText, null)}");
        }

        /// <summary>
        /// Paths start through the shell, so documents and folders open in their programs.
        /// </summary>
        public static ConstClass.OperationAnswer Launch(string command)
        {
            LaunchCommandInfo commandInfo = FindCommand(_programSettingsClass.CurrentCommands.LaunchCommandsDictionary, command);

            // Paths start one by one; if one fails, the exception leaves the loop and the later
            // paths are not tried.
            foreach (string path in commandInfo.PathsToProgram)
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }

            return Reply(commandInfo.Answer, string.Empty);
        }

        public static ConstClass.OperationAnswer CodeWords(string command)
        {
            CodeCommandInfo commandInfo = FindCommand(_programSettingsClass.CurrentCommands.CodeCommandsDictionary, command);
            // Code words do nothing except answer with the command's text.
            return Reply(commandInfo.Answer, string.Empty);
        }

        private static T FindCommand<T>(Dictionary<string, T> commands, string command) where T : CommandInfo
        {
            // Searches the command objects, not the dictionary keys, for an exact activation word;
            // with no match First throws InvalidOperationException, and when several commands
            // share the word the first one enumerated wins.
            return commands.Values.First(commandInfo => commandInfo.ActivationWords.Contains(command));
        }

        private static ConstClass.OperationAnswer Reply(string answer, string result)
        {
            // The space goes only between the parts, and Trim drops it when either part is empty,
            // so an empty answer leaves just the result.
            string text = $"{answer} {result}".Trim();
            return new ConstClass.OperationAnswer { AnswerForLog = text, AnswerForVoice = text };
        }
    }
}
