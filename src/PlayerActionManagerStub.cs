/*
 * Minimal IPlayerActionsManager for tests. Every member is an explicit interface implementation,
 * reachable only through an IPlayerActionsManager reference. Only EnrolReward does work, and it
 * logs a line instead of granting anything; the other methods and the event accessors throw
 * NotImplementedException.
 */
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerActionManagerStub : MonoBehaviour, IPlayerActionsManager
{
    private bool _isInitialized;

    void IPlayerActionsManager.Init(IServices services)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Reports false, since no member of this class assigns the field.
    /// </summary>
    bool IPlayerActionsManager.IsInitialized => _isInitialized;

    void IPlayerActionsManager.AddPlayerAction(PlayerAction playerAction, IPlayer player)
    {
        throw new NotImplementedException();
    }

    void IPlayerActionsManager.AddPlayer(IPlayer player)
    {
        throw new NotImplementedException();
    }

    void IPlayerActionsManager.RemovePlayer(IPlayer player)
    {
        throw new NotImplementedException();
    }

    List<KeyValuePair<PlayerAction, float>> IPlayerActionsManager.GetPlayerActions(IPlayer player, float startTime, float endTime)
    {
        throw new NotImplementedException();
    }

    void IPlayerActionsManager.EnrolReward(IPlayer player, Reward reward, PlayerAction playerAction)
    {
        // Logs a fixed message only. The player, reward and action are ignored, so the log shows
        // that a reward was enrolled but not which one.
        Debug.Log("Enrol reward");
    }

    void IPlayerActionsManager.AddRewardEffector(IPlayer player, long playerActionHash, ResourceRewardEffectorTypes effectorType, float endTime)
    {
        throw new NotImplementedException();
    }

    void IPlayerActionsManager.RemoveRewardEffector(IPlayer player, long playerActionHash)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Both accessors throw, so even subscribing a handler with += fails.
    /// </summary>
    event Action<PlayerAction, IPlayer> IPlayerActionsManager.OnAddPlayerAction
    {
        add
        {
            throw new NotImplementedException();
        }

        remove
        {
            throw new NotImplementedException();
        }
    }
}
