/*
 * Test implementation of IServerTransmitter. Every member is implemented explicitly, so each is
 * reachable only through an IServerTransmitter reference. SendDataToClient is the one send method
 * that does anything, and it logs the message id. Every other method, Init included, throws
 * NotImplementedException, so a test path that reaches any of them stops with that exception.
 */
using Game;
using System;
using UnityEngine;

public class ServerTransmitterStub : MonoBehaviour, IServerTransmitter
{
    private bool _isInitialized;

    void IServerTransmitter.Init(IServices services)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Always false, because no member of this class writes the field.
    /// </summary>
    bool IServerTransmitter.IsInitialized => _isInitialized;

    void IServerTransmitter.SendOtherPlayerNames(int connId)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendSmileNotification(uint sender, uint receiver, int smileId, int objectId, bool nonPlayer)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendChangeAvatarPlayersNotification(uint sender, int headId, int bodyId, int legsId, int vehicleId, bool success)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendChangePlayerName(uint playerNetId, string newName)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendChallengeStart(int challengeId)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendChallengeFinish(int challengeId)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendChallengeCompleted(uint playerNetId, int challengeId)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Throws like the other senders, so a flow that syncs inventory cannot run against this class.
    /// </summary>
    void IServerTransmitter.SyncInvetory(int connectionIdPlayer, IPlayerProfile _profile, uint playerNetId)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendEffect(uint targetNetId, uint senderNetId, int effectId, int effectState)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendBotData(int connId, uint botNetId, BotDataMessage.BotData data)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendAllBotData(uint botNetId, BotDataMessage.BotData data)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendOtherPlayerSkins(int connId)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendOnAddCurrency(uint netId, CurrencyTypes currencyType, int count)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendActionObject(int id, Byte[] data)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendTeleportPosition(uint netId, Vector2 position)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendNetObjectEvent(uint netId, Byte[] data)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendDataShares(int connId, SharesDatabaseData data)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendUpdateNetworkObjects()
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendDataInitPlayer(int connId, string idMsfUser, string userName, bool endTutroial)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Broadcasting throws here, so only per-client sends through SendDataToClient can be
    /// exercised.
    /// </summary>
    void IServerTransmitter.SendDataToAll(int id, Byte[] data)
    {
        throw new NotImplementedException();
    }

    void IServerTransmitter.SendDataToClient(int connId, int id, Byte[] data)
    {
        // Logs only the message id. connId and the payload are ignored, so two messages with the
        // same id sent to different clients log identical lines.
        Debug.Log("send data to client, id::" + id);
    }
}
