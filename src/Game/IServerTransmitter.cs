/*
 * Outgoing server messages for smiles, avatars, names, challenges, inventory, effects, bots,
 * skins, currency, action objects, teleports, object events, shares and initial player data. Some
 * target one connection by int id and others go to every client. SendDataToAll and
 * SendDataToClient carry any int message id with raw bytes.
 */
using UnityEngine;

namespace Game
{
    public interface IServerTransmitter
    {
        void Init(IServices services);
        bool IsInitialized { get; }
        void SendOtherPlayerNames(int connId);
        void SendSmileNotification(uint sender, uint receiver, int smileId, int objectId, bool nonPlayer);
        void SendChangeAvatarPlayersNotification(uint sender, int headId, int bodyId, int legsId, int vehicleId, bool success);
        void SendChangePlayerName(uint playerNetId, string newName);
        void SendChallengeStart(int challengeId);
        void SendChallengeFinish(int challengeId);
        void SendChallengeCompleted(uint playerNetId, int challengeId);
        void SyncInvetory(int connectionIdPlayer, IPlayerProfile _profile, uint playerNetId);
        void SendEffect(uint targetNetId, uint senderNetId, int effectId, int effectState);
        /// <summary>
        /// SendBotData targets one connection, while SendAllBotData has no connection id and
        /// carries the same BotData.
        /// </summary>
        void SendBotData(int connId, uint botNetId, BotDataMessage.BotData data);
        void SendAllBotData(uint botNetId, BotDataMessage.BotData data);
        void SendOtherPlayerSkins(int connId);
        void SendOnAddCurrency(uint netId, CurrencyTypes currencyType, int count);

        void SendActionObject(int id, byte[] data);

        void SendTeleportPosition(uint netId, Vector2 position);
        void SendNetObjectEvent(uint netId, byte[] data);
        /// <summary>
        /// Both parameters are optional: connId defaults to -1, and data defaults to
        /// default(SharesDatabaseData), which is null for a class and all-zero fields for a struct.
        /// </summary>
        void SendDataShares(int connId = - 1, SharesDatabaseData data = default);
        void SendUpdateNetworkObjects();
        void SendDataInitPlayer(int connId, string idMsfUser, string userName, bool endTutroial);

        void SendDataToAll(int id, byte[] data);
        void SendDataToClient(int connId, int id, byte[] data);
    }
}
