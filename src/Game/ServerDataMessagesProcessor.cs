using System;

namespace Game
{
    public class ServerDataMessagesProcessor : DataMessagesProcessor
    {
        private readonly IServerManager _serverManager;
        private readonly IMissionsManager _missionsManager;
        private readonly IBonusEventsManager _bonusEventsManager;
        private readonly IChatManager _chatManager;
        private readonly IServerTransmitter _serverTransmitter;

        public ServerDataMessagesProcessor(IServices services) : base(services)
        {
            _serverManager = services.GetService<IServerManager>();
            _missionsManager = services.GetService<IMissionsManager>();
            _bonusEventsManager = services.GetService<IBonusEventsManager>();
            _chatManager = services.GetService<IChatManager>();
            _serverTransmitter = services.GetService<IServerTransmitter>();

            AddReceivers();
        }

        private void AddReceivers()
        {
            AddReceiver(DataMessageTypes.MissionReward, TryGetMissionReward);
            AddReceiver(DataMessageTypes.AddToMission, TryAddPlayerToMission);
            AddReceiver(DataMessageTypes.TakeBonus, TryTakePlayerBonus);
            AddReceiver(DataMessageTypes.ChangeBonusReward, ChangePlayerBonusReward);
            AddReceiver(DataMessageTypes.ChatMessage, ProcessChatMessage);
            AddReceiver(DataMessageTypes.RndBonusRequest, RndBonusRequest);
            AddReceiver(DataMessageTypes.ServerTime, ServerTimeRequest);
            AddReceiver(DataMessageTypes.DevAddServerTime, AddServerTime);
        }

        private void TryGetMissionReward(int conn, int id, byte[] bytes)
        {
            IPlayer player;
            if(_serverManager.PlayerConnections.TryGetValue(conn, out player))
            {
                _missionsManager.TryGetReward(bytes, player);
            }
        }

        private void TryAddPlayerToMission(int conn, int id, byte[] bytes)
        {
            IPlayer player;
            if (_serverManager.PlayerConnections.TryGetValue(conn, out player))
            {
                var missionId = BitConverter.ToInt32(bytes, 0);
                var missionTypeInt = BitConverter.ToInt32(bytes, 4);
                var missionType = (MissionTypes)missionTypeInt;

                _missionsManager.AddPlayerToMission(missionId, missionType, player);
            }
        }

        private void TryTakePlayerBonus(int conn, int id, byte[] bytes)
        {
            IPlayer player;
            if (_serverManager.PlayerConnections.TryGetValue(conn, out player))
            {
                var bonusTypeInt = (TimeBonusTypes)BitConverter.ToInt32(bytes, 0);
                var bonusType = (TimeBonusTypes)bonusTypeInt;

                _bonusEventsManager.TryTakeBonus(player, bonusType);
            }
        }

        private void ChangePlayerBonusReward(int conn, int id, byte[] bytes)
        {
            IPlayer player;
            if (_serverManager.PlayerConnections.TryGetValue(conn, out player))
            {
                var bonusTypeInt = (TimeBonusTypes)BitConverter.ToInt32(bytes, 0);
                var bonusType = (TimeBonusTypes)bonusTypeInt;

                _bonusEventsManager.ChangeBonusReward(player, bonusType);
            }
        }

        private void ProcessChatMessage(int conn, int id, byte[] bytes)
        {
            IPlayer player;
            if (_serverManager.PlayerConnections.TryGetValue(conn, out player))
            {
                _chatManager.ApplyData(player, bytes);
            }
        }
        private void RndBonusRequest(int conn, int id, byte[] bytes)
        {
            IPlayer player;
            if (_serverManager.PlayerConnections.TryGetValue(conn, out player))
            {
                _bonusEventsManager.RndBonusRequest(player);
            }
        }

        private void ServerTimeRequest(int conn, int id, byte[] bytes)
        {
            IPlayer player;
            if (_serverManager.PlayerConnections.TryGetValue(conn, out player))
            {
                var bytesToSend = BitConverter.GetBytes(_serverManager.CurrentTimeSeconds);
                _serverTransmitter.SendDataToClient(player.ConnectionToClientId, (int)DataMessageTypes.ServerTime, bytesToSend);
            }
        }

        private void AddServerTime(int conn, int id, byte[] bytes)
        {
#if DEBUG
            var seconds = BitConverter.ToInt32(bytes, 0);
            _bonusEventsManager.DevAddTime(seconds);
#endif
        }
    }
}
