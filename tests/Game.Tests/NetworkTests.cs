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
            // a move (500) with the moved set broadcast (501), a name change (1006) with the names (1007),
            // a purchase (1010) with the inventory (1012), a data message (1030) with the shares (1027).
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
            BuyItemMessage bought = null;
            DataMessage data = null;
            NetworkServer.RegisterHandler(1010, netMsg =>
            {
                bought = netMsg.ReadMessage<BuyItemMessage>();
                netMsg.conn.Send(1012, new SyncInventoryPlayeMessage
                {
                    Slots = new[] { new SyncInventoryPlayeMessage.SlotData(0, 5, 3), new SyncInventoryPlayeMessage.SlotData(1) },
                    CurrecyId = new[] { 1, 5 }, CurrecyAmount = new[] { 105, 20 }, EquipmentId = new[] { 11 }, PlayerNetId = 70000
                });
            });
            NetworkServer.RegisterHandler(1030, netMsg =>
            {
                data = netMsg.ReadMessage<DataMessage>();
                NetworkServer.SendToAll(1027, new SharesDataMessage { data = new SharesDatabaseData
                {
                    Shares = new[] { new SharesItemData { Id = 3, Coins = new[] { new CoinsData { Id = 1, Count = 500 } } } },
                    TimeSecondShowSpecial = 2.5f
                } });
            });
            OtherPlayerSkinsMessage skins = null;
            MoveMultipleMessage moves = null;
            GetOtherPlayerNamesMessage names = null;
            SyncInventoryPlayeMessage inventory = null;
            SharesDataMessage shares = null;
            _client.RegisterHandler(1015, netMsg => skins = netMsg.ReadMessage<OtherPlayerSkinsMessage>());
            _client.RegisterHandler(501, netMsg => moves = netMsg.ReadMessage<MoveMultipleMessage>());
            _client.RegisterHandler(1007, netMsg => names = netMsg.ReadMessage<GetOtherPlayerNamesMessage>());
            _client.RegisterHandler(1012, netMsg => inventory = netMsg.ReadMessage<SyncInventoryPlayeMessage>());
            _client.RegisterHandler(1027, netMsg => shares = netMsg.ReadMessage<SharesDataMessage>());

            Assert.True(_client.Send(1017, new EmptyMessage()));
            _client.Send(500, new MoveSingleMessage { position = new Vector2(1.5f, -2.25f) });
            _client.Send(1006, new ChangePlayerNameMessage { NetId = 42, PlayerName = "Ann" });
            _client.Send(1010, new BuyItemMessage { StoreId = 3, Type = GameResourceTypes.CoinsResource, IndexInStore = 2, InAppId = "", MissionId = 9 });
            _client.Send(1030, new DataMessage { Id = 70 });
            PumpUntil(() => skins != null && moves != null && names != null && inventory != null && shares != null);

            Assert.Equal(new[] { new OtherPlayerSkinsMessage.SkinData(7, 1, 2, 3, 4), new OtherPlayerSkinsMessage.SkinData(300, 0, -5) }, skins.Skins);
            Assert.Equal(new uint[] { 7, 70000 }, moves.netIds);
            Assert.Equal(new[] { new Vector2(1.5f, -2.25f), Vector2.zero }, moves.positions);
            Assert.Equal(new uint[] { 42 }, names.NetIds);
            Assert.Equal(new[] { "Ann" }, names.Names);
            Assert.Equal((3, GameResourceTypes.CoinsResource, 2, "", 9), (bought.StoreId, bought.Type, bought.IndexInStore, bought.InAppId, bought.MissionId));
            Assert.Empty(bought.AllIdItemEquipments);
            Assert.Equal(70, data.Id);
            Assert.Null(data.Data);
            Assert.Equal(new[] { new SyncInventoryPlayeMessage.SlotData(0, 5, 3), new SyncInventoryPlayeMessage.SlotData(1) }, inventory.Slots);
            Assert.Equal(new[] { new[] { 1, 5 }, new[] { 105, 20 }, new[] { 11 }, new int[0] },
                new[] { inventory.CurrecyId, inventory.CurrecyAmount, inventory.EquipmentId, inventory.EquipmentType });
            Assert.Equal(70000u, inventory.PlayerNetId);
            var share = Assert.Single(shares.data.Shares);
            Assert.Equal((3, 1, 500, 2.5f), (share.Id, share.Coins[0].Id, share.Coins[0].Count, shares.data.TimeSecondShowSpecial));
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
