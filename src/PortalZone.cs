/*
 * Trigger that, on the server, moves any entering player to another zone at NewPosition, using the
 * world id stored in PlayerPrefs.
 */
using UnityEngine;
using Mirror;
using Game;

public class PortalZone : NetworkBehaviour
{
    public string ZoneId = "";
    [Tooltip("Position, to which player will be teleported in the next zone")]
    public Vector3 NewPosition;

    public void OnTeleportClick()
    {
    }

    private void Update()
    {
        Input.GetKeyDown(KeyCode.Alpha9);
    }

    /// <summary>
    /// Acts only on the server and only for colliders that carry an IPlayer; the player record is
    /// found by name in the scene's GamesRoom.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D collider)
    {

        if (!isServer) return;
        IPlayer player = collider.GetComponent<IPlayer>();
        if (player == null) return;

        GamesRoom game = GameObject.FindObjectOfType<GamesRoom>();


        UnetMsfPlayer pl = game.GetPlayer(player.Name);


        Debug.Log(pl + "  Teleport" + player.Name);
        game.TeleportPlayerToAnotherZone(pl, ZoneId, NewPosition, PlayerPrefs.GetString("WORLD_ID"));
    }
}
