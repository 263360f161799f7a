// Stand-in for the web translation service (Russian to English) that CommandClass.Translate calls.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BoberMate
{
    /// <summary>
    /// Listens on 127.0.0.1 at a free port and answers "...&amp;q={text}" in the service's layout,
    /// [[["translation","text"]],null,"ru"], translating word by word from its own table and
    /// keeping the words it does not know.
    /// </summary>
    public class TranslateServer
    {
        private static readonly Dictionary<string, string> _words = new Dictionary<string, string>
        {
            { "привет", "hello" }, { "мир", "world" }, { "доброе", "good" }, { "утро", "morning" },
            { "кот", "cat" }, { "дом", "house" }, { "спасибо", "thank you" }
        };

        private HttpListener _listener;

        public string Address;

        public void Start()
        {
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();

            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Address = $"http://127.0.0.1:{port}/translate_a/single?client=gtx&sl=ru&tl=en&dt=t&q=";

            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            try
            {
                while (true)
                {
                    Answer(_listener.GetContext());
                }
            }
            catch (Exception)
            {
                // Stop закрывает слушатель, и GetContext бросает исключение
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string query = context.Request.Url.Query;
            string text = Uri.UnescapeDataString(query.Substring(query.IndexOf("&q=") + 3));
            string translation = string.Join(" ", text.Split(' ').Select(word => _words.ContainsKey(word.ToLower()) ? _words[word.ToLower()] : word));

            byte[] body = Encoding.UTF8.GetBytes(JToken.FromObject(new object[] { new[] { new[] { translation, text } }, null, "ru" }).ToString());
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
