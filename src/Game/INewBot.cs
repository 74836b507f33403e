/*
 * A bot that is both an ICharacter and an INetworkObject. Setup takes BotSettings and a server
 * flag, and OnSetup and IsPrepared reflect that step. State moves in and out as BotData, likes and
 * health raise change events, appearance ids can be set, and TeleportRandom and TargetPosition
 * cover movement.
 */
using System;
using UnityEngine;

namespace Game
{
    public interface INewBot : ICharacter, INetworkObject
    {
        IBotServerController BotServerController { get; }
        IBotClientController BotClientController { get; }
        bool IsPrepared { get; }
        void Setup(BotSettings botSettings, bool isServer);
        BotSettings GetBotSettings { get; }
        event Action<int> OnLikesCountChange;
        event Action<int> OnHealthChange;
        event Action OnSetup;
        /// <summary>
        /// Likes has a setter while Health is read-only, yet both have change events.
        /// </summary>
        int Likes { get; set; }
        int Health { get; }
        BotDataMessage.BotData GetMessageData { get; }
        void ApplyData(BotDataMessage.BotData msgData);
        void ExtractCharacterView();
        int BodyId { get; set; }
        int HeadId { get; set; }
        int LegsId { get; set; }
        int VehicleId { get; set; }
        void TeleportRandom();
        Vector3 TargetPosition { get; }
    }
}
