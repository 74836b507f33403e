using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Game;

/// <summary>
/// This script should be attached on object witch is a teleport and all its children objects
/// </summary>
public class PlayerTeleportToAnotherZone : MonoBehaviour
{
    /// <summary>
    /// Put here name of the zone to which player should be teleported
    /// </summary>
    public string ZoneId = "";
    [Tooltip("Position, to which player will be teleported in the next zone")]
    public Vector3 NewPosition;

    private IServices _services;

    public Transform exitPosition;

    #region Unity lifecycle

    private void Start()
    {
        var service = FindObjectOfType<Game.Services>();
        if (service != null)
        {
            _services = service.GetComponent<Game.IServices>();
        }
        else
        {
            Debug.Log("PlayerTeleportToAnotherZone no finde Services");
        }
    }

    #endregion

    public void  OnTeleportClick()
    {
        // The key is the scene name up to the first underscore, for example "Forest_Day" gives
        // "Forest".
        string keyZone = SceneManager.GetActiveScene().name.Split('_')[0];
        // Needs Start to have found Game.Services, or _services is null here.
        IPlayer player = _services.GetService<IPlayer>();

        if (player != null)
        {
            // Only x and y of the exit position are saved, because the Vector3 is converted to a
            // Vector2. This happens before the server is asked to move the player.
            PlayerPrefsX.SetVector2(keyZone, exitPosition.position);
            _services.GetService<IClientTransmitter>().TeleportPlayerToAnotherZone(player.NetId, ZoneId, NewPosition, PlayerPrefs.GetString("WORLD_ID"));
        }
    }
}
