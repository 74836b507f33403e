/*
 * Table of short message-type codes in two ranges: 500–501 and a continuous run from 1001 to 1031.
 */
using Mirror;
using UnityEngine;
using Barebones.Networking;

/// <summary>
/// Holds only constants and is never instantiated; refer to the values as MsgTypes.Name.
/// </summary>
public class MsgTypes
{
    /// <summary>
    /// Every value here is distinct, so a new code should take an unused number, such as 1032 after
    /// the last entry, so that no two messages share a code.
    /// </summary>
    public const short MoveSingle = 500;
    public const short MoveMultiple = 501;
    public const short SendSmile = 1001; 
    public const short SendText = 1002;
    public const short CheckIn = 1003;
    public const short Challange = 1004;
    public const short ChangeAvatar = 1005;
    public const short ChangePlayerName = 1006;
    public const short GetOtherPlayerNames = 1007;
    public const short SendSmileNotification = 1008;
    public const short SendChangeAvatarNotification = 1009;
    public const short BuyItem = 1010;
    public const short SellItem = 1011;
    public const short SyncInventory = 1012;
    public const short Effect = 1013;
    public const short BotData = 1014;
    public const short SendOtherPlayerSkins = 1015;
    public const short OnAddCurrency = 1016;
    public const short GetOtherPlayerSkins = 1017;
    public const short GetInventoryPlayer = 1018;
    public const short ActionObjectData = 1019;
    public const short OnRewardedVideoFinished = 1020;
    public const short TeleportPosition = 1021;
    public const short TeleportToAnotherZone = 1022;
    public const short GetPlayerSkin = 1023;
    public const short OnSocialConnect = 1024;
    public const short CharacterTeleport = 1025;
    public const short NetObjectEvent = 1026;
    public const short SharesData = 1027;
    public const short UpdateNetworkObjects = 1028;
    public const short GetDataInitPlayer = 1029;
    public const short DataMessage = 1030;
    public const short OnReteMe = 1031;
}
