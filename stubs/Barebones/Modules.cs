// Stand-in for Barebones MSF's master modules: AuthModule (accounts in a JSON file under
// Application.persistentDataPath, log in by name and password or as a guest, logged-in users; social
// connect refused, as sign-in is not rebuilt), ProfilesModule (profiles built by ProfileFactory, kept in a JSON file, loaded on demand,
// updated by zone servers, reset by their owner) and RoomsModule (zone servers register rooms; a
// room gives access tokens for the master's peers and the master confirms them when the player
// arrives at the room).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Barebones.Networking;
using UnityEngine;

namespace Barebones.MasterServer
{
    public interface IUserExtension
    {
        string Username { get; }

        IPeer Peer { get; }

        AccountInfoPacket AccountInfo { get; }
    }

    public class AuthModule : ServerModuleBehaviour
    {
        /// <summary>The accounts file, under Application.persistentDataPath.</summary>
        public string AccountsFile = "accounts.json";

        public Dictionary<string, IUserExtension> LoggedInUsers = new Dictionary<string, IUserExtension>();

        private Dictionary<string, Account> _accounts;

        private string AccountsPath => Path.Combine(Application.persistentDataPath, AccountsFile);

        public override void Initialize(IServer server)
        {
            // Accounts come from a JSON file read once here and rewritten on each registration,
            // where Barebones MSF's AuthModule goes through a database accessor.
            _accounts = File.Exists(AccountsPath)
                ? JsonSerializer.Deserialize<Dictionary<string, Account>>(File.ReadAllText(AccountsPath), Json.Options)
                : new Dictionary<string, Account>();
            server.SetHandler(MsfOpCodes.LogIn, HandleLogIn);
            server.SetHandler(MsfOpCodes.Register, HandleRegister);
            server.SetHandler(MsfOpCodes.SocialConnect, HandleSocialConnect);
        }

        public IUserExtension GetLoggedInUser(string username) => LoggedInUsers.TryGetValue(username, out IUserExtension user) ? user : null;

        private void HandleLogIn(IIncommingMessage message)
        {
            if (message.Peer.GetExtension<IUserExtension>() != null)
            {
                message.Respond("Already logged in", ResponseStatus.Unauthorized);
                return;
            }
            // The request is read as plain key-value data, unlike Barebones MSF's login, which
            // expects data encrypted with the peer's AES key and refuses an insecure request.
            Dictionary<string, string> data = message.Deserialize(new DictionaryPacket()).Data;
            bool isGuest = data.ContainsKey("guest");
            string username = isGuest ? "Guest-" + Guid.NewGuid().ToString("N").Substring(0, 8) : data.GetValueOrDefault("username", "");
            Account account = null;
            if (!isGuest)
            {
                if (!_accounts.TryGetValue(username, out account))
                {
                    message.Respond("Couldn't find an account with this name", ResponseStatus.Failed);
                    return;
                }
                if (account.PasswordHash != Hash(data.GetValueOrDefault("password", ""), account.Salt))
                {
                    message.Respond("Invalid Credentials", ResponseStatus.Unauthorized);
                    return;
                }
            }
            if (LoggedInUsers.ContainsKey(username))
            {
                message.Respond("This account is already logged in", ResponseStatus.Failed);
                return;
            }

            var accountInfo = new AccountInfoPacket
            {
                Username = username,
                IsGuest = isGuest,
                Properties = new Dictionary<string, string>(account?.Properties ?? new Dictionary<string, string>())
            };
            var user = new UserExtension(username, message.Peer, accountInfo);
            message.Peer.AddExtension<IUserExtension>(user);
            LoggedInUsers.Add(username, user);
            message.Peer.Disconnected += peer => LoggedInUsers.Remove(username);
            message.Respond(accountInfo, ResponseStatus.Success);
        }

        private void HandleRegister(IIncommingMessage message)
        {
            // Registration data is read unencrypted here too, unlike Barebones MSF, which decrypts
            // it with the peer's AES key.
            Dictionary<string, string> data = message.Deserialize(new DictionaryPacket()).Data;
            string username = data.GetValueOrDefault("username", "");
            string password = data.GetValueOrDefault("password", "");
            if (username.Length == 0 || password.Length == 0)
            {
                message.Respond("Invalid username or password", ResponseStatus.Invalid);
                return;
            }
            if (_accounts.ContainsKey(username))
            {
                message.Respond("Username is already taken", ResponseStatus.Failed);
                return;
            }
            string salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
            _accounts[username] = new Account { Salt = salt, PasswordHash = Hash(password, salt), Email = data.GetValueOrDefault("email", "") };
            Save();
            message.Respond(ResponseStatus.Success);
        }

        /// <summary>Sign-in is not rebuilt: linking an account to a social provider is refused.</summary>
        private void HandleSocialConnect(IIncommingMessage message) => message.Respond("Social sign-in is not available", ResponseStatus.Failed);

        private void Save() => File.WriteAllText(AccountsPath, JsonSerializer.Serialize(_accounts, Json.Options));

        private static string Hash(string password, string salt) =>
            Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256, 32));

        private class Account
        {
            public string Salt;
            public string PasswordHash;
            public string Email;
            public Dictionary<string, string> Properties = new Dictionary<string, string>();
        }

        private class UserExtension : IUserExtension
        {
            public UserExtension(string username, IPeer peer, AccountInfoPacket accountInfo)
            {
                Username = username;
                Peer = peer;
                AccountInfo = accountInfo;
            }

            public string Username { get; }

            public IPeer Peer { get; }

            public AccountInfoPacket AccountInfo { get; }
        }
    }

    internal static class Json
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
    }

    public class ProfilesModule : ServerModuleBehaviour
    {
        /// <summary>The profiles file, under Application.persistentDataPath.</summary>
        public string ProfilesFile = "profiles.json";

        private readonly Dictionary<string, ObservableServerProfile> _profiles = new Dictionary<string, ObservableServerProfile>();
        private Dictionary<string, string> _stored;

        /// <summary>Builds a new player's profile with its properties and their defaults.</summary>
        public Func<string, IPeer, ObservableServerProfile> ProfileFactory { get; set; }

        private string ProfilesPath => Path.Combine(Application.persistentDataPath, ProfilesFile);

        public override void Initialize(IServer server)
        {
            // Profiles are read from a JSON file of base64 blobs, not from the database accessor
            // that Barebones MSF's profiles module uses.
            _stored = File.Exists(ProfilesPath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(ProfilesPath))
                : new Dictionary<string, string>();
            server.SetHandler(MsfOpCodes.ServerProfileRequest, HandleProfileRequest);
            server.SetHandler(MsfOpCodes.ServerProfileUpdate, HandleProfileUpdate);
            server.SetHandler(MsfOpCodes.ResetProfile, HandleResetProfile);
        }

        /// <summary>The player's profile: built by the factory and filled with the stored values the first time it is asked for.</summary>
        private ObservableServerProfile GetProfile(string username)
        {
            if (_profiles.TryGetValue(username, out ObservableServerProfile profile))
                return profile;
            profile = CreateProfile(username, null);
            if (_stored.TryGetValue(username, out string data))
                profile.FromBytes(Convert.FromBase64String(data));
            return _profiles[username] = profile;
        }

        private ObservableServerProfile CreateProfile(string username, IPeer peer) => ProfileFactory != null ? ProfileFactory(username, peer) : new ObservableServerProfile(username, peer);

        private void Save(ObservableServerProfile profile)
        {
            _stored[profile.Username] = Convert.ToBase64String(profile.ToBytes());
            File.WriteAllText(ProfilesPath, JsonSerializer.Serialize(_stored, Json.Options));
        }

        /// <summary>
        /// No permission level is checked before handing out a profile, unlike Barebones MSF, which
        /// answers peers without the profile-editing permission with Unauthorized.
        /// </summary>
        private void HandleProfileRequest(IIncommingMessage message) => message.Respond(GetProfile(message.AsString()).ToBytes(), ResponseStatus.Success);

        private void HandleProfileUpdate(IIncommingMessage message)
        {
            var update = message.Deserialize(new ProfileUpdatePacket());
            ObservableServerProfile profile = GetProfile(update.Username);
            profile.FromBytes(update.Data);
            Save(profile);
        }

        private void HandleResetProfile(IIncommingMessage message)
        {
            var user = message.Peer.GetExtension<IUserExtension>();
            if (user == null)
            {
                message.Respond("Not logged in", ResponseStatus.Unauthorized);
                return;
            }
            ObservableServerProfile profile = CreateProfile(user.Username, message.Peer);
            _profiles[user.Username] = profile;
            Save(profile);
            message.Respond(ResponseStatus.Success);
        }
    }

    public delegate void RoomAccessCallback(RoomAccessPacket access, string error);

    public class RegisteredRoom
    {
        private readonly Dictionary<string, IPeer> _unconfirmed = new Dictionary<string, IPeer>();
        private readonly HashSet<int> _players = new HashSet<int>();

        internal RegisteredRoom(int roomId, IPeer peer, RoomOptions options)
        {
            RoomId = roomId;
            Peer = peer;
            Options = options;
        }

        public int RoomId { get; }

        /// <summary>The room's connection to the master.</summary>
        public IPeer Peer { get; }

        public RoomOptions Options { get; }

        /// <summary>The players in the room.</summary>
        public int OnlineCount => _players.Count;

        public void GetAccess(IPeer peer, RoomAccessCallback callback) => GetAccess(peer, new Dictionary<string, string>(), callback);

        /// <summary>Asks the room for an access token for the peer; the properties go with the request to the room.</summary>
        public void GetAccess(IPeer peer, Dictionary<string, string> properties, RoomAccessCallback callback)
        {
            // No player limit is checked before asking, unlike Barebones MSF's room, which refuses
            // when the room is full.
            var request = new PeerAccountInfoPacket { PeerId = peer.Id, Username = peer.GetExtension<IUserExtension>()?.Username ?? "", Properties = properties };
            Peer.SendMessage(MessageHelper.Create(MsfOpCodes.ProvideRoomAccessCheck, request), (status, response) =>
            {
                if (status != ResponseStatus.Success)
                {
                    callback(null, response.AsString("Unknown error"));
                    return;
                }
                var access = response.Deserialize(new RoomAccessPacket());
                _unconfirmed[access.Token] = peer;
                callback(access, null);
            });
        }

        /// <summary>The peer the token was given to, now counted in the room; null for an unknown token.</summary>
        internal IPeer ConfirmAccess(string token)
        {
            if (!_unconfirmed.Remove(token, out IPeer peer) || !peer.IsConnected)
                return null;
            _players.Add(peer.Id);
            return peer;
        }

        internal void OnPlayerLeft(int peerId) => _players.Remove(peerId);
    }

    public class RoomsModule : ServerModuleBehaviour
    {
        private readonly Dictionary<int, RegisteredRoom> _rooms = new Dictionary<int, RegisteredRoom>();
        private SpawnersModule _spawners;
        private int _lastRoomId;

        private void Awake() => AddOptionalDependency<SpawnersModule>();

        public override void Initialize(IServer server)
        {
            _spawners = server.GetModule<SpawnersModule>();
            server.SetHandler(MsfOpCodes.RegisterRoom, HandleRegisterRoom);
            server.SetHandler(MsfOpCodes.ValidateRoomAccess, HandleValidateRoomAccess);
            server.SetHandler(MsfOpCodes.PlayerLeftRoom, HandlePlayerLeftRoom);
        }

        public IEnumerable<RegisteredRoom> GetAllRooms() => _rooms.Values;

        /// <summary>A room lives while its server stays connected; the answer is the room's id.</summary>
        private void HandleRegisterRoom(IIncommingMessage message)
        {
            var options = message.Deserialize(new RoomOptions());
            // Any peer may register a room here, whereas Barebones MSF first checks the peer's
            // room-registration permission.
            var room = new RegisteredRoom(++_lastRoomId, message.Peer, options);
            _rooms[room.RoomId] = room;
            message.Peer.Disconnected += peer => _rooms.Remove(room.RoomId);
            _spawners?.OnProcessRegistered(options.SpawnId);
            Logs.Info("Room registered: " + options.Name + " (" + room.RoomId + ") at " + options.RoomIp + ":" + options.RoomPort);
            message.Respond(room.RoomId, ResponseStatus.Success);
        }

        private void HandleValidateRoomAccess(IIncommingMessage message)
        {
            var request = message.Deserialize(new RoomPlayerPacket());
            // Any peer may confirm a token here, whereas Barebones MSF accepts this request only
            // from the room's own peer.
            IPeer peer = _rooms.TryGetValue(request.RoomId, out RegisteredRoom room) ? room.ConfirmAccess(request.Token) : null;
            var user = peer?.GetExtension<IUserExtension>();
            if (user == null)
            {
                message.Respond("Invalid access token", ResponseStatus.Unauthorized);
                return;
            }
            message.Respond(new PeerAccountInfoPacket
            {
                PeerId = peer.Id,
                Username = user.Username,
                Properties = new Dictionary<string, string>(user.AccountInfo.Properties)
            }, ResponseStatus.Success);
        }

        private void HandlePlayerLeftRoom(IIncommingMessage message)
        {
            var request = message.Deserialize(new RoomPlayerPacket());
            if (_rooms.TryGetValue(request.RoomId, out RegisteredRoom room))
                room.OnPlayerLeft(request.PeerId);
        }
    }
}
