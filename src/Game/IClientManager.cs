/*
 * Holds the client's shared lookups: characters and player profiles keyed by uint network id,
 * action objects keyed by int, settings, spawn points, frame delta time and a server time that
 * callers set and read back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public interface IClientManager
    {
        void Init(IServices services);
        /// <summary>
        /// The setter means the local player's id is assigned from outside, not fixed by the
        /// implementation.
        /// </summary>
        uint LocalPlayerNetId { get; set; }
        void GetCharacters();
        Dictionary<uint, ICharacter> Characters { get; }
        void ShowSmileSended(uint sender, uint receiver, int smileId);
        /// <summary>
        /// The two ShowSmileSendedNonPlayer overloads differ only in whether the uint comes first
        /// as sender or second as receiver, so swapping the first two arguments silently picks the
        /// other overload.
        /// </summary>
        void ShowSmileSendedNonPlayer(uint sender, int objectId, int smileId);
        /// <summary>
        /// The SendLocalSmile overloads are told apart only by where the uint sits, (int, int,
        /// uint) against (int, uint, int), so argument order alone decides whether the uint is
        /// treated as receiver or sender.
        /// </summary>
        void SendLocalSmile(int smileId, int objectId, uint receiver);
        void SendLocalSmile(int smileId, uint sender, int objectId);
        void ShowSmileSendedNonPlayer(int objectId, uint receiver, int smileId);
        void ShowAddResources(uint[] players, GameResource gameResource);
        void LinkPlayerProfile(uint player, IPlayerProfile profile);
        IPlayerProfile GetPlayerProfile(uint playerNetId);
        void RemovePlayerProfile(uint playerNetId);
        Vector3 GetRandowmSpawnPoint { get; }
        Vector3 GetStartTutorialSpawnPoint { get; }
        Dictionary<int, IClientActionObject> ActionObjects { get; }
        ClientSettings GetClientSettings { get; }
        CommonSettings GetCommonSettings { get; }
        Dictionary<uint, INetObjectEventReceiver> NetObjectEventReceivers { get; }
        float DeltaTime { get; }
        CharacterCustomizeUIController LocalDressingRoom { get; }
        /// <summary>
        /// SetServerTime is the only way the interface offers to change the value returned by
        /// ServerTime.
        /// </summary>
        void SetServerTime(double serverTime);
        double ServerTime { get; }
    }
}
