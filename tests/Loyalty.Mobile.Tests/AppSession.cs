using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>
    /// The app as a user meets it: the device program (stubs/Android.Device) started in its own
    /// process with a fresh data folder, against the back-end stand-in, which one test run shares.
    /// Commands are the device's own (tap N, type N TEXT, back, ...); Tap and Type also find an
    /// element by its text.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private static readonly string Root = FindRoot();
        private static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        private static readonly Lazy<Server> SharedServer = new Lazy<Server>(() => new Server());
        /// <summary>A second stand-in whose store page offers a version above the app's, for the update.</summary>
        private static readonly Lazy<Server> NewerStore = new Lazy<Server>(() => new Server("--storeVersion 2.0"));

        private readonly Process _device;
        private readonly string _home = Directory.CreateTempSubdirectory("loyalty-home-").FullName;

        public string Screen { get; private set; }

        public static string LoyaltyServerUrl => SharedServer.Value.Url;

        /// <summary>How many times the back-end stand-in has printed the line (it prints each request with its status).</summary>
        public static int ServerPrinted(string line) => SharedServer.Value.Count(line);

        /// <summary>Starts the device over the data folder, with the device program's arguments; the store's page is the shared server's unless a newer store is asked.</summary>
        public AppSession(string home = null, string arguments = null, bool newerStore = false)
        {
            if (home != null)
                _home = home;
            var start = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs", "Android.Device", "bin", Configuration, "net10.0", "Android.Device.dll") + " " + arguments)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                UseShellExecute = false
            };
            start.Environment["HOME"] = _home;
            start.Environment["LOYALTY_SERVER_URL"] = SharedServer.Value.Url + "/mobile";
            start.Environment["LOYALTY_STORE_URL"] = (newerStore ? NewerStore : SharedServer).Value.Url;
            _device = Process.Start(start);
            Screen = ReadScreen();
        }

        /// <summary>The data folder, to start the app again over it.</summary>
        public string Home => _home;

        public string Run(string command)
        {
            _device.StandardInput.WriteLine(command);
            return Screen = ReadScreen();
        }

        /// <summary>Taps the element showing the text, or the tappable element that holds it.</summary>
        public string Tap(string text, int occurrence = 0) => Run($"tap {Find(text, occurrence, tappable: true)}");

        /// <summary>Types into the entry that follows the label with the text.</summary>
        public string Type(string label, string value) => Run($"type {Find(label, 0, entry: true)} {value}");

        /// <summary>The number of the first line showing exactly the text, moved by offset lines.</summary>
        public int Number(string text, int offset = 0) =>
            Lines().FirstOrDefault(l => l.Text == text) is { Number: > 0 } line ? line.Number + offset : 0;

        /// <summary>A new install signed in with a seeded phone, once the screen shows the text (the member's balance on Home; the registration form for a new phone).</summary>
        public static AppSession SignedInMember(string phone = "+998901234567", string shown = "4760", bool newerStore = false)
        {
            var app = new AppSession(newerStore: newerStore);
            app.Tap("Моя карта");
            app.Tap("Я согласен");
            app.Type("Введите номер мобильного телефона", phone.Substring(4));
            app.Tap("Получить код");
            // The server has printed the code once the code screen shows.
            app.WaitFor("Введите код из СМС");
            app.EnterCode(phone);
            app.WaitFor(shown);
            return app;
        }

        /// <summary>Types the sign-in code the server printed for the phone on the on-screen keys.</summary>
        public string EnterCode(string phone)
        {
            foreach (var digit in SharedServer.Value.LastCode(phone))
                Tap(digit.ToString());
            return Screen;
        }

        /// <summary>Waits until the screen shows the text, asking for it again each second.</summary>
        public string WaitFor(string text, int seconds = 20)
        {
            for (var i = 0; i < seconds && !Screen.Contains(text); i++)
            {
                Thread.Sleep(1000);
                Run("screen");
            }
            Assert.Contains(text, Screen);
            return Screen;
        }

        /// <summary>Waits until the screen no longer shows the text.</summary>
        public string WaitGone(string text, int seconds = 20)
        {
            for (var i = 0; i < seconds && Screen.Contains(text); i++)
            {
                Thread.Sleep(1000);
                Run("screen");
            }
            Assert.DoesNotContain(text, Screen);
            return Screen;
        }

        private int Find(string text, int occurrence, bool tappable = false, bool entry = false)
        {
            var lines = Lines();
            var matches = lines.Where(l => l.Text.Contains(text))
                .OrderBy(l => l.Text == text ? tappable && lines.Any(k => k.Number == l.Number - 1 && k.Text == "[tap]") ? 0 : 1 : 2)
                .Skip(occurrence).ToList();
            if (matches.Count == 0)
                throw new InvalidOperationException($"'{text}' is not on the screen:\n{Screen}");
            var found = matches[0];
            if (entry)
                return lines.First(l => l.Number > found.Number && l.Text.StartsWith("[entry]")).Number;
            var before = lines.Where(l => l.Number < found.Number).Select(l => l.Text).LastOrDefault();
            return tappable && before == "[tap]" ? found.Number - 1 : found.Number;
        }

        private List<(int Number, string Text)> Lines() =>
            Screen.Split('\n')
                .Select(l => Regex.Match(l, @"^\s*(\d+)\s+(.*)$"))
                .Where(m => m.Success)
                .Select(m => (int.Parse(m.Groups[1].Value), m.Groups[2].Value.TrimEnd()))
                .ToList();

        private string ReadScreen()
        {
            var screen = new StringBuilder();
            string line;
            while ((line = _device.StandardOutput.ReadLine()) != null && line.Length > 0)
                screen.AppendLine(line);
            return screen.ToString();
        }

        public void Dispose()
        {
            try
            {
                _device.StandardInput.WriteLine("quit");
                if (!_device.WaitForExit(10000))
                    _device.Kill(true);
            }
            catch (Exception e) when (e is InvalidOperationException || e is IOException)
            {
                // The app has left (back twice) or was never started.
            }
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Loyalty.Mobile.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>The back-end stand-in on a free local port, for the whole test run.</summary>
        private sealed class Server
        {
            private readonly Process _process;
            private readonly List<string> _output = new List<string>();

            public string Url { get; }

            public Server(string arguments = null)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Url = $"http://127.0.0.1:{port}";
                var start = new ProcessStartInfo("dotnet", $"{Path.Combine(Root, "stubs", "LoyaltyServer", "bin", Configuration, "net10.0", "LoyaltyServer.dll")} --urls {Url} {arguments}")
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    WorkingDirectory = Path.Combine(Root, "stubs", "LoyaltyServer")
                };
                _process = Process.Start(start);
                AppDomain.CurrentDomain.ProcessExit += (s, e) => _process.Kill(true);
                string line;
                while ((line = _process.StandardOutput.ReadLine()) != null && !line.StartsWith("LISTENING"))
                {
                }
                new Thread(() =>
                {
                    while ((line = _process.StandardOutput.ReadLine()) != null)
                        lock (_output) _output.Add(line);
                }) { IsBackground = true }.Start();
            }

            public int Count(string line)
            {
                lock (_output)
                    return _output.Count(l => l == line);
            }

            public string LastCode(string phone)
            {
                for (var i = 0; i < 100; i++, Thread.Sleep(100))
                    lock (_output)
                    {
                        var code = _output.LastOrDefault(l => l != null && l.StartsWith($"CODE {phone} "));
                        if (code != null)
                            return code.Split(' ')[2];
                    }
                throw new InvalidOperationException($"The server printed no code for {phone}.");
            }
        }
    }
}
