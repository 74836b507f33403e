// Stand-in for Barebones MSF's spawners: a SpawnerBehaviour in the master's process registers with
// the SpawnersModule once the master runs; a spawn request starts a zone server as a child process
// on this machine (SpawnerBehaviour.ProcessCommand followed by the MSF arguments) and its task is
// done when the zone's room registers with the master, or when the process ends first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace Barebones.MasterServer
{
    public enum SpawnStatus
    {
        Killed = -2,
        Aborted = -1,
        None,
        StartingProcess,
        ProcessRegistered
    }

    public class SpawnerOptions
    {
        public string Region = "";
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
    }

    public class RegisteredSpawner
    {
        internal RegisteredSpawner(int spawnerId, SpawnerBehaviour behaviour, SpawnerOptions options)
        {
            SpawnerId = spawnerId;
            Behaviour = behaviour;
            Options = options;
        }

        public int SpawnerId { get; }

        public SpawnerOptions Options { get; }

        internal SpawnerBehaviour Behaviour { get; }
    }

    public class SpawnTask
    {
        private Action<SpawnTask> _whenDone;

        internal SpawnTask(int id, RegisteredSpawner spawner, Dictionary<string, string> properties)
        {
            Id = id;
            Spawner = spawner;
            Properties = properties;
        }

        public int Id { get; }

        public RegisteredSpawner Spawner { get; }

        public Dictionary<string, string> Properties { get; }

        public SpawnStatus Status { get; private set; }

        public bool IsDone => Status == SpawnStatus.ProcessRegistered || Status < SpawnStatus.None;

        /// <summary>The callback runs once the zone's room has registered or the process has ended.</summary>
        public SpawnTask WhenDone(Action<SpawnTask> callback)
        {
            if (IsDone)
                callback(this);
            else
                _whenDone += callback;
            return this;
        }

        internal void SetStatus(SpawnStatus status)
        {
            Status = status;
            if (!IsDone || _whenDone == null)
                return;
            Action<SpawnTask> whenDone = _whenDone;
            _whenDone = null;
            whenDone(this);
        }

        public override string ToString() => "SpawnTask " + Id + " (" + Status + ")";
    }

    public class SpawnersModule : ServerModuleBehaviour
    {
        private readonly List<RegisteredSpawner> _spawners = new List<RegisteredSpawner>();
        private readonly Dictionary<int, SpawnTask> _tasks = new Dictionary<int, SpawnTask>();
        private int _lastSpawnerId;
        private int _lastTaskId;

        public event Action<RegisteredSpawner> SpawnerRegistered;

        public List<RegisteredSpawner> GetSpawners() => _spawners;

        /// <summary>Starts a zone server on a spawner of the region (any spawner when no region is given); null when there is none.</summary>
        public SpawnTask Spawn(Dictionary<string, string> properties, string region)
        {
            RegisteredSpawner spawner = _spawners.FirstOrDefault(s => string.IsNullOrEmpty(region) || s.Options.Region == region);
            if (spawner == null)
            {
                Logs.Error("No spawner for region " + region);
                return null;
            }
            var task = new SpawnTask(++_lastTaskId, spawner, properties);
            _tasks[task.Id] = task;
            spawner.Behaviour.StartProcess(task);
            return task;
        }

        internal RegisteredSpawner RegisterSpawner(SpawnerBehaviour behaviour)
        {
            var spawner = new RegisteredSpawner(++_lastSpawnerId, behaviour, new SpawnerOptions { Region = behaviour.DefaultRegion });
            _spawners.Add(spawner);
            Logs.Info("Spawner registered for region " + spawner.Options.Region);
            SpawnerRegistered?.Invoke(spawner);
            return spawner;
        }

        internal void UnregisterSpawner(RegisteredSpawner spawner) => _spawners.Remove(spawner);

        internal void OnProcessRegistered(int spawnId)
        {
            if (_tasks.Remove(spawnId, out SpawnTask task))
                task.SetStatus(SpawnStatus.ProcessRegistered);
        }
    }

    public class SpawnerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The program that runs a zone server and its first arguments, e.g. { "dotnet", "host.dll", "server" };
        /// the MSF arguments (-msfLoadScene, -msfRoomName, -msfRegion, -msfRoomIp, -msfRoomPort, -msfMasterIp,
        /// -msfMasterPort, -msfSpawnId) follow.
        /// </summary>
        public static string[] ProcessCommand;

        public string DefaultRegion = "";

        /// <summary>This machine's address, given to the zones for their rooms and to reach the master.</summary>
        public string MachineIp = "127.0.0.1";

        /// <summary>The first port given to a zone; each running zone takes the next free one.</summary>
        public int startPort = 1500;

        private readonly Dictionary<int, Process> _processes = new Dictionary<int, Process>();
        private MasterServerBehaviour _master;
        private SpawnersModule _module;
        private RegisteredSpawner _registered;

        /// <summary>Registers with the master's SpawnersModule once the master runs.</summary>
        private IEnumerator Start()
        {
            while ((_master = FindObjectOfType<MasterServerBehaviour>()) == null || !_master.IsRunning)
                yield return null;
            _module = _master.GetModule<SpawnersModule>();
            _registered = _module.RegisterSpawner(this);
        }

        internal void StartProcess(SpawnTask task)
        {
            if (ProcessCommand == null || ProcessCommand.Length == 0)
            {
                Logs.Error("SpawnerBehaviour.ProcessCommand is not set");
                task.SetStatus(SpawnStatus.Aborted);
                return;
            }
            int port = startPort;
            while (_processes.ContainsKey(port))
                port++;

            var info = new ProcessStartInfo(ProcessCommand[0]) { UseShellExecute = false };
            foreach (string arg in ProcessCommand.Skip(1))
                info.ArgumentList.Add(arg);
            MsfArgNames names = Msf.Args.Names;
            AddArg(info, names.LoadScene, task.Properties.GetValueOrDefault(MsfDictKeys.SceneName));
            AddArg(info, names.RoomName, task.Properties.GetValueOrDefault(MsfDictKeys.RoomName));
            AddArg(info, names.Region, task.Properties.GetValueOrDefault(MsfDictKeys.Region, DefaultRegion));
            AddArg(info, names.RoomIp, MachineIp);
            AddArg(info, names.RoomPort, port.ToString());
            AddArg(info, names.MasterIp, MachineIp);
            AddArg(info, names.MasterPort, _master.Port.ToString());
            AddArg(info, names.SpawnId, task.Id.ToString());

            var process = new Process { StartInfo = info, EnableRaisingEvents = true };
            process.Exited += (sender, e) => EngineLoop.Post(() =>
            {
                _processes.Remove(port);
                task.SetStatus(task.IsDone ? SpawnStatus.Killed : SpawnStatus.Aborted);
            });
            process.Start();
            _processes[port] = process;
            task.SetStatus(SpawnStatus.StartingProcess);
            Logs.Info("Spawned " + info.FileName + " " + string.Join(" ", info.ArgumentList) + " (process " + process.Id + ")");
        }

        private static void AddArg(ProcessStartInfo info, string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            info.ArgumentList.Add(name);
            info.ArgumentList.Add(value);
        }

        /// <summary>Ends every zone server this spawner started.</summary>
        public void Kill()
        {
            foreach (Process process in _processes.Values.ToList())
            {
                if (!process.HasExited)
                    process.Kill(true);
            }
        }

        private void OnApplicationQuit() => Kill();

        private void OnDestroy() => _module?.UnregisterSpawner(_registered);
    }
}
