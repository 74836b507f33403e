// Stand-in for Barebones MSF's packets (accounts, rooms, room access), its dictionary keys and the
// small MasterServer types the scenes hold (SceneField, HelpBox, DialogBoxData, AuthUiController).
using System.Collections.Generic;
using System.IO;
using Barebones.Networking;
using UnityEngine;

namespace Barebones.MasterServer
{
    public class MsfDictKeys
    {
        public const string Region = "region";
        public const string MaxPlayers = "maxPlayers";
        public const string SceneName = "sceneName";
        public const string IsPublic = "isPublic";
        public const string RoomName = "roomName";
    }

    public class AccountInfoPacket : SerializablePacket
    {
        public string Username = "";
        public bool IsGuest;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();

        public override void ToBinaryWriter(BinaryWriter writer)
        {
            writer.Write(Username);
            writer.Write(IsGuest);
            WriteDictionary(writer, Properties);
        }

        public override void FromBinaryReader(BinaryReader reader)
        {
            Username = reader.ReadString();
            IsGuest = reader.ReadBoolean();
            Properties = ReadDictionary(reader);
        }
    }

    /// <summary>What the master tells a room about a player: whose access it asks for, or whose token it confirmed.</summary>
    public class PeerAccountInfoPacket : SerializablePacket
    {
        public int PeerId;
        public string Username = "";
        public Dictionary<string, string> Properties = new Dictionary<string, string>();

        public override void ToBinaryWriter(BinaryWriter writer)
        {
            writer.Write(PeerId);
            writer.Write(Username);
            WriteDictionary(writer, Properties);
        }

        public override void FromBinaryReader(BinaryReader reader)
        {
            PeerId = reader.ReadInt32();
            Username = reader.ReadString();
            Properties = ReadDictionary(reader);
        }
    }

    /// <summary>A room's answer to an access request: where to connect and the token to show there.</summary>
    public class RoomAccessPacket : SerializablePacket
    {
        public int RoomId;
        public string Token = "";
        public string RoomIp = "";
        public int RoomPort;
        public string SceneName = "";
        public Dictionary<string, string> Properties = new Dictionary<string, string>();

        public override void ToBinaryWriter(BinaryWriter writer)
        {
            writer.Write(RoomId);
            writer.Write(Token);
            writer.Write(RoomIp);
            writer.Write(RoomPort);
            writer.Write(SceneName ?? "");
            WriteDictionary(writer, Properties);
        }

        public override void FromBinaryReader(BinaryReader reader)
        {
            RoomId = reader.ReadInt32();
            Token = reader.ReadString();
            RoomIp = reader.ReadString();
            RoomPort = reader.ReadInt32();
            SceneName = reader.ReadString();
            Properties = ReadDictionary(reader);
        }

        public override string ToString() => "Room " + RoomId + " at " + RoomIp + ":" + RoomPort + ", scene " + SceneName;
    }

    public class RoomOptions : SerializablePacket
    {
        public string Name = "";
        public string RoomIp = "";
        public int RoomPort;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();

        /// <summary>The spawn task that started the room's process, -1 if none did.</summary>
        internal int SpawnId = -1;

        public override void ToBinaryWriter(BinaryWriter writer)
        {
            writer.Write(Name ?? "");
            writer.Write(RoomIp);
            writer.Write(RoomPort);
            writer.Write(SpawnId);
            WriteDictionary(writer, Properties);
        }

        public override void FromBinaryReader(BinaryReader reader)
        {
            Name = reader.ReadString();
            RoomIp = reader.ReadString();
            RoomPort = reader.ReadInt32();
            SpawnId = reader.ReadInt32();
            Properties = ReadDictionary(reader);
        }
    }

    internal class DictionaryPacket : SerializablePacket
    {
        public Dictionary<string, string> Data;

        public DictionaryPacket(Dictionary<string, string> data = null) => Data = data ?? new Dictionary<string, string>();

        public override void ToBinaryWriter(BinaryWriter writer) => WriteDictionary(writer, Data);

        public override void FromBinaryReader(BinaryReader reader) => Data = ReadDictionary(reader);
    }

    /// <summary>A room tells the master about one of its players: a token to confirm, or a player who left.</summary>
    internal class RoomPlayerPacket : SerializablePacket
    {
        public int RoomId;
        public int PeerId;
        public string Token = "";

        public override void ToBinaryWriter(BinaryWriter writer)
        {
            writer.Write(RoomId);
            writer.Write(PeerId);
            writer.Write(Token ?? "");
        }

        public override void FromBinaryReader(BinaryReader reader)
        {
            RoomId = reader.ReadInt32();
            PeerId = reader.ReadInt32();
            Token = reader.ReadString();
        }
    }

    /// <summary>A zone server sends the changed values of a profile.</summary>
    internal class ProfileUpdatePacket : SerializablePacket
    {
        public string Username = "";
        public byte[] Data;

        public override void ToBinaryWriter(BinaryWriter writer)
        {
            writer.Write(Username);
            writer.Write(Data.Length);
            writer.Write(Data);
        }

        public override void FromBinaryReader(BinaryReader reader)
        {
            Username = reader.ReadString();
            Data = reader.ReadBytes(reader.ReadInt32());
        }
    }

    /// <summary>A scene named in the inspector.</summary>
    [System.Serializable]
    public class SceneField
    {
        [SerializeField] private string _sceneName = "";

        public SceneField()
        {
        }

        public SceneField(string sceneName) => _sceneName = sceneName;

        public string SceneName => _sceneName;
    }

    /// <summary>A note shown in the inspector.</summary>
    public class HelpBox
    {
        public string Text;
    }

    /// <summary>The demo's login form.</summary>
    public class AuthUiController : MonoBehaviour
    {
    }
}
