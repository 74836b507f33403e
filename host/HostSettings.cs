using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The host's settings (data/host.json): addresses, ports, worlds and zones. Any of them can be given on the
    /// command line as "-Name value" (arrays comma-separated), which wins over the file.
    /// </summary>
    [Serializable]
    public class HostSettings
    {
        /// <summary>This machine's address: the master's, the zones' and the console's.</summary>
        public string MachineIp = "127.0.0.1";
        public int MasterPort = 5000;
        /// <summary>RestApiModule's CUDLR console and routes.</summary>
        public int RestPort = 55055;
        /// <summary>The first zone server port of the first world; each further world starts 10 ports on (GameModule.AddWorld's rule).</summary>
        public int ZonePort = 1500;
        /// <summary>One GamesSpawner per world (its region).</summary>
        public string[] Worlds = { "World1" };
        /// <summary>The zones the master spawns with -spawnZones (GameModule.ZonesToSpawn); a zone's server scene is "zone_Server".</summary>
        public string[] Zones = { "Level1" };
        /// <summary>A zone server's player limit (NetworkManager.maxConnections).</summary>
        public int MaxConnections = 200;
        /// <summary>Where each program keeps its persistent files, one folder per program; relative to the repository.</summary>
        public string RunFolder = "run";

        public static HostSettings Load(string file, string[] args)
        {
            HostSettings settings = File.Exists(file) ? JsonUtility.FromJson<HostSettings>(File.ReadAllText(file)) : new HostSettings();
            foreach (FieldInfo field in typeof(HostSettings).GetFields())
            {
                int index = Array.IndexOf(args, "-" + field.Name);
                if (index < 0 || index + 1 >= args.Length)
                    continue;
                string value = args[index + 1];
                field.SetValue(settings, field.FieldType == typeof(string[]) ? value.Split(',') : Convert.ChangeType(value, field.FieldType));
            }
            return settings;
        }

        /// <summary>The "-Name value" options of the command line that name a setting, to hand on to the zone servers.</summary>
        public static string[] Options(string[] args) =>
            args.Select((arg, i) => (arg, i)).Where(a => a.i + 1 < args.Length && typeof(HostSettings).GetField(a.arg.TrimStart('-')) != null && a.arg.StartsWith("-"))
                .SelectMany(a => new[] { a.arg, args[a.i + 1] }).ToArray();
    }
}
