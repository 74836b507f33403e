/*
 * Tests of the zone server's handlers for the messages a player's client sends. Each test starts a
 * zone with StartZone and joins bare clients with Join. It sends messages under the ids the client
 * uses, then waits through the master helper until the effect shows, either in what the clients
 * received or in the profile values Stored reads from the master. Buy and Refused count inventory
 * syncs before sending, then compare currencies or sync counts once a new sync arrives. Inventory,
 * Currency and Slot read the latest sync a client holds, and MissionsSent and Bonuses decode the
 * latest profiles the zone pushed as data messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Barebones.MasterServer;
using Barebones.Networking;
using MessagePack;
using Mirror;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using Object = UnityEngine.Object;

    /// <summary>
    /// The zone server's jobs a player's message drives, on the same zone, master and bare clients as the
    /// timed jobs: each message as the client's transmitter sends it.
    /// </summary>
    public partial class ZoneJobsTests
    {
        [Fact]
        public void APlayerWhoLeavesIsRemovedAndItsMissionsAreSaved()
        {
            StartZone();
            Client ann = Join();
            // The check-in counts toward a mission, and the zone answers with missions profiles
            // (data 10); the test waits until more than one has come.
            ann.Network.Send(1003, new CheckinMessage { CheckinType = 1601 });
            _master.PumpUntil(() => ann.Of<DataMessage>().Count(m => m.Id == 10) > 1, "the mission's progress");

            ann.Network.Disconnect();
            // The player leaves the zone's table first, and only then are the missions looked for
            // in the master's stored data, where the first main mission shows the single check-in.
            _master.PumpUntil(() => _server.Players.Count == 0, "the player gone");
            _master.PumpUntil(() => Stored(ann, 6) != null && Missions(ann).MainMissionProgress[0].CurrentCount == 1, "the missions saved on leaving");
            // A player joining afterwards is the zone's only one, so the leaver's entry is gone
            // for good.
            Client bob = Join();
            Assert.Equal(new[] { bob.Player }, _server.Players.Values);
        }

        [Fact]
        public void MovesAreBroadcastATeleportEndsTheTutorialAndPortalAndMessageSendAPlayerToTheZoneTheMasterGives()
        {
            StartZone();
            Client ann = Join();
            Client bob = Join();
            // Ann is named here because the portal later looks her up by that name.
            Name(ann, "Ann");

            // 500 → 501 to everyone.
            ann.Network.Send(500, new MoveSingleMessage { position = new Vector2(3, 4) });
            Advance(() => bob.Of<MoveMultipleMessage>().Any(m => m.netIds.Contains(ann.Player.NetId)), 1, "Ann's move");
            // The broadcast carries parallel arrays of netIds and positions, so Ann's position
            // sits at her netId's index.
            MoveMultipleMessage move = bob.Of<MoveMultipleMessage>().Last(m => m.netIds.Contains(ann.Player.NetId));
            Assert.Equal(new Vector2(3, 4), move.positions[Array.IndexOf(move.netIds, ann.Player.NetId)]);

            // The tutorial's teleport (1025 with its id): broadcast 1021, the tutorial ended on the master and the profile reset
            // (the crystals spent on a slot come back).
            Buy(ann, new BuyItemMessage { StoreId = 801, IdItem = 601, Type = GameResourceTypes.SlotInventory }, crystals: -10);
            ann.Network.Send(1025, new CharacterTeleportMessage { NetId = ann.Player.NetId, Postion = new Vector2(12, 0), IdTeleport = 1 });
            _master.PumpUntil(() => bob.Of<TeleportPositionMessage>().Any(m => m.PlayerNetId == ann.Player.NetId && m.Postion == new Vector2(12, 0)), "the teleport");
            // The stored tutorial-end value must reach 1 on the master.
            _master.PumpUntil(() => Stored(ann, new ObservableInt(7)).Value == 1, "the tutorial's end kept");
            _master.PumpUntil(() => bob.Of<ChangeAvatarMessageNotification>().Any(m => m.SenderNetId == ann.Player.NetId), "the reset skin");
            _master.PumpUntil(() => Currency(ann, CurrencyTypes.Crystals) == 100, "the crystals given back");

            // The portal (the scene's, to this zone: the only one running) finds Ann by her name; the master holds her access.
            Object.FindObjectOfType<PortalZone>().ZoneId = "Level1";
            // Moving to (-10, 0) puts Ann into the portal, and the position saved in her access is
            // 10,0,0, not where she moved.
            ann.Network.Send(500, new MoveSingleMessage { position = new Vector2(-10, 0) });
            // Ann's removal from the zone's players shows she was sent on.
            Advance(() => !_server.Players.ContainsKey(ann.Player.NetId), 2, "Ann sent through the portal");
            Assert.Equal("10,0,0", Access(ann).Properties[GameModule.ZonePosition]);

            // 1022: the zone and world the client names.
            bob.Network.Send(1022, new TeleportToAnotherZoneMessage { PlayerNetId = bob.Player.NetId, ZoneName = "Level1", Postion = new Vector2(1, 2), WorldId = "World1" });
            // Bob is the last player, so an empty table shows he left, and his access then names
            // the world he asked for and his position with a z of 0 added.
            _master.PumpUntil(() => _server.Players.Count == 0, "Bob sent on");
            Dictionary<string, string> access = Access(bob).Properties;
            Assert.Equal(("World1", "1,2,0"), (access[MsfDictKeys.Region], access[GameModule.ZonePosition]));
        }

        [Fact]
        public void ASmileToAPlayerCostsOneEmojiRewardsBothWithItsEffectAndIsBroadcastAndTheLastOneEmptiesItsSlot()
        {
            StartZone();
            Client ann = Join();
            Client bob = Join();
            // One use of emoji 103 takes Ann's count of it to nine.
            Smile(ann, 103, bob);
            _master.PumpUntil(() => bob.Of<SmileMessageNotification>().Any(m => m.Id == 103 && m.SenderNetId == ann.Player.NetId), "the smile broadcast");
            _master.PumpUntil(() => Slot(ann, 103).emojiCount == 9, "Ann's heart taken");
            // Both rewards reach Ann as add-currency messages, one carrying Bob's netId and one
            // her own.
            _master.PumpUntil(() => ann.Of<AddCurrencyMessage>().Any(m => m.NetId == bob.Player.NetId) && ann.Of<AddCurrencyMessage>().Any(m => m.NetId == ann.Player.NetId), "both rewarded");
            // Bob, the target, receives the smile's effect.
            Assert.Contains(bob.Of<EffectMessage>(), m => m.TargetNetId == bob.Player.NetId && m.EffectId == 1103);

            // A limited emoji runs out: its slot is emptied, also on the master.
            for (int i = 0; i < 10; i++)
                Smile(ann, 108, bob);
            _master.PumpUntil(() => Inventory(ann).Slots.All(s => s.emojiId != 108), "the fists used up");
            // Read as a dictionary from the master's stored profile, the emoji entries may no
            // longer hold key 108.
            _master.PumpUntil(() => Stored(ann, new ObservableDictionaryInt(3)).Pairs.All(p => p.Key != 108), "the fists gone from the master's profile");
        }

        [Fact]
        public void EachStoreSellsWhatItHoldsForItsPriceUntilTheCurrencyRunsOut()
        {
            StartZone();
            Client ann = Join();
            Buy(ann, new BuyItemMessage { StoreId = 801, IdItem = 601, Type = GameResourceTypes.SlotInventory }, crystals: -10);
            // The slot bought for 10 crystals takes the inventory from six slots to seven.
            Assert.Equal(7, Inventory(ann).Slots.Length);
            Buy(ann, new BuyItemMessage { StoreId = 802, IdItem = 202, Type = GameResourceTypes.Equipment }, coins: -50);
            Assert.Contains(202, Inventory(ann).EquipmentId);
            // The emoji from store 803 costs 5 coins and brings Ann's count of emoji 105 to ten.
            Buy(ann, new BuyItemMessage { StoreId = 803, IdItem = 105, Type = GameResourceTypes.Emoji }, coins: -5);
            Assert.Equal(10, Slot(ann, 105).emojiCount);
            // Index 0 of store 804 exchanges 10 crystals for 100 coins, as the expected deltas
            // show.
            Buy(ann, new BuyItemMessage { StoreId = 804, IndexInStore = 0, InAppId = "", Type = GameResourceTypes.Сurrency }, coins: 100, crystals: -10);
            // The spin costs 5 crystals and leaves a rolled bonus index of zero or more.
            Buy(ann, new BuyItemMessage { StoreId = (int)TimeBonusTypes.Random, IdItem = 1510, Type = GameResourceTypes.SpinSlotMachine }, crystals: -5);
            Assert.True(Bonuses(ann).RndBonuse.BonusIndex >= 0);
            // The campaign's first mission skipped for 10 crystals: the level it finishes pays 10 (a sync for each).
            int skipSyncs = ann.Of<SyncInventoryPlayeMessage>().Count() + 2;
            // Called with no price: skipping costs 10 crystals and the finished level pays 10
            // back, so Buy's check finds the currencies where they were.
            Buy(ann, new BuyItemMessage { MissionId = 1301, IsPack = true, Type = GameResourceTypes.None });
            _master.PumpUntil(() => MissionsSent(ann).WaitRewardMissions.Contains(1301) && MissionsSent(ann).Level == 2
                && ann.Of<SyncInventoryPlayeMessage>().Count() == skipSyncs, "the mission skipped");
            Buy(ann, new BuyItemMessage { StoreId = 808, Type = GameResourceTypes.None, StoreType = StoreItemTypes.ChangeName }, crystals: -20);
            Buy(ann, new BuyItemMessage { StoreId = 809, Type = GameResourceTypes.None, StoreType = StoreItemTypes.Observation }, crystals: -15);
            // The share at index 1 costs 30 crystals, pays 100 coins, and also brings both emoji
            // to 30, as the next check shows.
            Buy(ann, new BuyItemMessage { StoreId = -1, IndexInShares = 1, InAppId = "", Type = GameResourceTypes.None }, coins: 100, crystals: -30);
            Assert.Equal((30, 30), (Slot(ann, 103).emojiCount, Slot(ann, 105).emojiCount));

            // 1011: a heart for its sale price.
            int coins = Currency(ann, CurrencyTypes.Coins), syncs = ann.Of<SyncInventoryPlayeMessage>().Count();
            ann.Network.Send(1011, new SellItemMessage { IdItem = 103 });
            _master.PumpUntil(() => ann.Of<SyncInventoryPlayeMessage>().Count() > syncs, "the sale");
            // The heart sells for one coin.
            Assert.Equal((29, coins + 1), (Slot(ann, 103).emojiCount, Currency(ann, CurrencyTypes.Coins)));

            // Ten crystals are left: a pack of portals (20) is refused.
            Assert.Equal(10, Currency(ann, CurrencyTypes.Crystals));
            // IsPack asks for the pack, whose 20 crystals exceed the 10 left.
            Refused(ann, new BuyItemMessage { StoreId = 803, IdItem = 109, IsPack = true, Type = GameResourceTypes.Emoji });
        }

        [Fact]
        public void AFullInventoryTakesNoNewEmoji()
        {
            StartZone();
            Client ann = Join();
            // Emoji 105 for 5 coins and 106 and 107 for 10 each fill the free slots, so 109 is
            // then refused.
            foreach (int emoji in new[] { 105, 106, 107 })
                Buy(ann, new BuyItemMessage { StoreId = 803, IdItem = emoji, Type = GameResourceTypes.Emoji }, coins: emoji == 105 ? -5 : -10);
            Refused(ann, new BuyItemMessage { StoreId = 803, IdItem = 109, Type = GameResourceTypes.Emoji });
            // Inventory returns the last sync already received, here the one Refused asked for.
            Assert.DoesNotContain(Inventory(ann).Slots, s => s.emojiId == 109);
        }

        [Fact]
        public void ProfileEditsAreKeptRewardedAndBroadcastAndQueriesAnswered()
        {
            StartZone();
            Client ann = Join();
            Client bob = Join();

            // Profile edits: avatar, name, rate me, social connect, rewarded video, check-in.
            ann.Network.Send(1005, new ChangeAvatarMessage { NetId = ann.Player.NetId, HeadId = 202, BodyId = 302, LegsId = 401, VehicleId = 501 });
            _master.PumpUntil(() => bob.Of<ChangeAvatarMessageNotification>().Any(m => m.SenderNetId == ann.Player.NetId && m.HeadId == 202), "the new avatar");
            _master.PumpUntil(() => Stored(ann, new ObservableDictionaryInt(1)).Pairs.Any(p => p.Value == 302), "the avatar kept");
            Name(ann, "Ann");
            _master.PumpUntil(() => bob.Of<ChangePlayerNameMessage>().Any(m => m.NetId == ann.Player.NetId && m.PlayerName == "Ann"), "the new name");
            _master.PumpUntil(() => Stored(ann, 0) == "Ann", "the name kept");
            // Sent back to back, and the ordered comparison below relies on the rewards coming
            // back in this order.
            ann.Network.Send(1031, new OnRateMeMessage { NetId = ann.Player.NetId, Rating = 5 });
            ann.Network.Send(1024, new OnSocialConnectMessage { NetId = ann.Player.NetId, SocialName = 0 });
            ann.Network.Send(1020, new OnRewardedVideoFinished { NetId = ann.Player.NetId, PlacementId = 1701 });
            ann.Network.Send(1003, new CheckinMessage { CheckinType = 1601 });
            // RewardActionSettings: 50 coins for rating, 50 crystals for connecting, 5 crystals for the video, 5 coins for the bar.
            _master.PumpUntil(() => ann.Of<AddCurrencyMessage>().Count(m => m.NetId == ann.Player.NetId) >= 4, "the rewards");
            Assert.Equal(new[] { (CurrencyTypes.Coins, 50), (CurrencyTypes.Crystals, 50), (CurrencyTypes.Crystals, 5), (CurrencyTypes.Coins, 5) },
                ann.Of<AddCurrencyMessage>().Where(m => m.NetId == ann.Player.NetId).Select(m => ((CurrencyTypes)m.CurrencyType, m.count)));
            _master.PumpUntil(() => Stored(ann, new ObservableInt(9)).Value == 5, "the rating kept");

            // Queries: the skins of all (1017 → 1015), one player's skin (1023 → 1009), the inventory (1018 → 1012), the init data (1029).
            bob.Network.Send(1017, new EmptyMessage());
            bob.Network.Send(1023, new GetSkinPlayerMessage { PlayerNetId = ann.Player.NetId });
            bob.Network.Send(1018, new GetInventoryPlayerMessage { PlayerNetId = ann.Player.NetId });
            bob.Network.Send(1029, new GetDataInitPlayerMessage { PlayerNetId = bob.Player.NetId });
            _master.PumpUntil(() => bob.Of<InitDataUser>().Any() && bob.Of<OtherPlayerSkinsMessage>().Any(), "the answers");
            Assert.Contains(bob.Of<OtherPlayerSkinsMessage>().Single().Skins, s => s.netIds == ann.Player.NetId && s.headId == 202);
            // Bob has now seen Ann's new avatar twice: once broadcast and once more after his
            // queries.
            Assert.Equal(2, bob.Of<ChangeAvatarMessageNotification>().Count(m => m.SenderNetId == ann.Player.NetId && m.HeadId == 202));
            // The starting 100 coins, 50 for the rating and 5 for the check-in.
            Assert.Equal(150 + 5, Currency(ann, CurrencyTypes.Coins));
            // The init data Bob asked for about himself names his own account.
            Assert.Equal(bob.Username, bob.Of<InitDataUser>().Single().IdMsfUser);
        }

        [Fact]
        public void DataMessagesPayAMissionRewardOnceJoinAMissionSpinAndRerollBonusesChatAndTellTheTime()
        {
            StartZone();
            Client ann = Join();
            Client bob = Join();

            // The campaign's first mission: three hearts sent; its reward taken twice pays once.
            for (int i = 0; i < 3; i++)
                Smile(ann, 103, bob);
            _master.PumpUntil(() => MissionsSent(ann).WaitRewardMissions.Contains(1301), "the mission done");
            // Counted before two identical reward requests, and afterwards exactly one more
            // add-currency message to Ann must have arrived.
            int paid = ann.Of<AddCurrencyMessage>().Count(m => m.NetId == ann.Player.NetId);
            Data(ann, DataMessageTypes.MissionReward, BitConverter.GetBytes(1301));
            Data(ann, DataMessageTypes.MissionReward, BitConverter.GetBytes(1301));
            _master.PumpUntil(() => MissionsSent(ann).CompletedMissions.Contains(1301), "the reward taken");
            // The time reply is awaited before the payout count is checked below.
            Data(ann, DataMessageTypes.ServerTime, new byte[0]);
            _master.PumpUntil(() => ann.Of<DataMessage>().Any(m => m.Id == (int)DataMessageTypes.ServerTime), "the server time");
            Assert.Equal(paid + 1, ann.Of<AddCurrencyMessage>().Count(m => m.NetId == ann.Player.NetId));
            // The time comes back as a double in the data bytes and must be at least 1.
            Assert.InRange(BitConverter.ToDouble(ann.Of<DataMessage>().Last(m => m.Id == (int)DataMessageTypes.ServerTime).Data), 1, double.MaxValue);

            // A quest mission joined.
            Data(ann, DataMessageTypes.AddToMission, BitConverter.GetBytes(1306).Concat(BitConverter.GetBytes((int)MissionTypes.Quest)).ToArray());
            _master.PumpUntil(() => MissionsSent(ann).ActiveMissions.Any(m => m.Id == 1306), "the quest joined");

            // The slot machine: a spin rolls a bonus, taking it pays it; a reroll of the hour chain's next link costs its spin.
            int spins = Bonuses(ann).RndSpins;
            // A spin uses one of RndSpins and sets a bonus index of zero or more.
            Data(ann, DataMessageTypes.RndBonusRequest, new byte[0]);
            _master.PumpUntil(() => Bonuses(ann).RndSpins == spins - 1 && Bonuses(ann).RndBonuse.BonusIndex >= 0, "the spin");
            int syncs = ann.Of<SyncInventoryPlayeMessage>().Count();
            // Taking the random bonus resets its index to -1 and sends an inventory sync with the
            // payout.
            Data(ann, DataMessageTypes.TakeBonus, BitConverter.GetBytes((int)TimeBonusTypes.Random));
            _master.PumpUntil(() => Bonuses(ann).RndBonuse.BonusIndex == -1 && ann.Of<SyncInventoryPlayeMessage>().Count() > syncs, "the spin's bonus paid");
            // The reroll spends the hour chain's spin, leaving the first time bonus with zero.
            Data(ann, DataMessageTypes.ChangeBonusReward, BitConverter.GetBytes((int)TimeBonusTypes.Hour));
            _master.PumpUntil(() => Bonuses(ann).TimeBonuses[0].Spins == 0, "the hour link rerolled");

            // Chat: a private line reaches its receiver only, a public one everybody, a line naming another sender nobody.
            byte[] Line(uint from, uint to, byte channel) => MessagePackSerializer.Serialize(new ChatMessage { SenderNetId = from, ReceiverNetId = to, Text = "hi", Channel = channel });
            // Sent by Ann but naming Bob as sender, so nobody receives it.
            Data(ann, DataMessageTypes.ChatMessage, Line(bob.Player.NetId, ann.Player.NetId, (byte)ChatChannels.Private));
            // A private line from Ann to Bob reaches Bob only.
            Data(ann, DataMessageTypes.ChatMessage, Line(ann.Player.NetId, bob.Player.NetId, (byte)ChatChannels.Private));
            // Receiver 0 on channel 0 is the public line everyone gets.
            Data(ann, DataMessageTypes.ChatMessage, Line(ann.Player.NetId, 0, 0));
            // Bob gets two lines, the private and the public one, and Ann only the public one,
            // which Assert.Single then confirms.
            _master.PumpUntil(() => bob.Of<DataMessage>().Count(m => m.Id == PacketTypes.Chat) == 2 &&
                ann.Of<DataMessage>().Any(m => m.Id == PacketTypes.Chat && MessagePackSerializer.Deserialize<ChatMessage>(m.Data).ReceiverNetId == 0), "the chat");
            Assert.Single(ann.Of<DataMessage>(), m => m.Id == PacketTypes.Chat);
        }

        private void Name(Client client, string name)
        {
            client.Network.Send(1006, new ChangePlayerNameMessage { NetId = client.Player.NetId, PlayerName = name });
            // Waits both for the zone's own player name and for the client to receive the change.
            _master.PumpUntil(() => client.Player.Name == name && client.Of<ChangePlayerNameMessage>().Any(m => m.PlayerName == name), "the name");
        }

        private static void Smile(Client from, int emoji, Client to) =>
            from.Network.Send(1001, new SmileMessage { Id = emoji, SenderNetId = from.Player.NetId, ReceiverNetId = to.Player.NetId });

        /// <summary>
        /// Wraps a payload in a DataMessage sent as 1030, with the type enum giving its Id.
        /// </summary>
        private static void Data(Client client, DataMessageTypes id, byte[] data) =>
            client.Network.Send(1030, new DataMessage { Id = (int)id, Data = data });

        /// <summary>Buys as the client's stores do (1010), then checks the price paid (and coins got) in the inventory sent back.</summary>
        private void Buy(Client client, BuyItemMessage buy, int coins = 0, int crystals = 0)
        {
            (int coins, int crystals) before = (Currency(client, CurrencyTypes.Coins), Currency(client, CurrencyTypes.Crystals));
            // Only syncs past this count are new, and the first new one to arrive is the one
            // compared.
            int syncs = client.Of<SyncInventoryPlayeMessage>().Count();
            client.Network.Send(1010, Filled(buy, client));
            _master.PumpUntil(() => client.Of<SyncInventoryPlayeMessage>().Count() > syncs, "the purchase in store " + buy.StoreId);
            // The expected balance is the earlier one plus the given deltas, which are negative
            // for a price.
            Assert.Equal((before.coins + coins, before.crystals + crystals), (Currency(client, CurrencyTypes.Coins), Currency(client, CurrencyTypes.Crystals)));
        }

        /// <summary>A purchase the server refuses sends nothing back and takes nothing.</summary>
        private void Refused(Client client, BuyItemMessage buy)
        {
            int syncs = client.Of<SyncInventoryPlayeMessage>().Count();
            client.Network.Send(1010, Filled(buy, client));
            // An inventory request follows the purchase so that one sync is sure to come, and
            // exactly one new sync shows the purchase sent none.
            client.Network.Send(1018, new GetInventoryPlayerMessage { PlayerNetId = client.Player.NetId });
            _master.PumpUntil(() => client.Of<SyncInventoryPlayeMessage>().Count() > syncs, "the inventory");
            Assert.Equal(syncs + 1, client.Of<SyncInventoryPlayeMessage>().Count());
        }

        /// <summary>
        /// Mutates and returns the same message: it sets the buyer and replaces a null InAppId and
        /// equipment list with empty ones.
        /// </summary>
        private static BuyItemMessage Filled(BuyItemMessage buy, Client client)
        {
            buy.PlayerNetId = client.Player.NetId;
            buy.InAppId ??= "";
            buy.AllIdItemEquipments ??= new int[0];
            return buy;
        }

        /// <summary>
        /// Asks the zone only when no inventory for this player has arrived yet, and otherwise uses
        /// the latest sync, so callers see the state as of the last sync.
        /// </summary>
        private SyncInventoryPlayeMessage Inventory(Client client)
        {
            if (!client.Of<SyncInventoryPlayeMessage>().Any(m => m.PlayerNetId == client.Player.NetId))
            {
                client.Network.Send(1018, new GetInventoryPlayerMessage { PlayerNetId = client.Player.NetId });
                _master.PumpUntil(() => client.Of<SyncInventoryPlayeMessage>().Any(m => m.PlayerNetId == client.Player.NetId), "the inventory");
            }
            return client.Of<SyncInventoryPlayeMessage>().Last(m => m.PlayerNetId == client.Player.NetId);
        }

        /// <summary>
        /// Currency ids and amounts are parallel arrays, so the amount sits at the currency id's
        /// index.
        /// </summary>
        private int Currency(Client client, CurrencyTypes type)
        {
            SyncInventoryPlayeMessage inventory = Inventory(client);
            return inventory.CurrecyAmount[Array.IndexOf(inventory.CurrecyId, (int)type)];
        }

        /// <summary>
        /// Returns the first slot holding the emoji, or the default value when none does.
        /// </summary>
        private SyncInventoryPlayeMessage.SlotData Slot(Client client, int emoji) => Inventory(client).Slots.FirstOrDefault(s => s.emojiId == emoji);

        /// <summary>The last missions profile (data 10) and bonus profile (data 20) the zone sent.</summary>
        private static PlayerMissionsProfile MissionsSent(Client client) =>
            MessagePackSerializer.Deserialize<PlayerMissionsProfile>(client.Of<DataMessage>().Last(m => m.Id == 10).Data);

        private static PlayerBonusEventsProfile Bonuses(Client client) =>
            MessagePackSerializer.Deserialize<PlayerBonusEventsProfile>(client.Of<DataMessage>().Last(m => m.Id == 20).Data);

        /// <summary>The zone access the master holds for the client (102).</summary>
        private RoomAccessPacket Access(Client client) => _master.Request(client.Msf, MessageHelper.Create(102)).Response.Deserialize(new RoomAccessPacket());
    }
}
