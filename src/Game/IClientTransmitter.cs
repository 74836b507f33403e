/*
 * Outgoing client calls cover smiles, position, avatar changes, purchases and sales, data
 * requests, naming, teleports, ratings and generic payloads tagged with an int data type.
 * RequestData takes a callback receiving an int and a byte array, and ResponseData takes an id, a
 * data type and bytes, so their shapes line up as a request and a reply.
 */
using UnityEngine;

namespace Game
{
    public interface IClientTransmitter
    {
        void Init(IServices services);
        void SendSmile(int smileId, uint senderNetId, uint receiverNetId);
        void SendSmileNonPlayer(int smileId, uint senderNetId, int objectId);
        void SendPosition(Vector2 position);
        void SendChangeAvatar(uint netId, int storeId, int headId, int bodyId, int legsId, int vehicleId);
        void SendCheckin(int checkinType, uint netId);
        /// <summary>
        /// Six parameters are optional: inAppId defaults to an empty string, isPack to false,
        /// allIdItemEquipments to null, missionId to 0 and storeType to StoreItemTypes.None. C#
        /// fixes these values in the calling code when it is compiled.
        /// </summary>
        void BuyItem(uint playerNetId, int storeId, int idItem, GameResourceTypes type, int indexInStore, int indexInShares, string inAppId = "", bool isPack = false, int[] allIdItemEquipments = null, int missionId = 0, StoreItemTypes storeType = StoreItemTypes.None);
        void SellItem(uint playerNetId, int idItem, bool isPack);
        void BotDataRequest(uint playerNetId, uint botNetId);
        void GetOtherPlayerSkins();
        void GetPlayerInitData(uint netId);
        void GetPlayerSkin(uint netId);
        void GetInventoryPlayer(uint netId);
        void SendPlayerName(uint playerNetId, string name);
        void OnRewardedVideoFinished(uint playerNetId, int placementId);
        void TeleportPlayerToAnotherZone(uint playerNetId, string zoneName, Vector2 position, string worldId);
        void OnSocialConnect(uint playerNetId, SocialNames socialName);

        void CharacterTeleport(uint netId, bool isBot, Vector2 postion, int idTeleport);
        void ActionObjectRequestData(int id);
        /// <summary>
        /// With only the type given, data is null, so implementations receive a null array rather
        /// than an empty one.
        /// </summary>
        void SendData(int dataType, byte[] data = null);
        void OnRateMe(uint playerNetId, int rating);

        void RequestData(int dataType, System.Action<int, byte[]> request);
        void ResponseData(int id, int dataType, byte[] bytes);
    }
}
