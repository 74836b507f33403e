using System.Globalization;
using System.Linq;
using Barebones.MasterServer;
using Barebones.Networking;
using Game;
using Mirror;
using UnityEngine;

/// <summary>
/// The zone server's room: it registers under its zone name, finds its players and sends a player
/// on to a zone of a world through the master.
/// </summary>
public class GamesRoom : UnetGameRoom
{
    private const short TeleportRequestOpCode = 100;

    protected override RoomOptions CreateOptions()
    {
        var options = base.CreateOptions();
        options.Properties[GameModule.ZoneNameKey] = Name;
        return options;
    }

    public UnetMsfPlayer GetPlayer(NetworkConnection connection)
    {
        UnetMsfPlayer player;
        return Players.TryGetValue(connection.connectionId, out player) ? player : null;
    }

    /// <summary>
    /// The player whose character has this name.
    /// </summary>
    public UnetMsfPlayer GetPlayer(string name)
    {
        return Players.Values.FirstOrDefault(p => p.Connection.playerController != null &&
                                                  p.Connection.playerController.GetComponent<IPlayer>()?.Name == name);
    }

    /// <summary>
    /// The master gives the player access to the zone (GameModule.HandleTeleportRequest); the player
    /// is then let go, and the client's UnetRoomConnector takes that access and moves to the zone.
    /// </summary>
    public void TeleportPlayerToAnotherZone(UnetMsfPlayer player, string zone, Vector3 pos, string worldId)
    {
        var request = new TeleportRequestPacket
        {
            Username = player.Username,
            // The server's PortalZone names no world (a zone server keeps no WORLD_ID): this room's world.
            WorldId = string.IsNullOrEmpty(worldId) ? Region : worldId,
            ZoneName = zone,
            Position = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", pos.x, pos.y, pos.z)
        };

        Msf.Connection.SendMessage(TeleportRequestOpCode, request, (status, response) =>
        {
            if (status != ResponseStatus.Success)
            {
                Logs.Error("Failed to teleport " + player.Username + " to " + zone + ": " + response.AsString("Unknown error"));
                return;
            }

            player.Connection.Disconnect();
        });
    }
}
