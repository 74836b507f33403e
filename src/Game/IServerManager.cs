/*
 * Holds the server's shared lookups: players, profiles, network objects, moved positions,
 * characters, action objects and connections in dictionaries keyed by network or connection id. It
 * also offers server settings, frame and current time, delayed invocation, coroutine start and
 * midnight timing values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public interface IServerManager
    {
        void Init(IServices services);
        bool IsInitialized { get; }
        void OnServerStart();
        void AddPlayer(uint netId, IPlayer player);
        void LinkPlayerProfile(uint player, IPlayerProfile profile);
        void RemovePlayer(uint netId);
        Dictionary<uint, IPlayer> Players { get; }
        IPlayerProfile GetPlayerProfile(uint player);
        Dictionary<uint, Vector2> MovedNetObjects { get; }
        Dictionary<uint, INetworkObject> NetObjects { get; }
        Dictionary<uint, ICharacter> Characters { get; }

        Dictionary<int, IActionObject> ActionObjects { get; }
        /// <summary>
        /// PlayerConnections maps an int connection id to an IPlayer, while Players maps a uint
        /// network id, so code holding only a connection id goes through this table.
        /// </summary>
        Dictionary<int, IPlayer> PlayerConnections { get; }
        void BotDataRequest(uint playerNetId, uint botNetId);
        ServerSettings GetServerSettings { get; }
        float DeltaTime { get; }
        float CurrentTime { get; }
        void InvokeWithDelay(float delay, Action action);
        /// <summary>
        /// Returns Unity's Coroutine handle, which callers can keep to stop the coroutine later.
        /// </summary>
        Coroutine CoroutineStart(IEnumerator coroutine);
        double CurrentTimeSeconds { get; }
        int MidnightTimeMinutes { get; }
        double UntilMidnightTimeSeconds { get; }
    }
}
