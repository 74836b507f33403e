/*
 * Scans the stored profile documents in MongoDB and counts how many have a value of 1 under data
 * key 7. Awake opens the connection and starts the ProcessUpload coroutine, which handles one
 * profile per wait and exposes its progress through public counters. The Convert methods copy
 * mission profile, mission state and progress objects into the matching types of the Game
 * namespace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Barebones.MasterServer;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.Options;
using MongoDB.Driver;
using System.Linq;
using UnityEngine;
using Game2;

public class ProfileConvert : MonoBehaviour {

    [Header("MongoDB related")]
    public string DefaultConnectionString = "mongodb://localhost";
    public string DatabaseName = "masterServer";
    /// <summary>
    /// Seconds to wait after each profile, which spreads the scan over frames; with 200 profiles
    /// and 0.01 it takes at least 2 seconds.
    /// </summary>
    public float timeout = 0.01f;
    private MongoCollection<ProfileDataMongo> _profilesCollection;
    /// <summary>
    /// MaxCount is the total number of documents, CurrentCount is how many have been processed, and
    /// count is how many matched.
    /// </summary>
    public int MaxCount;
    public int CurrentCount;
    public int count;
    private MongoServer _server;
    private MongoDatabase _database;
    private MongoClient _client;

    protected virtual void Awake() {
        string connectionString = DefaultConnectionString;

        _client = new MongoClient(connectionString);
        _server = _client.GetServer();
        _database = _server.GetDatabase(DatabaseName);
        // The collection name "profiles" and the ProfileDataMongo layout must match how the
        // profiles module stores its data.
        _profilesCollection = _database.GetCollection<ProfileDataMongo>("profiles");
        StartCoroutine(ProcessUpload());
    }

    public Game.PlayerMissionsProfile ConvertPlayerMissionsProfile(PlayerMissionsProfile playerMissionsProfile)
    {
        return new Game.PlayerMissionsProfile()
        {
            CampaignMission = playerMissionsProfile.CampaignMission,
            CampaignMissionProgress = playerMissionsProfile.CampaignMissionProgress.Select(ConvertMissionProgress).ToList(),
            Level = playerMissionsProfile.Level,
            MainMissionProgress = playerMissionsProfile.MainMissionProgress.Select(ConvertMissionProgress).ToList(),
            ActiveMissions = playerMissionsProfile.ActiveMissions.Select(ConvertMissionState).ToList(),

            WaitRewardMissions = playerMissionsProfile.WaitRewardMissions,
            CompletedMissions = playerMissionsProfile.CompletedMissions,
            FailedMissions = playerMissionsProfile.FailedMissions
        };
    }

    public Game.MissionState ConvertMissionState(MissionState missionState)
    {
        return new Game.MissionState()
        {
            Id = missionState.Id,
            MissionType = missionState.MissionType,
            State = missionState.State,
            Issuer = missionState.Issuer,
            Time = missionState.Time,
            Progress = missionState.Progress.Select(ConvertMissionProgress).ToList()

        };
    }

    public Game.MissionProgress ConvertMissionProgress(MissionProgress missionProgress)
    {
        return new Game.MissionProgress(missionProgress.CurrentCount, missionProgress.PlayerActionId, missionProgress.DesiredCount);
    }

    public static ObservableServerProfile CreateProfileInServer(string username)
    {
        // Only keys 0 to 7 are created, written as plain numbers; keys 8 and 9 from ProfileKeys
        // are absent.
        return new ObservableServerProfile(username, null)
        {
            new ObservableString(0, ""), //0
            new ObservableDictionaryInt(1, new Dictionary<int, int>()),
            new ObservableDictionaryInt(2, new Dictionary<int, int>()),
            new ObservableDictionaryInt(3, new Dictionary<int, int>()),
            new ObservableDictionaryInt(4, new Dictionary<int, int>()),
            new ObservableInt(5, 0),
            new ObservableString(6, ""),
            new ObservableInt(7, 0)
        };
    }
    IEnumerator ProcessUpload()
    {
        // FindAll loads every document into memory before the loop starts, so MaxCount is known
        // from the first frame.
        List<ProfileDataMongo> playerPhones = _profilesCollection.FindAll().ToList();
        MaxCount = playerPhones.Count;
        foreach (var VARIABLE in playerPhones)
        {
            var ing = false;
            
            // int.Parse throws if key 7 is missing or not numeric, which ends the coroutine at
            // that profile.
            if (int.Parse(VARIABLE.Data[7]) == 1)
            {
                ing = true;
            }

            if (ing)
            {
                count++;
            }

            yield return new WaitForSeconds(timeout);
            CurrentCount++;
        }
    }
    class ProfileDataMongo
    {
        public ObjectId Id { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// This dictionary is for storing profile values (from profile server module)
        /// </summary>
        [BsonDictionaryOptions(DictionaryRepresentation.ArrayOfArrays)]
        public Dictionary<short, string> Data { get; set; }
    }
}
