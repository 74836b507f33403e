/*
 * Runs one of three programs, master, zone server or client, chosen by the first argument, from a
 * repository found by walking up to data/host.json. Each mode points the data and persistent
 * folders, registers its scenes and prefabs and loads the first scene. SIGINT and SIGTERM then
 * become a quit posted to the engine loop, and EngineLoop.Run blocks until the loop ends. WhenUp
 * and ConnectToMaster work from EngineLoop.Ticked handlers, so they act only once the loop runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Barebones.MasterServer;
using Game;
using Mirror;
using UnityEngine;
using Unity.Entities;
using UnityEngine.SceneManagement;
using Path = System.IO.Path;

namespace Host
{
    /// <summary>
    /// The start of the programs: it does the engine's part and no more. It sets the data and persistent folders,
    /// registers the scene builders and prefabs, loads the first scene and runs the frame loop.
    ///   host master [-spawnZones] [-Setting value ...]
    ///   host server -msfLoadScene &lt;zone&gt;_Server [-msfRegion &lt;world&gt;] [-msfRoomPort n] [-Setting value ...]
    ///   host client [--device GUID] [--name NAME] [-Setting value ...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments the mode is empty and falls to Usage, which exits with code 1.
            string mode = args.Length > 0 ? args[0] : "";
            string repo = RepositoryRoot();
            // Settings are loaded before the mode is known, so command-line overrides such as
            // -RunFolder apply to every mode's folders.
            HostSettings settings = HostSettings.Load(Path.Combine(repo, "data", "host.json"), args);
            string run = Path.Combine(repo, settings.RunFolder);
            switch (mode)
            {
                case "master":
                    Application.Configure(Path.Combine(repo, "data"), Path.Combine(run, "master"));
                    // Under dotnet the same dotnet executable is reused; otherwise the bare name
                    // dotnet is run.
                    string dotnet = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
                    // Zone servers run this assembly in server mode and get the master's setting
                    // options, so overrides given to the master reach them too.
                    string[] zoneCommand = new[] { dotnet, typeof(Program).Assembly.Location, "server" }.Concat(HostSettings.Options(args)).ToArray();
                    SceneManager.RegisterScene(MasterScene.Name, () => MasterScene.Build(settings, zoneCommand));
                    SceneManager.LoadFirstScene(MasterScene.Name);
                    // MSF's master-port argument, when given, wins over the settings for the
                    // printed line.
                    int port = Msf.Args.IsProvided(Msf.Args.Names.MasterPort) ? Msf.Args.MasterPort : settings.MasterPort;
                    WhenUp(() => UnityEngine.Object.FindObjectOfType<MasterServerBehaviour>().IsRunning, () =>
                        $"Master up: MSF on {settings.MachineIp}:{port}, console on http://{settings.MachineIp}:{settings.RestPort}/, worlds {string.Join(",", settings.Worlds)}"
                        + (args.Contains("-spawnZones") ? $", spawning {string.Join(",", settings.Zones)}" : ""));
                    break;
                case "server":
                    string scene = Msf.Args.LoadScene;
                    // For example Level1_Server gives zone Level1; a missing scene or another
                    // suffix prints the usage and exits with 1.
                    if (scene == null || !scene.EndsWith("_Server"))
                        return Usage();
                    string zone = scene.Substring(0, scene.Length - "_Server".Length);
                    string world = Msf.Args.Region ?? settings.Worlds[0];
                    // One persistent folder per zone and world, e.g. run/server-Level1-World1 with
                    // the default settings.
                    Application.Configure(Path.Combine(repo, "data"), Path.Combine(run, "server-" + zone + "-" + world));
                    // No client settings are passed, so no view or client-only prefabs are
                    // registered.
                    Prefabs.Register(Scene.Asset<ServerSettings>("Settings/ServerSettings"));
                    ZoneScene.Register(settings, zone, world);
                    SceneManager.LoadFirstScene(ZoneScene.First);
                    WhenUp(() => NetworkServer.active, () =>
                        $"Zone server up: {zone} of {world}, players on {settings.MachineIp}:{NetworkManager.singleton?.networkPort}, master {Msf.Args.MasterIp ?? settings.MachineIp}:{(Msf.Args.MasterPort > 0 ? Msf.Args.MasterPort : settings.MasterPort)}");
                    break;
                case "client":
                    string data = Path.Combine(repo, "data");
                    string device = Option(args, "--device");
                    if (device == null)
                    {
                        // The stand-in's own id, kept in the client's folder.
                        Application.Configure(data, Path.Combine(run, "client"));
                        device = SystemInfo.deviceUniqueIdentifier;
                    }
                    // The id is then set and the folder moved to one per device, so clients
                    // started with different --device values keep separate files.
                    SystemInfo.SetDeviceUniqueIdentifier(device);
                    Application.Configure(data, Path.Combine(run, "client-" + device));
                    ClientScenes.Register(settings, Prefabs.Register(Scene.Asset<ServerSettings>("Settings/ServerSettings"), Scene.Asset<ClientSettings>("Settings/ClientSettings")));
                    ClientConsole.Start(Option(args, "--name"));
                    DefaultWorldInitialization.Initialize("Default World", false);
                    ConnectToMaster(settings);
                    Console.WriteLine($"Client up: device {device}, master {settings.MachineIp}:{settings.MasterPort}; type help for the commands");
                    // The first scene loads after the console, the entities world and the master
                    // connection handler are in place.
                    SceneManager.LoadFirstScene(ClientScenes.First);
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
            // Cancelling keeps the runtime from ending the process at once, so Application.Quit
            // runs on the engine loop instead.
            context.Cancel = true;
            EngineLoop.Post(Application.Quit);
        }

        /// <summary>Prints the line once the condition holds (the program's own output, whatever the game does with its log).</summary>
        private static void WhenUp(Func<bool> up, Func<string> line)
        {
            // Declared null first so the lambda can refer to itself and remove itself from Ticked.
            Action check = null;
            check = () =>
            {
                if (!up())
                    return;
                // Removed before printing, so the line is written once, on the first tick the
                // condition holds.
                EngineLoop.Ticked -= check;
                Console.WriteLine(line());
            };
            EngineLoop.Ticked += check;
        }

        /// <summary>What MSF's connection-to-master component does: connects, and again while the master is not reached.</summary>
        private static void ConnectToMaster(HostSettings settings)
        {
            // Time of the next allowed attempt; starting at 0 makes the first tick try at once,
            // then at most one attempt a second while not connected.
            float next = 0f;
            EngineLoop.Ticked += () =>
            {
                if (Msf.Connection.IsConnected || Time.time < next)
                    return;
                next = Time.time + 1f;
                Msf.Connection.Connect(settings.MachineIp, settings.MasterPort);
            };
        }

        private static string Option(string[] args, string name)
        {
            int index = Array.IndexOf(args, name);
            // A name given as the last argument, with no value after it, counts as absent.
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: host master [-spawnZones] | server -msfLoadScene <zone>_Server [-msfRegion <world>] [-msfRoomPort <port>] | client [--device GUID] [--name NAME]; settings (data/host.json) as -Name value");
            return 1;
        }

        /// <summary>The repository: the first folder up from the program that holds data/host.json.</summary>
        private static string RepositoryRoot()
        {
            // Walks from the program's folder up to the file system root; if no folder holds
            // data/host.json, the program stops with DirectoryNotFoundException.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "data", "host.json")))
                    return dir.FullName;
            throw new DirectoryNotFoundException("data/host.json not found above " + AppContext.BaseDirectory);
        }
    }
}
