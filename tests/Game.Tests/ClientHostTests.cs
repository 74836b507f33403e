using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// C1 as the README starts it: the master (with -spawnZones, which spawns the zone server) and two clients, each a
    /// child process driven through its console: consent, main menu, log in, enter a world, hall and name box.
    /// </summary>
    public class ClientHostTests : IDisposable
    {
        private readonly string _run = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<Child> _children = new List<Child>();
        private readonly string[] _settings;

        public ClientHostTests()
        {
            _settings = new[] { "-MasterPort", FreePort().ToString(), "-RestPort", FreePort().ToString(), "-ZonePort", FreePort().ToString(),
                "-Worlds", "World1", "-Zones", "Level1", "-RunFolder", _run };
        }

        public void Dispose()
        {
            foreach (Child child in _children)
                child.Kill();
            Directory.Delete(_run, true);
        }

        [Fact]
        public void TwoClientsGoThroughConsentAndTheMenuIntoTheHallAndSeeEachOther()
        {
            Child master = Start(new[] { "master", "-spawnZones" });
            master.WaitFor("Room registered: Level1");
            (Child ann, string annId) = EnterTheHall("Ann");
            (Child bob, string bobId) = EnterTheHall("Bob");

            // Each sees the other's player, named (at once, or when the name comes).
            ann.WaitFor($"[spawn] {bobId} player");
            ann.WaitFor($"[name] {bobId} Bob");
            if (!bob.WaitFor($"[spawn] {annId} player").Contains("\"Ann\""))
                bob.WaitFor($"[name] {annId} Ann");
        }

        /// <summary>A new player through consent, log-in and the menu's new game into the hall, where the name box opens (--name types the name).</summary>
        private (Child, string) EnterTheHall(string name)
        {
            Child client = Start(new[] { "client", "--device", Guid.NewGuid().ToString(), "--name", name });
            client.WaitFor("[popup] GDPR/Title");
            client.Type("popup 1");
            client.WaitFor("[show] MainMenuModel");
            client.WaitFor("[login] ");
            client.Type("call MainMenuModel NewGame");
            client.WaitFor("[scene] Level1_Client");
            string id = Regex.Match(client.WaitFor(l => Regex.IsMatch(l, @"^\[spawn\] \d+\* player")), @"\d+").Value;
            client.WaitFor("[show] HallModel");
            client.WaitFor("[show] InputNameBoxModel {Name=\"\"");
            client.WaitFor($"[name] {id} {name}");
            return (client, id);
        }

        private Child Start(string[] args)
        {
            var child = new Child(new[] { typeof(Host.Program).Assembly.Location }.Concat(args).Concat(_settings));
            _children.Add(child);
            return child;
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A host program in a child process: its output read line by line, its console typed into.</summary>
        private sealed class Child
        {
            private readonly Process _process;
            private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
            private readonly List<string> _seen = new List<string>();

            public Child(IEnumerable<string> args)
            {
                var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (string arg in args)
                    start.ArgumentList.Add(arg);
                _process = Process.Start(start);
                _process.OutputDataReceived += (sender, e) => { if (e.Data != null) _lines.Add(e.Data); };
                _process.ErrorDataReceived += (sender, e) => { if (e.Data != null) _lines.Add(e.Data); };
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
            }

            public void Type(string command) => _process.StandardInput.WriteLine(command);

            public string WaitFor(string start) => WaitFor(l => l.StartsWith(start));

            /// <summary>The first line not waited for yet that matches, within 30 s.</summary>
            public string WaitFor(Func<string, bool> match)
            {
                var clock = Stopwatch.StartNew();
                while (true)
                {
                    string line = _seen.FirstOrDefault(match);
                    if (line != null)
                    {
                        _seen.Remove(line);
                        return line;
                    }
                    Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30) && !_process.HasExited, "no such line; output:\n" + string.Join("\n", _seen));
                    if (_lines.TryTake(out line, 100))
                        _seen.Add(line);
                }
            }

            public void Kill()
            {
                _process.Kill(true);
                _process.WaitForExit();
            }
        }
    }
}
