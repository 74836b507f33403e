using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Barebones.MasterServer;
using Game;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Path = System.IO.Path;

namespace Host
{
    /// <summary>
    /// The start of the programs: it does the engine's part and no more. It sets the data and persistent folders,
    /// registers the scene builders and prefabs, loads the first scene and runs the frame loop.
    ///   host master [-spawnZones] [-Setting value ...]
    ///   host server -msfLoadScene &lt;zone&gt;_Server [-msfRegion &lt;world&gt;] [-msfRoomPort n] [-Setting value ...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "";
            string repo = RepositoryRoot();
            HostSettings settings = HostSettings.Load(Path.Combine(repo, "data", "host.json"), args);
            string run = Path.Combine(repo, settings.RunFolder);
            switch (mode)
            {
                case "master":
                    Application.Configure(Path.Combine(repo, "data"), Path.Combine(run, "master"));
                    string dotnet = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
                    string[] zoneCommand = new[] { dotnet, typeof(Program).Assembly.Location, "server" }.Concat(HostSettings.Options(args)).ToArray();
                    SceneManager.RegisterScene(MasterScene.Name, () => MasterScene.Build(settings, zoneCommand));
                    SceneManager.LoadFirstScene(MasterScene.Name);
                    int port = Msf.Args.IsProvided(Msf.Args.Names.MasterPort) ? Msf.Args.MasterPort : settings.MasterPort;
                    WhenUp(() => UnityEngine.Object.FindObjectOfType<MasterServerBehaviour>().IsRunning, () =>
                        $"Master up: MSF on {settings.MachineIp}:{port}, console on http://{settings.MachineIp}:{settings.RestPort}/, worlds {string.Join(",", settings.Worlds)}"
                        + (args.Contains("-spawnZones") ? $", spawning {string.Join(",", settings.Zones)}" : ""));
                    break;
                case "server":
                    string scene = Msf.Args.LoadScene;
                    if (scene == null || !scene.EndsWith("_Server"))
                        return Usage();
                    string zone = scene.Substring(0, scene.Length - "_Server".Length);
                    string world = Msf.Args.Region ?? settings.Worlds[0];
                    Application.Configure(Path.Combine(repo, "data"), Path.Combine(run, "server-" + zone + "-" + world));
                    Prefabs.Register(Scene.Asset<ServerSettings>("Settings/ServerSettings"));
                    ZoneScene.Register(settings, zone, world);
                    SceneManager.LoadFirstScene(ZoneScene.First);
                    WhenUp(() => NetworkServer.active, () =>
                        $"Zone server up: {zone} of {world}, players on {settings.MachineIp}:{NetworkManager.singleton?.networkPort}, master {Msf.Args.MasterIp ?? settings.MachineIp}:{(Msf.Args.MasterPort > 0 ? Msf.Args.MasterPort : settings.MasterPort)}");
                    break;
                default:
                    return Usage();
            }
            // A stop signal quits as the engine does: OnApplicationQuit runs (a spawner ends its zone servers).
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Quit);
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Quit);
            EngineLoop.Run();
            return 0;
        }

        private static void Quit(PosixSignalContext context)
        {
            context.Cancel = true;
            EngineLoop.Post(Application.Quit);
        }

        /// <summary>Prints the line once the condition holds (the program's own output, whatever the game does with its log).</summary>
        private static void WhenUp(Func<bool> up, Func<string> line)
        {
            Action check = null;
            check = () =>
            {
                if (!up())
                    return;
                EngineLoop.Ticked -= check;
                Console.WriteLine(line());
            };
            EngineLoop.Ticked += check;
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: host master [-spawnZones] | server -msfLoadScene <zone>_Server [-msfRegion <world>] [-msfRoomPort <port>]; settings (data/host.json) as -Name value");
            return 1;
        }

        /// <summary>The repository: the first folder up from the program that holds data/host.json.</summary>
        private static string RepositoryRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "data", "host.json")))
                    return dir.FullName;
            throw new DirectoryNotFoundException("data/host.json not found above " + AppContext.BaseDirectory);
        }
    }
}
