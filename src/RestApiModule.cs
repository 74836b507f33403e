/*
 * Exposes master-server admin operations as CUDLR console commands (the Command attributes) and
 * HTTP routes (the Route attributes). Initialize copies the server's modules into static fields,
 * so the static handlers can reach them, and then activates the CUDLR server object; every handler
 * depends on Initialize having run first. The commands read or change spawner properties, add or
 * remove worlds through GameModule, and send admin grants to the peer of every room. The routes
 * run GC or memory snapshots, either locally or in each room, and read or set the target frame
 * rate. Two Mirror messages carry the coin and emoji grants to the rooms.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Barebones.MasterServer;
using CUDLR;
using Mirror;
using UnityEngine;
using UnityEngine.Profiling.Memory.Experimental;
using Console = CUDLR.Console;
  public class RestApiModule : ServerModuleBehaviour
  {
    /// <summary>
    /// Activated only as the last step of Initialize, so the console and HTTP handlers become
    /// reachable after the static module fields are set.
    /// </summary>
    public GameObject cudlrServer;
    /// <summary>
    /// These fields are static because the Command and Route handlers are static; they stay null
    /// until Initialize assigns them.
    /// </summary>
    protected static AuthModule AuthModule;
    protected static SpawnersModule SpawnersModule;
    protected static RoomsModule RoomsModule;
    protected static GameModule GameModule;

    void Awake()
    {
        AddDependency<AuthModule>();
        AddDependency<SpawnersModule>();
        AddDependency<GameModule>();
        // ProfilesModule is optional, so the module can start without it; Initialize does not
        // fetch it.
        AddOptionalDependency<ProfilesModule>();
    }

    public override void Initialize(IServer server)
    {

        AuthModule = server.GetModule<AuthModule>();
        RoomsModule = server.GetModule<RoomsModule>();
        SpawnersModule = server.GetModule<SpawnersModule>();
        GameModule = server.GetModule<GameModule>();
        // Activation comes after the four assignments so that no handler can run against a null
        // module field.
        cudlrServer.SetActive(true);
    }
    [Command("mserver online", "get count user in the master server", true)]
      public static void UserOnline()
      {
          Console.Log(AuthModule.LoggedInUsers.Count.ToString());
      } 
    [Command("mserver room list", "lists rooms", true)]
      public static void MserverListRoom(string[] args)
      {
           var rooms = RoomsModule.GetAllRooms();
       
          var result = string.Empty;
          foreach (var room in rooms)
          {

              // Matches the room's Region property against each spawner's Region and takes the
              // first match. Its MaxPlayers property is stored as a string, so int.Parse turns it
              // into a number here; non-numeric text (which the maxuser command can store) throws
              // FormatException.
              int worldMaxUser = int.Parse(SpawnersModule.GetSpawners()
                  .Where(s => s.Options.Region == room.Options.Properties[MsfDictKeys.Region]).FirstOrDefault()
                  .Options.Properties[MsfDictKeys.MaxPlayers]);
              Console.Log("Room: World:" + room.Options.Properties[MsfDictKeys.Region] + " MaxUser:" + worldMaxUser+"  Name:"+room.Options.Properties["ZoneName"]+" Online:"+room.OnlineCount);
          }

      }
 [Command("mserver world list", "world rooms", true)]
      public static void MserverListWorld(string[] args)
      {
          var rooms = SpawnersModule.GetSpawners();
       
          var result = string.Empty;
          foreach (var room in rooms)
          {
              // Debug.Log writes to the Unity log, while Console.Log writes to the CUDLR console
              // output.
              Debug.Log(room.Options.ToString());
              Console.Log("World:" + room.Options.Region + " MaxUser:" + room.Options.Properties[MsfDictKeys.MaxPlayers]);
          }

      }    [Command("mserver world maxuser", "set max user in world", true)]
    public static void MserverSetMaxUserWrold(string[] args)
    {
        // Expects a world id and a max-user value; the value is stored without parsing, so any
        // text is accepted here.
        if (args.Length < 2)
        {
            Console.Log("expected : object print <Object Name>");
            return;
        }

        string wordId = args[0];
        string maxUser = args[1];
        // The assignment writes directly into the first spawner whose Region equals the given id.
        // The room list command later parses this string with int.Parse.
        var result = SpawnersModule.GetSpawners()
            .Where(s => s.Options.Region ==wordId)
            .FirstOrDefault()
            .Options.Properties[MsfDictKeys.MaxPlayers] = maxUser;

       

        Console.Log("World:" + wordId + " MaxUser:" + maxUser);

    }
    [Command("mserver world add", "add world", true)]
    public static void MserverAdWrold(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Log("expected : object print <Object Name>");
            return;
        }

        string wordId = args[0];
        GameModule.AddWorld(wordId);
        // Reports GameModule.DefaultMaxUserInWorld and does not read back what AddWorld stored.
        Console.Log("SUCESSS  Add World:" + wordId + " MaxUser:" +GameModule.DefaultMaxUserInWorld + " ");

    }
    [Command("mserver world remove", "remove world", true)]
    public static void MserverRemoveWrold(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Log("expected : object print <Object Name>");
            return;
        }

        string wordId = args[0];
        GameModule.DeleteWorld(wordId);
        Console.Log("SUCESSS  Remove World:" + wordId);

    }
    [Command("user coins add", "lists properties of the object", true)]
    public static void SetUserCoins(string[] args)
    {
        // Takes arguments name, currency id and amount. Each is wrapped in a one-element array
        // because the message carries parallel id and amount arrays.
        AdminAddCoinsMessage coinsMessage = new AdminAddCoinsMessage();
        if (args.Length < 3)
        {
            Console.Log("expected : object print <Object Name>");
            return;
        }

        string name = args[0];
        // int.Parse throws on non-numeric input before anything is sent.
        int type = int.Parse(args[1]);
        int coins = int.Parse(args[2]);
        coinsMessage.Name = name;
        coinsMessage.CurrecyId = new[] {type};
        coinsMessage.CurrecyAmount = new int[] {coins};
        Console.Log("USER: "+args[0]+" add coins type"+type+" count "+coins);

        var rooms = RoomsModule.GetAllRooms();
        // Sends the message reliably to the peer of each room, so every game server receives the
        // grant. With no rooms, only the console log line is produced.
        foreach (var room in rooms)
        {
            room.Peer.SendMessage(Barebones.Networking.MessageHelper.Create(MsfMessages.AddCoins, coinsMessage), Barebones.Networking.DeliveryMethod.Reliable);
        }
    }
    [Command("mserver server info", "set max user in world", true)]
    public static void MserverInfoServer(string[] args)
    {
        var rooms = RoomsModule.GetAllRooms();
        var result = "";
        var count = rooms.Count();
        int resultCount = 0;
        foreach (var room in rooms)
        {
           
            // Each RoomInfo request completes asynchronously, so the method returns before any
            // response arrives. Only responses with a Success status are logged and appended to
            // result.
            room.Peer.SendMessage(Barebones.Networking.MessageHelper.Create(MsfMessages.RoomInfo, ""), delegate(Barebones.Networking.ResponseStatus status, Barebones.Networking.IIncommingMessage response)
            {
                if (status== Barebones.Networking.ResponseStatus.Success)
                {
                    Console.Log(response.AsString());
                    result+= response.AsString();
                    resultCount++;
                }
            });
        }
        
    }
    [Route(@"^/mserver/game/profile$", @"(GET|HEAD)")]
   public static void ClearprofileGc(RequestContext context)
   {
       var rooms = RoomsModule.GetAllRooms();
  
       // The empty text reply is written before any room is contacted. The TakeSnapShot callbacks
       // do nothing, so the HTTP reply says nothing about how each room fared.
       context.Response.WriteString("", "text/plain");
       foreach (var room in rooms)
       {
           room.Peer.SendMessage(Barebones.Networking.MessageHelper.Create(MsfMessages.TakeSnapShot, ""), delegate(Barebones.Networking.ResponseStatus status, Barebones.Networking.IIncommingMessage response)
           {
              
           });
       }
   }
   
   [Route(@"^/mserver/profile$", @"(GET|HEAD)")]
   public static void ClearprofileMsfGc(RequestContext context)
   {
       context.Response.WriteString("", "text/plain");
       // The snapshot is taken in this master-server process, not in the rooms, and is written
       // under Application.dataPath; it captures both managed and native objects.
       var pathf = Application.dataPath + "/snapshotmsf.snap";
       Debug.Log("Path : "+pathf);
       MemoryProfiler.TakeSnapshot(pathf,null,CaptureFlags.ManagedObjects | CaptureFlags.NativeObjects);

   }
   
   [Route(@"^/mserver/games/clear$", @"(GET|HEAD)")]
   public static void ClearGc(RequestContext context)
   {
       var rooms = RoomsModule.GetAllRooms();
  
       // As with the snapshot route, the reply is written empty first and the GCClear responses
       // are ignored.
       context.Response.WriteString("", "text/plain");
       foreach (var room in rooms)
       {
           room.Peer.SendMessage(Barebones.Networking.MessageHelper.Create(MsfMessages.GCClear, ""), delegate(Barebones.Networking.ResponseStatus status, Barebones.Networking.IIncommingMessage response)
           {
              
           });
       }
   }[Route(@"^/mserver/clear$", @"(GET|HEAD)")]
   public static void ClearMsfGc(RequestContext context)
   {
       // Forces a full collection in the master-server process only.
       GC.Collect();
       context.Response.WriteString("", "text/plain");
   }
   [Route(@"^/mserver/info$", @"(GET|HEAD)")]
   public static void InfoDataServer(RequestContext context)
   {
       var rooms = RoomsModule.GetAllRooms();
       var result = "";
       var count = rooms.Count();
       int resultCount = 0;
       // The reply is written empty before any RoomInfo request goes out. Successful responses are
       // appended to the local result in the callbacks, after the HTTP reply has already been
       // produced.
       context.Response.WriteString("", "text/plain");
       foreach (var room in rooms)
       {
           
           room.Peer.SendMessage(Barebones.Networking.MessageHelper.Create(MsfMessages.RoomInfo, ""), delegate(Barebones.Networking.ResponseStatus status, Barebones.Networking.IIncommingMessage response)
           {
               if (status== Barebones.Networking.ResponseStatus.Success)
               {
                 
                   result+= response.AsString();
                   resultCount++;
               }
           });
       }
       
   }
    [Command("user emoji add", "lists properties of the object", true)] public static void SetUserEmoji(string[] args)
    {
        // Mirrors the coin command, but the message holds a single emoji id and count instead of
        // arrays.
        AdminAddEmojiMessage coinsMessage = new AdminAddEmojiMessage();
        if (args.Length < 3)
        {
            Console.Log("expected : object print <Object Name>");
            return;
        }

        string name = args[0];
        int type = int.Parse(args[1]);
        int coins = int.Parse(args[2]);
        coinsMessage.Name = name; 
        coinsMessage.emojiId = type;
        coinsMessage.emojiCount =coins;
        Console.Log("USER: "+args[0]+" add emoji type "+type+" count "+coins);

        var rooms = RoomsModule.GetAllRooms();
        foreach (var room in rooms)
        {
            room.Peer.SendMessage(Barebones.Networking.MessageHelper.Create(MsfMessages.AddEmoji, coinsMessage), Barebones.Networking.DeliveryMethod.Reliable);
        }
    }

    [Route(@"^/mserver/fps$", @"(GET|HEAD)")]
    public static void GetFps(RequestContext context)
    {
        // Returns Unity's Application.targetFrameRate as plain text.
        var result =Application.targetFrameRate.ToString();
        context.Response.WriteString(result, "text/plain");
    }
    [Route(@"^/mserver/fps$", @"(POST)")]
    public static void SetFps(RequestContext context)
    {
        using (var reader = new System.IO.StreamReader(
            context.Request.InputStream, context.Request.ContentEncoding))
        {
            // Here is your Request Body that you recieved in your POST
            var fps = ParseQueryString(reader.ReadToEnd());
            Application.targetFrameRate = int.Parse(fps["fps"]);
            context.Response.StatusCode = 200;
            context.Response.StatusDescription = "OK";
        }



    }
    [Route(@"^/mserver/online$", @"(GET|HEAD)")]
    public static void ListGameObjects(RequestContext context)
    {
      
        context.Response.WriteString(AuthModule.LoggedInUsers.Count.ToString(), "text/plain");
    }
    
      /// <summary>
      /// Drops everything up to and including the first '?', splits on '&amp;', then splits each
      /// part on '='. A part that splits into exactly two pieces is added as a key/value pair;
      /// anything else is added as its first piece with an empty value. So "a=1&amp;b" gives a="1"
      /// and b="", while "a=1=2" gives a="". An empty string yields one entry with key "". Values
      /// are not URL-decoded, and Add appends duplicate keys.
      /// </summary>
      public static System.Collections.Specialized.NameValueCollection ParseQueryString(string s)
    {
        System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();

        // remove anything other than query string from url
        if (s.Contains("?"))
        {
            s = s.Substring(s.IndexOf('?') + 1);
        }

        foreach (string vp in Regex.Split(s, "&"))
        {
            string[] singlePara = Regex.Split(vp, "=");
            if (singlePara.Length == 2)
            {
                nvc.Add(singlePara[0], singlePara[1]);
            }
            else
            {
                nvc.Add(singlePara[0], string.Empty);
            }
        }

        return nvc;
    }

    
}
    public class AdminAddCoinsMessage : MessageBase
    {
	    public string Name;
	    public int[] CurrecyId;
	    public int[] CurrecyAmount;
	   

	    /// <summary>
	    /// The write order (Name, then the id array, then the amount array) must match the read
	    /// order in Deserialize.
	    /// </summary>
	    public override void Serialize(NetworkWriter writer)
	    {
		    writer.Write(Name);
		    writer.Write(CurrecyId);
		    writer.Write(CurrecyAmount);
	       


	    }

	    public override void Deserialize(NetworkReader reader)
	    {
		    Name = reader.ReadString();
		    CurrecyId = reader.ReadInt32ArrayNullable();
		    CurrecyAmount= reader.ReadInt32ArrayNullable();

	    }
    }

    public class AdminAddEmojiMessage : MessageBase
    {
	    public string Name;
	    public int emojiId;
	    public int emojiCount;
	   

	    public override void Serialize(NetworkWriter writer)
	    {
		    writer.Write(Name);
		    // Negative ints become large uints through the cast. The unchecked (int) casts in
		    // Deserialize restore them, so the round trip keeps the value.
		    writer.WritePackedUInt32((uint)emojiId);
		    writer.WritePackedUInt32((uint)emojiCount);
	       


	    }

	    public override void Deserialize(NetworkReader reader)
	    {
		    Name = reader.ReadString();
		    emojiId = (int) reader.ReadPackedUInt32();
		    emojiCount= (int) reader.ReadPackedUInt32();

	    }
    }
