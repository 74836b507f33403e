using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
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
    /// and a bare client's way into a zone through it: MSF guest login, enter world (101), zone access (102), Mirror with the
    /// access token (UnetGameRoom's message 40) and AddPlayer.
    /// </summary>
    public sealed class MasterProcess : IDisposable
    {
        public readonly string Run = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = FreePort();
        public readonly int RestPort = FreePort();
        private readonly ConcurrentQueue<string> _output = new ConcurrentQueue<string>();
        private readonly Process _process;

        public MasterProcess() : this(new string[0])
        {
        }

        /// <param name="options">More of the master's options (-spawnZones, -Name value).</param>
        internal MasterProcess(params string[] options)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in new[] { typeof(Host.Program).Assembly.Location, "master", "-MasterPort", Port.ToString(), "-RestPort", RestPort.ToString(),
                         "-Worlds", "World1", "-Zones", "Level1", "-RunFolder", Run }.Concat(options))
                start.ArgumentList.Add(arg);
            _process = Process.Start(start);
            _process.OutputDataReceived += (sender, e) => _output.Enqueue(e.Data);
            _process.ErrorDataReceived += (sender, e) => _output.Enqueue(e.Data);
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        /// <summary>How many lines the master has printed that start so.</summary>
        public int Printed(string start) => _output.Count(l => l != null && l.StartsWith(start));

        /// <summary>Runs the frame loop of this process until the condition holds.</summary>
        public void PumpUntil(Func<bool> done, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.False(clock.Elapsed > TimeSpan.FromSeconds(30) || _process.HasExited, "no " + what + "; master:\n" + string.Join("\n", _output));
                EngineLoop.Step(0.02f);
                Thread.Sleep(1);
            }
        }

        /// <summary>Logs in as a guest on the connection, enters Level1 of World1 and joins the zone with the client connect makes for the room's port.</summary>
        public (AccountInfoPacket account, RoomAccessPacket access, NetworkClient client) Join(IClientSocket msf, MsfAuthClient auth, Func<int, NetworkClient> connect)
        {
            if (!msf.IsConnected)
                msf.Connect("127.0.0.1", Port);
            PumpUntil(() => msf.IsConnected, "connected to the master");
            AccountInfoPacket account = null;
            auth.LogIn(new Dictionary<string, string> { { "guest", "" } }, (info, error) => account = info, msf);
            PumpUntil(() => account != null, "logged in");
            ResponseStatus entered = ResponseStatus.Default;
            msf.SendMessage(101, "Level1,World1,false,1.0", (status, response) => entered = status);
            PumpUntil(() => entered != ResponseStatus.Default, "world entered");
            Assert.Equal(ResponseStatus.Success, entered);
            RoomAccessPacket access = null;
            msf.SendMessage(MessageHelper.Create(102), (status, response) => access = response.Deserialize(new RoomAccessPacket()));
            PumpUntil(() => access != null, "zone access");

            NetworkClient client = connect(access.RoomPort);
            PumpUntil(() => client.isConnected, "connected to the zone");
            client.Send(40, new StringMessage(access.Token));
            ClientScene.AddPlayer(client.connection, new StringMessage(account.Username));
            return (account, access, client);
        }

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
            _process.Kill(true);
            _process.WaitForExit();
            Directory.Delete(Run, true);
        }
    }
}
