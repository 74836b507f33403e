/*
 * Client-side sender that turns game actions into typed network messages: most interface methods
 * fill one message object from their arguments and send it through NetworkManager.singleton.client
 * under a CustomMsgType code cast to short. No method returns a value, and none waits for a reply.
 * Init must run first, because SendSmile reads the bots manager and TeleportPlayerToAnotherZone
 * reads the services container stored there. Every member is an explicit IClientTransmitter
 * implementation, so callers reach these methods only through that interface.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using MongoDB.Bson;

namespace Game
{
     public class ClientTransmitter : MonoBehaviour, IClientTransmitter
     {
          /// <summary>
          /// Services container kept from Init; read again only by TeleportPlayerToAnotherZone to
          /// fetch analytics.
          /// </summary>
          private IServices _services;

          /// <summary>
          /// Resolved once in Init and null until then, so calling SendSmile earlier would throw a
          /// NullReferenceException.
          /// </summary>
          private IClientBotsManager _clientBotsManager;

          /// <summary>
          /// Stores the container and resolves the bots manager up front; later calls reuse these
          /// references instead of looking them up again.
          /// </summary>
          void IClientTransmitter.Init(IServices services)
          {
               _services = services;

               _clientBotsManager = services.GetService<IClientBotsManager>();
          }

          /// <summary>
          /// Smile aimed at a networked character: ObjectId comes from the bots manager lookup on
          /// the receiver's net id, and NonPlayer is false to mark this form.
          /// </summary>
          void IClientTransmitter.SendSmile(int smileId, uint senderNetId, uint receiverNetId)
          {
               var smile = new SmileMessage()
               {
                    Id = smileId,
                    SenderNetId = senderNetId,
                    ReceiverNetId = receiverNetId,
                    ObjectId = _clientBotsManager.TryGetBotId(receiverNetId),
                    NonPlayer = false
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.Smile, smile);
          }

          /// <summary>
          /// Smile aimed at a non-player object: the caller supplies ObjectId directly,
          /// ReceiverNetId is left unset, and NonPlayer is true. Both smile methods share
          /// CustomMsgType.Smile, so this flag is what separates the two forms.
          /// </summary>
          void IClientTransmitter.SendSmileNonPlayer(int smileId, uint senderNetId, int objectId)
          {
               var smile = new SmileMessage()
               {
                    Id = smileId,
                    SenderNetId = senderNetId,
                    ObjectId = objectId,
                    NonPlayer = true
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.Smile, smile);
          }

          /// <summary>
          /// Wraps only the 2D position; no net id or other field is set on the message.
          /// </summary>
          void IClientTransmitter.SendPosition(Vector2 position)
          {
               var msg = new MoveSingleMessage { position = position};
               NetworkManager.singleton.client.Send((short)CustomMsgType.MoveSingle, msg);
          }

          /// <summary>
          /// Parameter order differs from field order: storeId comes second in the signature but is
          /// assigned last. All six values pass through unchanged.
          /// </summary>
          void IClientTransmitter.SendChangeAvatar(uint netId, int storeId, int headId, int bodyId, int legsId, int vehicleId)
		{
               var changeAvatar = new ChangeAvatarMessage
               {
                    NetId = netId,
                    HeadId = headId,
                    BodyId = bodyId,
                    LegsId = legsId,
                    VehicleId = vehicleId,
                    StoreId = storeId
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.ChangeAvatar, changeAvatar);
          }

          void IClientTransmitter.SendCheckin(int checkinType, uint netId)
          {
               var checkin = new CheckinMessage
               {
                    CheckinType = checkinType,
                    SenderNetId = netId
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.CheckIn, checkin);
          }

		/// <summary>
		/// Copies every argument into the purchase message without validation; the
		/// allIdItemEquipments array is assigned by reference, not cloned.
		/// </summary>
		void IClientTransmitter.BuyItem(uint playerNetId, int storeId, int idItem, GameResourceTypes type, int indexInStore, int indexInShares, string inAppId, bool isPack, int[] allIdItemEquipments, int missionId, StoreItemTypes storeType)
		{
               var buyMessage = new BuyItemMessage()
               {
                    IdItem = idItem,
                    Type = type,
                    PlayerNetId = playerNetId,
                    StoreId = storeId,
                    IndexInStore = indexInStore,
                    IndexInShares = indexInShares,
                    InAppId = inAppId,
                    IsPack = isPack,
                    AllIdItemEquipments = allIdItemEquipments,
                    MissionId = missionId,
                    StoreType = storeType
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.Store_BuyItem, buyMessage);
          }

		/// <summary>
		/// Sell request carries only the item id, the pack flag and the player; unlike BuyItem, no
		/// store, index or mission is sent.
		/// </summary>
		void IClientTransmitter.SellItem(uint playerNetId, int idItem, bool isPack)
		{
			// The local is named buyMessage but holds a SellItemMessage, which is sent under
			// Store_SellItem.
			var buyMessage = new SellItemMessage()
			{
				IdItem = idItem,
                    PlayerNetId = playerNetId,
                    IsPack = isPack,
			};

               NetworkManager.singleton.client.Send((short)CustomMsgType.Store_SellItem, buyMessage);
		}

          /// <summary>
          /// Asks for data about one bot on behalf of one player; both net ids go into the message.
          /// </summary>
          void IClientTransmitter.BotDataRequest(uint playerNetId, uint botNetId)
          {
               var update = new BotDataMessage()
               {
                    PlayerNetId = playerNetId,
                    BotNetId = botNetId
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.BotDataRequest, update);
          }

          void IClientTransmitter.GetOtherPlayerSkins()
          {
               // No payload is needed, so an EmptyMessage carries just the GetOtherPlayerSkins
               // type code.
               NetworkManager.singleton.client.Send((short)CustomMsgType.GetOtherPlayerSkins, new EmptyMessage());
          }

          void IClientTransmitter.GetInventoryPlayer(uint netId)
          {
               var msg = new GetInventoryPlayerMessage()
               {
                    PlayerNetId = netId
               };

               // Logs to the Unity console on every call, before the send.
               Debug.Log("GetInventoryPlayer");

               NetworkManager.singleton.client.Send((short)CustomMsgType.GetInventoryPlayer, msg);
          }

          void IClientTransmitter.GetPlayerSkin(uint netId)
          {
               var msg = new GetSkinPlayerMessage()
               {
                    PlayerNetId = netId
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.GetPlayerSkin, msg);
          }

          /// <summary>
          /// Same request shape as GetPlayerSkin and GetInventoryPlayer, a single net id; only the
          /// message class and type code differ.
          /// </summary>
          void IClientTransmitter.GetPlayerInitData(uint netId)
          {
               var msg = new GetDataInitPlayerMessage()
               {
                    PlayerNetId = netId
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.GetInitPlayefData, msg);
          }

          /// <summary>
          /// The name is sent as given; there is no trimming, null check or length check on this
          /// side.
          /// </summary>
          void IClientTransmitter.SendPlayerName(uint playerNetId, string name)
          {
               var message = new ChangePlayerNameMessage()
               {
                    PlayerName = name,
                    NetId = playerNetId
               };


               NetworkManager.singleton.client.Send((short)CustomMsgType.ChangePlayerName, message);
          }
          
          /// <summary>
          /// Reports a finished rewarded video for the player, identified by placement id.
          /// </summary>
          void IClientTransmitter.OnRewardedVideoFinished(uint playerNetId, int placementId)
          {
               var messageWatchedVideo = new OnRewardedVideoFinished()
               {
                    PlacementId = placementId,
                    NetId = playerNetId
               };
               
               NetworkManager.singleton.client.Send((short)CustomMsgType.OnRewardedVideoFinished, messageWatchedVideo);
          }

          void IClientTransmitter.OnSocialConnect(uint playerNetId, SocialNames socialName)
          {
               var message = new OnSocialConnectMessage
               {
                    SocialName = socialName,
                    NetId = playerNetId
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.OnSocialConnect, message);
          }

          void IClientTransmitter.OnRateMe(uint playerNetId, int rating)
          {
               var message = new OnRateMeMessage()
               {
                    NetId = playerNetId,
                    Rating = rating
               };

               NetworkManager.singleton.client.Send((short)CustomMsgType.OnRateMe, message);
          }

          /// <summary>
          /// Serves both players and bots: isBot travels with the net id so one message type covers
          /// both, and the target position and idTeleport go alongside.
          /// </summary>
          void IClientTransmitter.CharacterTeleport(uint netId, bool isBot, Vector2 postion, int idTeleport)
          {
               var message = new CharacterTeleportMessage()
               {
                    NetId = netId,
                    IsBot = isBot,
                    Postion = postion,
                    IdTeleport = idTeleport
               };
               
               NetworkManager.singleton.client.Send((short) CustomMsgType.TeleportPlayer, message);
          }

          /// <summary>
          /// Zone changes are also reported to analytics as a teleport_to_location action, with the
          /// zone name under the location key. This happens before the send, and the result of Send
          /// is not checked.
          /// </summary>
          void IClientTransmitter.TeleportPlayerToAnotherZone(uint playerNetId, string zoneName, Vector2 position, string worldId)
          {
               var message = new TeleportToAnotherZoneMessage()
               {
                    PlayerNetId = playerNetId,
                    ZoneName = zoneName,
                    Postion = position,
                    WorldId = worldId
               };
               
               // Fetched from the stored container on each call, unlike the bots manager, which is
               // cached in Init.
               var analytics = _services.GetService<IGameAnalytics>();
               analytics.Action("teleport_to_location", new Dictionary<string, object>
               {
                    {
                         "location", (object) zoneName
                    }
               });
               
               NetworkManager.singleton.client.Send((short) CustomMsgType.TeleportPlayerToAnotherZone, message);
          }

          void IClientTransmitter.ActionObjectRequestData(int id)
          {
               var message = new ActionObjectMessage() {Id = id};
               
               // Only the object id is sent to request data for that action object.
               NetworkManager.singleton.client.Send((short)CustomMsgType.ActionObject, message);
          }

          /// <summary>
          /// Generic channel: the int type goes into Id and the raw bytes into Data under the
          /// single DataMessage code. The bytes are not inspected here.
          /// </summary>
          void IClientTransmitter.SendData(int dataType, byte[] data)
          {
               var message = new DataMessage()
               {
                    Id = dataType,
                    Data = data
               };
               
               NetworkManager.singleton.client.Send((short)CustomMsgType.DataMessage, message);
          }

          void IClientTransmitter.RequestData(int dataType, Action<int, byte[]> request)
          {
          }

          void IClientTransmitter.ResponseData(int id, int dataType, byte[] bytes)
          {
          }
     }
}
