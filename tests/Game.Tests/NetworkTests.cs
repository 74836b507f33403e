using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mirror;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The first commit's message classes over a real Mirror connection on 127.0.0.1.</summary>
    public class NetworkTests : IDisposable
    {
        private readonly NetworkClient _client = new NetworkClient();

        public NetworkTests()
        {
            EngineLoop.Reset();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Assert.True(NetworkServer.Listen(port, 10));
            _client.Connect("127.0.0.1", port);
            PumpUntil(() => _client.isConnected && NetworkServer.connections.Count == 1);
        }

        public void Dispose()
        {
            _client.Disconnect();
            NetworkServer.Shutdown();
        }

        [Fact]
        public void ServerHandlersAnswerWithArraysAndNestedDataIntact()
        {
            // As ServerReceiver does: 1017 is answered with every skin (1015) to the asker,
            // a move (500) with the moved set broadcast (501), a name change (1006) with the names (1007).
            NetworkServer.RegisterHandler(1017, netMsg => NetworkServer.SendToClient(netMsg.conn.connectionId, 1015, new OtherPlayerSkinsMessage
            {
                Skins = new[] { new OtherPlayerSkinsMessage.SkinData(7, 1, 2, 3, 4), new OtherPlayerSkinsMessage.SkinData(300, bodyId: -5) }
            }));
            NetworkServer.RegisterHandler(500, netMsg => NetworkServer.SendToAll(501, new MoveMultipleMessage
            {
                netIds = new uint[] { 7, 70000 },
                positions = new[] { netMsg.ReadMessage<MoveSingleMessage>().position, Vector2.zero }
            }));
            NetworkServer.RegisterHandler(1006, netMsg =>
            {
                var change = netMsg.ReadMessage<ChangePlayerNameMessage>();
                netMsg.conn.Send(1007, new GetOtherPlayerNamesMessage { NetIds = new[] { change.NetId }, Names = new[] { change.PlayerName } });
            });
            OtherPlayerSkinsMessage skins = null;
            MoveMultipleMessage moves = null;
            GetOtherPlayerNamesMessage names = null;
            _client.RegisterHandler(1015, netMsg => skins = netMsg.ReadMessage<OtherPlayerSkinsMessage>());
            _client.RegisterHandler(501, netMsg => moves = netMsg.ReadMessage<MoveMultipleMessage>());
            _client.RegisterHandler(1007, netMsg => names = netMsg.ReadMessage<GetOtherPlayerNamesMessage>());

            Assert.True(_client.Send(1017, new EmptyMessage()));
            _client.Send(500, new MoveSingleMessage { position = new Vector2(1.5f, -2.25f) });
            _client.Send(1006, new ChangePlayerNameMessage { NetId = 42, PlayerName = "Ann" });
            PumpUntil(() => skins != null && moves != null && names != null);

            Assert.Equal(new[] { new OtherPlayerSkinsMessage.SkinData(7, 1, 2, 3, 4), new OtherPlayerSkinsMessage.SkinData(300, 0, -5) }, skins.Skins);
            Assert.Equal(new uint[] { 7, 70000 }, moves.netIds);
            Assert.Equal(new[] { new Vector2(1.5f, -2.25f), Vector2.zero }, moves.positions);
            Assert.Equal(new uint[] { 42 }, names.NetIds);
            Assert.Equal(new[] { "Ann" }, names.Names);
        }

        private static void PumpUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                EngineLoop.Step(0.02f);
                Thread.Sleep(2);
            }
        }
    }
}
