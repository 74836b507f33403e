/*
 * Test implementation of IServerManager whose clock is advanced by hand. AddTimeInMinutes raises
 * CurrentTimeSeconds, DeltaTime is fixed at 1, and SetPlayers fills Players from an array. Many
 * other members throw NotImplementedException or return fields that nothing in the class sets,
 * such as MidnightTimeMinutes and CurrentTime.
 */
using Game;
using System.Collections.Generic;
using System;
using UnityEngine;

public class ServerManagerStub : MonoBehaviour, IServerManager
{
    /// <summary>
    /// Public, so Unity serializes it and it can be set in the inspector. GetServerSettings returns
    /// it as is.
    /// </summary>
    public ServerSettings _getServerSettings;


    private Dictionary<uint, IPlayer> _players;
    private IPlayer[] _testPlayers;
    private Dictionary<uint, Vector2> _movedNetObjects;
    private Dictionary<uint, INetworkObject> _netObjects;
    private bool _isInitialized;
    private float _currentTime;
    private Dictionary<int, IPlayer> _playerConnections;
    private int _currentTimeSeconds;
    private int _midnightTimeMinutes;
    private int _untilMidnightTimeMinutes;
    private double _untilMidnightTimeMinutes1;

    void IServerManager.Init(IServices services)
    {
        throw new NotImplementedException();
    }

    ServerSettings IServerManager.GetServerSettings => _getServerSettings;

    /// <summary>
    /// A fixed step of 1, whatever the real frame time.
    /// </summary>
    float IServerManager.DeltaTime => 1f;

    float IServerManager.CurrentTime => _currentTime;
    bool IServerManager.IsInitialized => _isInitialized;

    void IServerManager.AddPlayer(uint netId, IPlayer player)
    {
        throw new NotImplementedException();
    }

    void IServerManager.RemovePlayer(uint netId)
    {
        throw new NotImplementedException();
    }

    Dictionary<uint, IPlayer> IServerManager.Players => _players;

    Dictionary<uint, Vector2> IServerManager.MovedNetObjects => _movedNetObjects;

    Dictionary<uint, INetworkObject> IServerManager.NetObjects => _netObjects;

    Dictionary<int, IPlayer> IServerManager.PlayerConnections => _playerConnections;

    public void SetPlayers(IPlayer[] players)
    {
        _testPlayers = players;

        _players = new Dictionary<uint, IPlayer>(players.Length);

        // Ids start at 1 because the counter is incremented before use: three players get ids 1, 2
        // and 3. A null array throws at players.Length.
        uint id = 0;
        foreach (var item in players)
        {
            id++;
            _players.Add(id, item);
        }
    }

    IPlayerProfile IServerManager.GetPlayerProfile(uint player)
    {
        throw new NotImplementedException();
    }

    void IServerManager.OnServerStart()
    {
        throw new NotImplementedException();
    }

    void IServerManager.LinkPlayerProfile(uint player, IPlayerProfile profile)
    {
        throw new NotImplementedException();
    }

    void IServerManager.BotDataRequest(uint playerNetId, uint botNetId)
    {
        throw new NotImplementedException();
    }

    void IServerManager.InvokeWithDelay(float delay, Action action)
    {
        throw new NotImplementedException();
    }

    public Dictionary<uint, ICharacter> Characters { get; }
    Dictionary<int, IActionObject> IServerManager.ActionObjects { get; }
    UnityEngine.Coroutine IServerManager.CoroutineStart(System.Collections.IEnumerator coroutine)
    {
        // Runs on this component, so Unity stops the coroutine if this object is deactivated or
        // destroyed.
        return base.StartCoroutine(coroutine);
    }

    /// <summary>
    /// Whole seconds held in an int and widened to double.
    /// </summary>
    double IServerManager.CurrentTimeSeconds => _currentTimeSeconds;

    int IServerManager.MidnightTimeMinutes => this._midnightTimeMinutes;

    public void AddTimeInMinutes(int minutes)
    {
        // One minute adds 60 seconds. The int total overflows past int.MaxValue, about 24,855 days
        // of simulated time.
        this._currentTimeSeconds += minutes * 60;
    }

    /// <summary>
    /// Returns _untilMidnightTimeMinutes1 unchanged. No member of this class assigns it, so it
    /// reads 0.
    /// </summary>
    double IServerManager.UntilMidnightTimeSeconds => _untilMidnightTimeMinutes1;
}
