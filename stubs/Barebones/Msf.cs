// Stand-in for Barebones MSF's static entry point Msf: the connection to the master, the process's
// MSF arguments, the client API (log in, register, social connect, profile reset), the zone server's
// profiles API (fill a profile from the master; its changes go back to the master on the next frame)
// and the UI events channel.
using System;
using System.Collections.Generic;
using System.Linq;
using Barebones.Networking;

namespace Barebones.MasterServer
{
    public delegate void LoginCallback(AccountInfoPacket accountInfo, string error);

    public delegate void SuccessCallback(bool isSuccessful, string error);

    /// <summary>MSF's own op codes, above the game's.</summary>
    internal static class MsfOpCodes
    {
        public const short LogIn = 32000;
        public const short Register = 32001;
        public const short SocialConnect = 32002;
        public const short ResetProfile = 32003;
        public const short ServerProfileRequest = 32004;
        public const short ServerProfileUpdate = 32005;
        public const short RegisterRoom = 32006;
        public const short ProvideRoomAccessCheck = 32007;
        public const short ValidateRoomAccess = 32008;
        public const short PlayerLeftRoom = 32009;
    }

    public static class Msf
    {
        private static IClientSocket _connection;

        public static MsfAdvancedSettings Advanced { get; } = new MsfAdvancedSettings();

        public static MsfArgs Args { get; } = new MsfArgs(Environment.GetCommandLineArgs());

        public static MsfClient Client { get; } = new MsfClient();

        public static MsfServer Server { get; } = new MsfServer();

        public static EventsChannel Events { get; } = new EventsChannel();

        public static MsfEventNames EventNames { get; } = new MsfEventNames();

        /// <summary>This process's connection to the master, made by Advanced.ClientSocketFactory; the program calls Connect(ip, port) on it.</summary>
        public static IClientSocket Connection => _connection ??= Advanced.ClientSocketFactory();
    }

    public class MsfAdvancedSettings
    {
        public Func<IClientSocket> ClientSocketFactory = () => new ClientSocketTelepathy();

        /// <summary>The socket a master listens with; the program sets it (e.g. to the project's ServerSocketTelepathy).</summary>
        public Func<IServerSocket> ServerSocketFactory;
    }

    public class MsfArgNames
    {
        public string LoadScene = "-msfLoadScene";
        public string MasterIp = "-msfMasterIp";
        public string MasterPort = "-msfMasterPort";
        public string RoomIp = "-msfRoomIp";
        public string RoomPort = "-msfRoomPort";
        public string RoomName = "-msfRoomName";
        public string Region = "-msfRegion";
        public string SpawnId = "-msfSpawnId";
    }

    /// <summary>The MSF arguments of the process command line: "-name value" pairs.</summary>
    public class MsfArgs
    {
        private readonly string[] _args;

        public MsfArgs(string[] args) => _args = args;

        public MsfArgNames Names { get; } = new MsfArgNames();

        public string LoadScene => ExtractValue(Names.LoadScene);

        public string MasterIp => ExtractValue(Names.MasterIp);

        public int MasterPort => ExtractValueInt(Names.MasterPort, -1);

        public string RoomIp => ExtractValue(Names.RoomIp);

        public int RoomPort => ExtractValueInt(Names.RoomPort, -1);

        public string RoomName => ExtractValue(Names.RoomName);

        public string Region => ExtractValue(Names.Region);

        public int SpawnId => ExtractValueInt(Names.SpawnId, -1);

        public bool IsProvided(string argName) => Array.IndexOf(_args, argName) >= 0;

        public string ExtractValue(string argName)
        {
            int index = Array.IndexOf(_args, argName);
            return index >= 0 && index + 1 < _args.Length ? _args[index + 1] : null;
        }

        public int ExtractValueInt(string argName, int defaultValue) => int.TryParse(ExtractValue(argName), out int value) ? value : defaultValue;
    }

    public class MsfEventNames
    {
        public string ShowDialogBox = "showDialogBox";
        public string ShowLoading = "showLoading";
    }

    /// <summary>Named UI events: nothing subscribes to them here, so firing one hands back a promise that no one finishes.</summary>
    public class EventsChannel
    {
        public void Fire(string eventName, object arg1 = null) => FireWithPromise(eventName, arg1);

        public Promise FireWithPromise(string eventName, object arg1 = null) => new Promise();

        public class Promise
        {
            public void Finish(object result)
            {
            }
        }
    }

    public class DialogBoxData
    {
        /// <summary>
        /// The error text is dropped in this stub and an empty DialogBoxData comes back, unlike
        /// MSF's DialogBoxData.CreateError, which keeps the text as the dialog's message.
        /// </summary>
        public static DialogBoxData CreateError(string error) => new DialogBoxData();
    }

    public class MsfClient
    {
        public MsfAuthClient Auth { get; } = new MsfAuthClient();

        public MsfProfilesClient Profiles { get; } = new MsfProfilesClient();
    }

    public class MsfAuthClient
    {
        public event Action LoggedIn;

        public bool IsLoggedIn { get; private set; }

        public AccountInfoPacket AccountInfo { get; private set; }

        public void LogIn(string username, string password, LoginCallback callback) => LogIn(username, password, callback, Msf.Connection);

        public void LogIn(string username, string password, LoginCallback callback, IClientSocket connection)
        {
            LogIn(new Dictionary<string, string> { { "username", username }, { "password", password } }, callback, connection);
        }

        public void LogInAsGuest(LoginCallback callback) => LogIn(new Dictionary<string, string> { { "guest", "" } }, callback, Msf.Connection);

        public void LogIn(Dictionary<string, string> data, LoginCallback callback) => LogIn(data, callback, Msf.Connection);

        /// <summary>On success the account stays logged in until the connection closes.</summary>
        public void LogIn(Dictionary<string, string> data, LoginCallback callback, IClientSocket connection)
        {
            if (IsLoggedIn)
            {
                callback(null, "Already logged in");
                return;
            }
            // The login data goes out as a plain DictionaryPacket in this stub, whereas MSF's auth
            // client first gets an AES key from the master and sends the data encrypted with it.
            connection.SendMessage(MsfOpCodes.LogIn, new DictionaryPacket(data), (status, response) =>
            {
                if (status != ResponseStatus.Success)
                {
                    callback(null, response.AsString("Unknown error"));
                    return;
                }
                AccountInfo = response.Deserialize(new AccountInfoPacket());
                IsLoggedIn = true;
                Action loggedOut = null;
                loggedOut = () =>
                {
                    connection.Disconnected -= loggedOut;
                    IsLoggedIn = false;
                    AccountInfo = null;
                };
                connection.Disconnected += loggedOut;
                callback(AccountInfo, null);
                LoggedIn?.Invoke();
            });
        }

        public void Register(Dictionary<string, string> data, SuccessCallback callback)
        {
            Msf.Connection.SendMessage(MsfOpCodes.Register, new DictionaryPacket(data), (status, response) =>
                callback(status == ResponseStatus.Success, status == ResponseStatus.Success ? null : response.AsString("Unknown error")));
        }

        public void SocialConnectRequest(string provider, string userId, string token, SuccessCallback callback)
        {
            var data = new Dictionary<string, string> { { "provider", provider }, { "userId", userId }, { "token", token } };
            Msf.Connection.SendMessage(MsfOpCodes.SocialConnect, new DictionaryPacket(data), (status, response) =>
                callback(status == ResponseStatus.Success, status == ResponseStatus.Success ? null : response.AsString("Unknown error")));
        }
    }

    public class MsfProfilesClient
    {
        /// <summary>The logged-in account's profile goes back to the defaults on the master.</summary>
        public void ResetProfile(SuccessCallback callback)
        {
            Msf.Connection.SendMessage(MessageHelper.Create(MsfOpCodes.ResetProfile), (status, response) =>
                callback(status == ResponseStatus.Success, status == ResponseStatus.Success ? null : response.AsString("Unknown error")));
        }
    }

    public class MsfServer
    {
        public MsfProfilesServer Profiles { get; } = new MsfProfilesServer();
    }

    /// <summary>A zone server's side of the profiles: fills a profile from the master and sends its changed values back on the next frame.</summary>
    public class MsfProfilesServer : IUpdatable
    {
        private readonly Dictionary<ObservableServerProfile, IClientSocket> _modified = new Dictionary<ObservableServerProfile, IClientSocket>();

        public void FillProfileValues(ObservableServerProfile profile, SuccessCallback callback) => FillProfileValues(profile, callback, Msf.Connection);

        public void FillProfileValues(ObservableServerProfile profile, SuccessCallback callback, IClientSocket connection)
        {
            connection.SendMessage(MsfOpCodes.ServerProfileRequest, profile.Username, (status, response) =>
            {
                if (status != ResponseStatus.Success)
                {
                    callback(false, response.AsString("Unknown error"));
                    return;
                }
                profile.FromBytes(response.AsBytes());
                profile.ClearUpdates();
                profile.ModifiedInServer += modified =>
                {
                    _modified[modified] = connection;
                    BmUpdateRunner.Instance.Add(this);
                };
                callback(true, null);
            });
        }

        public void Update()
        {
            foreach (KeyValuePair<ObservableServerProfile, IClientSocket> pair in _modified.ToList())
            {
                var update = new ProfileUpdatePacket { Username = pair.Key.Username, Data = pair.Key.GetUpdates() };
                pair.Value.SendMessage(MessageHelper.Create(MsfOpCodes.ServerProfileUpdate, update));
            }
            _modified.Clear();
            BmUpdateRunner.Instance.Remove(this);
        }
    }
}
