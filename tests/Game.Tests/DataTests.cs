using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using Path = System.IO.Path;

    /// <summary>The engine's data and I/O (JsonUtility, Resources, PlayerPrefs, WWW and asset bundles) as the first commit's classes use them.</summary>
    public class DataTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public DataTests()
        {
            EngineLoop.Reset();
            Application.Configure(Path.Combine(_dir, "data"), Path.Combine(_dir, "persistent"));
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void ScheduleDataLoadsFromItsJsonAndWritesUnitysFieldsOnly()
        {
            const string json = "{\"uniqueId\":7,\"_scheduleEvents\":[{\"EventDataId\":3,\"Hours\":20,\"Minutes\":30}]}";
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources"));
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "Schedule.json"), json.Replace("\"Minutes\":30", "\"Minutes\":30,\"Unknown\":1"));

            var data = Resources.Load<ScheduleData>("Schedule");

            Assert.Equal(7, data.uniqueId);
            Assert.Equal(20, data.ScheduleEvents[0].Hours);
            Assert.Same(data, Resources.Load<ScheduleData>("Schedule"));
            Assert.Equal(json, JsonUtility.ToJson(data));
        }

        [Fact]
        public void SavedStringsSurviveARestart()
        {
            ISaveLoadManager saves = new SaveLoadManager();
            saves.SaveString("LOAD_ASSETS_LIST", "{\"DataBundleVersion\":2}");
            saves.SaveString("gone", "x");
            saves.ClearSaveForKey("gone");

            EngineLoop.Reset();
            saves = new SaveLoadManager();

            Assert.Equal("{\"DataBundleVersion\":2}", saves.LoadString("LOAD_ASSETS_LIST"));
            Assert.False(saves.HasSaveToKey("gone"));
            Assert.Equal("none", saves.LoadString("gone", "none"));
        }

        [Fact]
        public void ResourcesLoaderDownloadsABundleAndItsAssets()
        {
            string bundle = Path.Combine(_dir, "data.bundle");
            File.WriteAllText(bundle, "{\"Schedule\":{\"_scheduleEvents\":[{\"Hours\":9}]}}");
            IResourcesLoader loader = new GameObject("loader").AddComponent<ResourcesLoader>();
            AssetBundle loaded = null;

            loader.LoadBundle(new Uri(bundle).AbsoluteUri, 1, (b, error) => loaded = b);

            var clock = Stopwatch.StartNew();
            EngineLoop.Run(() => loaded == null && clock.Elapsed.TotalSeconds < 5);
            Assert.Equal(9, loaded.LoadAsset<ScheduleData>("Schedule").ScheduleEvents[0].Hours);
            Assert.True(Caching.IsVersionCached(new Uri(bundle).AbsoluteUri, 1));
        }
    }
}
