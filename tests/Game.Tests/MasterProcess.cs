using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Barebones.MasterServer;
using Barebones.Networking;
using Mirror;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The host's master as the README starts it (host -- master), in a child process on free ports with its own run folder,
    /// and a bare client's way in through it: guest login, enter world (101) and zone access (102), then Mirror with the
    /// access token (UnetGameRoom's message 40) and AddPlayer; its console and routes over HTTP.
    /// </summary>
    public sealed class MasterProcess : IDisposable
    {
        public readonly string Run = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = FreePort();
        public readonly int RestPort = FreePort();
        public readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();
        public readonly HttpClient Http = new HttpClient();
        private readonly Process _process;

        public MasterProcess() : this(new string[0])
        {
        }

        /// <param name="options">More of the master's options (-spawnZones, -Name value).</param>
        internal MasterProcess(params string[] options)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in new[] { typeof(Host.Program).Assembly.Location, "master", "-MasterPort", Port.ToString(), "-RestPort", RestPort.ToString(),
                         "-RunFolder", Run }.Concat(options))
                start.ArgumentList.Add(arg);
            _process = Process.Start(start);
            _process.OutputDataReceived += (sender, e) => Output.Enqueue(e.Data);
            _process.ErrorDataReceived += (sender, e) => Output.Enqueue(e.Data);
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        /// <summary>How many lines the master has printed that start so.</summary>
        public int Printed(string start) => Output.Count(l => l != null && l.StartsWith(start));

        /// <summary>Runs the frame loop of this process until the condition holds.</summary>
        public void PumpUntil(Func<bool> done, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.False(clock.Elapsed > TimeSpan.FromSeconds(30) || _process.HasExited, "no " + what + "; master:\n" + string.Join("\n", Output));
                EngineLoop.Step(0.02f);
                Thread.Sleep(1);
            }
        }

        /// <summary>Connects to the master and logs in as a guest (MainMenuController.NewGame).</summary>
        public AccountInfoPacket LogIn(IClientSocket msf, MsfAuthClient auth)
        {
            msf.Connect("127.0.0.1", Port);
            PumpUntil(() => msf.IsConnected, "connected to the master");
            AccountInfoPacket account = null;
            auth.LogIn(new Dictionary<string, string> { { "guest", "" } }, (info, error) => account = info, msf);
            PumpUntil(() => account != null, "logged in");
            return account;
        }

        /// <summary>Message 101 as LogoutBoxModel.OnEnterWorldClick builds it ("level,world,isNewGame,version"), then the zone access (102).</summary>
        public RoomAccessPacket EnterWorld(IClientSocket msf, string request)
        {
            Assert.Equal(ResponseStatus.Success, Request(msf, MessageHelper.Create(101, request)).Status);
            return Request(msf, MessageHelper.Create(102)).Response.Deserialize(new RoomAccessPacket());
        }

        /// <summary>Shows the access token on the client, once connected to the room's port, and asks for the player.</summary>
        public void Join(NetworkClient client, RoomAccessPacket access, AccountInfoPacket account)
        {
            PumpUntil(() => client.isConnected, "connected to the zone");
            client.Send(40, new StringMessage(access.Token));
            ClientScene.AddPlayer(client.connection, new StringMessage(account.Username));
        }

        public (ResponseStatus Status, IIncommingMessage Response) Request(IClientSocket msf, IMessage message)
        {
            (ResponseStatus, IIncommingMessage) answer = default;
            bool answered = false;
            msf.SendMessage(message, (status, response) => (answer, answered) = ((status, response), true));
            PumpUntil(() => answered, "answer to " + message.OpCode);
            return answer;
        }

        /// <summary>A route of the master's console server (RestApiModule).</summary>
        public string Get(string path) => Http.GetStringAsync("http://127.0.0.1:" + RestPort + path).Result;

        public string Command(string command) => Get("/console/run?command=" + Uri.EscapeDataString(command));

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            Http.Dispose();
            _process.Kill(true);
            _process.WaitForExit();
            Directory.Delete(Run, true);
        }
    }
}
