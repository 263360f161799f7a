/*
 * Checks each command handler end to end over commands saved to and loaded back from the JSON
 * file, with CommandClass pointed at the loaded settings. The shared "Save files" collection keeps
 * these tests from running alongside other tests that rewrite the same files. Translation runs
 * against a local TranslateServer, and the launch test writes and runs a shell script.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace BoberMate.Tests
{
    /// <summary>
    /// Each handler is called as AssistantWork.ResponseProcessing calls it: through the loaded
    /// AllKeysDictionary, with the rest of the phrase and the matched activation word.
    /// </summary>
    [Collection("Save files")]
    public class CommandClassTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from freshly saved and
        /// reloaded commands, and changes such as the service address do not carry over.
        /// </summary>
        private readonly ProgramSettingsClass _programSettings = SaveFiles.LoadSavedCommands();

        private ConstClass.OperationAnswer Say(string word, string rest = "")
        {
            // The rest keeps its leading space, as in a spoken phrase; the handlers trim or split
            // it.
            return _programSettings.AllKeysDictionary[word](rest, word);
        }

        [Fact]
        public void CoinAnswersHeadsOrTails()
        {
            // The coin command's answer is "Монетка:", so the log text is one of these two.
            Assert.Contains(Say("брось монетку").AnswerForLog, new[] { "Монетка: Орёл", "Монетка: Решка" });
        }

        [Fact]
        public void CubeAnswersOneToSix()
        {
            ConstClass.OperationAnswer answer = Say("брось кубик");

            Assert.Matches("^Выпало [1-6]$", answer.AnswerForLog);
            // Cube replies through Reply, so the log and voice texts match.
            Assert.Equal(answer.AnswerForLog, answer.AnswerForVoice);
        }

        [Fact]
        public void TranslateSpeaksTheTranslationAlone()
        {
            TranslateServer server = new TranslateServer();
            // The server takes a free port and exposes its address; Stop sits in finally, so the
            // listener closes even when an assert fails.
            server.Start();
            try
            {
                _programSettings.CurrentSettings.TranslateServiceAddress = server.Address;

                ConstClass.OperationAnswer answer = Say("переведи", " привет мир");

                // The server translates word by word from its own table, so "привет мир" becomes
                // "hello world".
                Assert.Equal("Перевод: hello world", answer.AnswerForLog);
                Assert.Equal("hello world", answer.AnswerForVoice);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TranslateThrowsWhenTheServiceIsUnreachable()
        {
            TranslateServer server = new TranslateServer();
            server.Start();
            // Stopping before the call leaves the address pointing at a closed port, so the
            // download fails with WebException.
            server.Stop();
            _programSettings.CurrentSettings.TranslateServiceAddress = server.Address;

            Assert.Throws<WebException>(() => Say("переведи", " привет"));
        }

        [Fact]
        public void ReadTheTextSaysTheRestOfThePhrase()
        {
            Assert.Equal("Читаю: доброе утро", Say("прочитай", " доброе утро").AnswerForVoice);
        }

        /// <summary>
        /// The cases trace Calculate: "минус" before any number is a sign, "тысяча" with nothing
        /// before it is 1000, digits combine with words, and the empty answer leaves only the
        /// expression.
        /// </summary>
        [Theory]
        [InlineData(" два плюс два умножить на три", "2 + 2 * 3 = 8")]
        [InlineData(" сто двадцать пять разделить на пять", "125 / 5 = 25")]
        [InlineData(" минус три плюс тысяча двадцать", "-3 + 1020 = 1017")]
        [InlineData(" две тысячи 24 минус один миллион", "2024 - 1000000 = -997976")]
        public void CalculateEvaluatesSpokenArithmetic(string rest, string expected)
        {
            Assert.Equal(expected, Say("посчитай", rest).AnswerForLog);
        }

        [Fact]
        public void CalculateThrowsOnAWordThatIsNoNumberOrOperation()
        {
            Assert.Throws<FormatException>(() => Say("посчитай", " два плюс яблоко"));
        }

        [Fact]
        public void LaunchStartsTheCommandsPaths()
        {
            string marker = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "launched");
            File.Delete(marker);
            // The script touches a marker file, and chmod makes it executable, so this test needs
            // a system with sh and chmod.
            File.WriteAllText(SaveFiles.LaunchScriptPath, $"#!/bin/sh\ntouch '{marker}'\n");
            Process.Start("chmod", $"+x '{SaveFiles.LaunchScriptPath}'").WaitForExit();

            Assert.Equal("Запускаю", Say("запусти скрипт").AnswerForLog);

            // The shell starts the script without waiting, so the marker is polled up to 100 times
            // at 100 ms, ten seconds in all.
            for (int i = 0; i < 100 && !File.Exists(marker); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void LaunchThrowsOnAPathThatDoesNotExist()
        {
            // Shell execution of a path that does not exist throws Win32Exception out of Launch.
            Assert.Throws<Win32Exception>(() => Say("открой пропажу"));
        }

        [Fact]
        public void CodeWordsAnswerWithTheCommandsAnswer()
        {
            // Reply trims the empty result away, leaving exactly the command's answer.
            Assert.Equal("Код принят", Say("пароль").AnswerForLog);
        }
    }
}
