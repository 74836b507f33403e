/*
 * Runs server-side bonus events for connected players: hourly and daily time-bonus chains, and a
 * random bonus. Each player's profile is read from the base64 MessagePack property stored on their
 * player profile when they join. It is kept in a dictionary and changed through the
 * IBonusEventsManager calls. After a change it is sent to the client and written back to the same
 * property. The two TimeBonusManagerMod instances and the RandomBonusMod receive this manager, and
 * the hour and daily mods are ticked only once every UpdateDelay seconds from Update. Reward slots
 * are filled by weighted random picks from the pattern table built in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Barebones.Logging;
using Barebones.MasterServer;

using UnityEngine;

namespace Game {
    /// <summary>
    /// Holds one profile per connected player, keyed by IPlayer. A player that joined but whose
    /// stored profile could not be loaded has no entry, so every per-player call below does nothing
    /// for them except log.
    /// </summary>
    public class BonusEventsManager : IBonusEventsManager, IPlayersHandler, IUpdatable {
        private readonly IServerManager _serverManager;
        private readonly IServerTransmitter _serverTransmitter;
        private readonly ILoadableAssetsManager _loadableAssetsManager;
        private readonly ITimeBonusManagerMod _dailyBonusManagerMod;
        private readonly ITimeBonusManagerMod _hourBonusManagerMod;
        private readonly IRandomBonusMod _randomBonusMod;
        private readonly BonusEventsSettings _bonusEventsSettings;
        private readonly IUpdatable[] _updatables;
        /// <summary>
        /// Must match the number of entries placed in _updatables, because Update loops up to this
        /// constant rather than to the array length.
        /// </summary>
        private const int UpdatablesCount = 2;
        /// <summary>
        /// Seconds of accumulated DeltaTime between ticks of the hour and daily mods; the mods can
        /// also read it through IBonusEventsManager.UpdateDelay.
        /// </summary>
        private const float UpdateDelay = 60.0f;
        private readonly Dictionary<IPlayer, PlayerBonusEventsProfile> _playerBonusEventsProfiles = 
            new Dictionary<IPlayer, PlayerBonusEventsProfile>();
        /// <summary>
        /// Today's UTC midnight, expressed as whole minutes counted from DateTime's zero tick. It
        /// is computed once at construction and never refreshed.
        /// </summary>
        private readonly int _startTimeFromMidnight;
        private float _timer;
        /// <summary>
        /// Random bonus patterns indexed by uniqueId, so GetRandomBonusPatternDescription is a
        /// dictionary lookup rather than a list search.
        /// </summary>
        private readonly Dictionary<int, RandomBonusPatternDescription> _bonusRewardPatterns = 
            new Dictionary<int, RandomBonusPatternDescription>();

        /// <summary>
        /// Null until the loadable assets manager returns a LoadableServerSettingsAsset; while it
        /// is null, new profiles keep their stored pattern id and defaults fall back to one spin.
        /// </summary>
        private LoadableServerSettingsAsset _loadableServerSettingsAsset;
        private PlayerBonusEventsProfile _getDefaultPlayerBonusEventsProfile;

        public BonusEventsManager(IServices services) {
            _serverManager = services.GetService<IServerManager>();
            _serverTransmitter = services.GetService<IServerTransmitter>();
            _loadableAssetsManager = services.GetService<ILoadableAssetsManager>();

            if (_loadableAssetsManager != null) {
                UpdateSettings();

                // Reloads whenever the server-settings asset changes, so connected players get the
                // new slot machine pattern without rejoining.
                _loadableAssetsManager.AddListener(_serverManager.GetServerSettings.LoadableServerSettingsId, index => {
                    UpdateSettings();
                });
            }

            // Read after UpdateSettings has run, which is acceptable because UpdateSettings
            // touches only the loadable asset and the player dictionary.
            _bonusEventsSettings = _serverManager.GetServerSettings.BonusEventsSettings;

            // The mods are handed this instance while it is still being built;
            // _bonusRewardPatterns is filled only after they are created.
            _hourBonusManagerMod = new TimeBonusManagerMod(services, this, TimeBonusTypes.Hour);
            _dailyBonusManagerMod = new TimeBonusManagerMod(services, this, TimeBonusTypes.Daily);
            _randomBonusMod = new RandomBonusMod(services, this);

            // Only the hour and daily mods are ticked; the random bonus mod is driven solely by
            // TryTakeBonus and RndBonusRequest.
            _updatables = new IUpdatable[UpdatablesCount] {
                _dailyBonusManagerMod,
                _hourBonusManagerMod
            };

            // Truncates the current UTC time to midnight. Example: 14:37 on any day becomes 00:00
            // of that same day.
            DateTime currentDate = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 0, 0, 0);

            // Ticks are converted to total minutes and cast to int, dropping any fractional
            // minute.
            _startTimeFromMidnight = (int) TimeSpan.FromTicks(currentDate.Ticks).TotalMinutes;

            for (int i = 0; i < _bonusEventsSettings.RandomBonusCollection.RandomBonusPatterns.Count; i++) {
                RandomBonusPatternDescription randomBonusPatternDescription =
                    _bonusEventsSettings.RandomBonusCollection.RandomBonusPatterns[i];

                // Dictionary.Add throws ArgumentException when two patterns share a uniqueId, so
                // construction fails on duplicate ids in the settings.
                _bonusRewardPatterns.Add(randomBonusPatternDescription.uniqueId, randomBonusPatternDescription);
            }
        }

        /// <summary>
        /// At construction the dictionary is still empty, so only the asset is fetched. On later
        /// reloads every tracked profile has its random bonus pattern replaced by the configured
        /// slot machine pattern and is resent and persisted.
        /// </summary>
        private void UpdateSettings() {
            _loadableServerSettingsAsset =
                _loadableAssetsManager.GetAssetById(_serverManager.GetServerSettings.LoadableServerSettingsId) as LoadableServerSettingsAsset;

            foreach (KeyValuePair<IPlayer, PlayerBonusEventsProfile> keyValuePair in _playerBonusEventsProfiles) {
                keyValuePair.Value.RndBonuse.BonusPatternId = _loadableServerSettingsAsset.LoadableServerSettings.SlotMachinePatternId;
                SendProfileToClient(keyValuePair.Key, keyValuePair.Value);
            }
        }

        #region IBonusEventsManager implementation

        float IBonusEventsManager.UpdateDelay {
            get { return UpdateDelay; }
        }

        int IBonusEventsManager.StartTimeFromMidnight {
            get { return _startTimeFromMidnight; }
        }

        /// <summary>
        /// Returns null for an unknown id, because TryGetValue leaves the out value at its default.
        /// </summary>
        RandomBonusPatternDescription IBonusEventsManager.GetRandomBonusPatternDescription(int id) {
            return GetRandomBonusPatternDescription(id);
        }

        private RandomBonusPatternDescription GetRandomBonusPatternDescription(int id) {
            RandomBonusPatternDescription randomBonusPatternDescription;
            _bonusRewardPatterns.TryGetValue(id, out randomBonusPatternDescription);

            return randomBonusPatternDescription;
        }

        /// <summary>
        /// Returns null when the player has no loaded profile.
        /// </summary>
        PlayerBonusEventsProfile IBonusEventsManager.GetPlayerBonusEventsProfile(IPlayer player) {
            PlayerBonusEventsProfile playerBonusEventsProfile;
            _playerBonusEventsProfiles.TryGetValue(player, out playerBonusEventsProfile);

            return playerBonusEventsProfile;
        }

        /// <summary>
        /// Builds a new profile on every read, so callers can modify the result without affecting
        /// other players.
        /// </summary>
        PlayerBonusEventsProfile IBonusEventsManager.GetDefaultPlayerBonusEventsProfile {
            get { return GetDefaultPlayerBonusEventsProfile(); }
        }

        #endregion

        #region IPlayersHandler implementation

        /// <summary>
        /// Ignores a player that is already registered. Otherwise the profile is loaded
        /// asynchronously, and only inside the load callback is the player registered, given the
        /// current pattern id, sent the profile and added to both time mods. If loading fails the
        /// player stays unregistered.
        /// </summary>
        void IPlayersHandler.AddPlayer(IPlayer player) {
            if (_playerBonusEventsProfiles.ContainsKey(player)) {
                Barebones.Logging.Debug.Log("Already contain player::" + player.Id);
                return;
            }

            // The callback runs before the coroutine's first yield, so everything inside it
            // happens in the first step of the coroutine.
            _serverManager.CoroutineStart(LoadBonusEventsProfile(player, playerBonusEventsProfile => {

                _playerBonusEventsProfiles.Add(player, playerBonusEventsProfile);

                // If no settings asset is loaded, the stored BonusPatternId is kept and only an
                // error is logged.
                if (_loadableServerSettingsAsset != null) {
                    playerBonusEventsProfile.RndBonuse.BonusPatternId = _loadableServerSettingsAsset
                        .LoadableServerSettings.SlotMachinePatternId;
                } else {
                    Barebones.Logging.Debug.Log("ERROR, loadable server settings is null");
                }

                // The player is added to the dictionary before this call so that
                // SendPlayerBonusEventsProfileToDb can find the profile and persist it.
                SendProfileToClient(player, playerBonusEventsProfile);

                _dailyBonusManagerMod.AddPlayer(player);
                _hourBonusManagerMod.AddPlayer(player);
            }));
        }

        /// <summary>
        /// The mods are told to remove the player before the profile is dropped, while the profile
        /// is still available to them.
        /// </summary>
        void IPlayersHandler.RemovePlayer(IPlayer player) {
            if (_playerBonusEventsProfiles.ContainsKey(player)) {
                _dailyBonusManagerMod.RemovePlayer(player);
                _hourBonusManagerMod.RemovePlayer(player);

                _playerBonusEventsProfiles.Remove(player);
            } else {
                Barebones.Logging.Debug.Log("Player for removing not found::" + player.Id);
            }
        }

        #endregion

        #region IUpdatable implementation

        /// <summary>
        /// Adds frame time and ticks both mods once the total exceeds 60 seconds. Resetting to zero
        /// discards the excess. Example: 59.9 + 0.3 = 60.2 ticks and restarts at 0, so 0.2 s is
        /// lost.
        /// </summary>
        void IUpdatable.Update() {
            _timer += _serverManager.DeltaTime;

            if (_timer > UpdateDelay) {
                _timer = 0.0f;

                for (int i = 0; i < UpdatablesCount; i++) {
                    _updatables[i].Update();
                }
            }
        }

        #endregion

        #region IBonusEventsMeneger implementation

        BonusEventsSettings IBonusEventsManager.BonusEventsSettings {
            get { return _bonusEventsSettings; }
        }

        void IBonusEventsManager.SendProfileToClient(IPlayer player, PlayerBonusEventsProfile playerBonusEventsProfile) {
            SendProfileToClient(player, playerBonusEventsProfile);
        }

        /// <summary>
        /// Sends the profile to the client as MessagePack and then persists the stored dictionary
        /// copy, not the argument. The two are the same object whenever the argument came from the
        /// dictionary.
        /// </summary>
        private void SendProfileToClient(IPlayer player, PlayerBonusEventsProfile playerBonusEventsProfile) {
            byte[] data = MessagePack.MessagePackSerializer.Serialize(playerBonusEventsProfile);
            _serverTransmitter.SendDataToClient(player.ConnectionToClientId, MessageOpcodes.BonusEventsManagerProfile, data);
            SendPlayerBonusEventsProfileToDb(player);

            // JsonUtility serializes only Unity-serializable fields, so this log line may not
            // match the MessagePack payload exactly.
            Barebones.Logging.Debug.Log("sent::" + JsonUtility.ToJson(playerBonusEventsProfile, true));
        }

        /// <summary>
        /// Without a loaded settings asset, each spin count defaults to 1.
        /// </summary>
        private PlayerBonusEventsProfile GetDefaultPlayerBonusEventsProfile() {
            int hourBonusSpins = 1;
            int dailyBonusSpins = 1;
            int freeSpinsCount = 1;

            if (_loadableServerSettingsAsset != null) {
                hourBonusSpins = _loadableServerSettingsAsset.LoadableServerSettings.HourBonusStartSpinsCount;
                dailyBonusSpins = _loadableServerSettingsAsset.LoadableServerSettings.DailyBonusStartSpinsCount;
                freeSpinsCount = _loadableServerSettingsAsset.LoadableServerSettings.SlotMachineStartFreeSpinsCount;
            }

            // Both time bonuses start with Failed set, so ChangeBonusReward rejects them until a
            // mod resets them. A BonusIndex of -1 means no pending random bonus; the client treats
            // any negative index as "none".
            PlayerBonusEventsProfile profile = new PlayerBonusEventsProfile {
                TimeBonuses = new List<TimeBonus> {
                    new TimeBonus {
                        BonusType = (int)TimeBonusTypes.Hour,
                        Spins = hourBonusSpins,
                        Failed = true
                    }, new TimeBonus {
                        BonusType = (int)TimeBonusTypes.Daily,
                        Spins = dailyBonusSpins,
                        Failed = true
                    }
                },

                RndBonuse = new RandomBonus()
                {
                    BonusIndex = -1
                },

                RndSpins = freeSpinsCount
            };

            return profile;
        }

        /// <summary>
        /// Persists only players that have both a player profile and an entry in the dictionary.
        /// The value is written as base64 MessagePack, the same format LoadBonusEventsProfile
        /// reads.
        /// </summary>
        private void SendPlayerBonusEventsProfileToDb(IPlayer player) {
            IPlayerProfile playerProfile = _serverManager.GetPlayerProfile(player.NetId);

            if (playerProfile != null) {
                PlayerBonusEventsProfile playerBonusEventsProfile;
                if (_playerBonusEventsProfiles.TryGetValue(player, out playerBonusEventsProfile)) {
                    string bonusEventsProfile = Convert.ToBase64String(MessagePack.MessagePackSerializer.Serialize(playerBonusEventsProfile));
                    playerProfile.ProfileMsf.GetProperty<ObservableString>((short)SyncFactor.Keys.BonusEventsPropertyKey).Set(bonusEventsProfile);
                }
            }
        }

        private IEnumerator LoadBonusEventsProfile(IPlayer player, Action<PlayerBonusEventsProfile> loading) {
            IPlayerProfile playerProfile = _serverManager.GetPlayerProfile(player.NetId);

            if (playerProfile != null) {
                // Assumes the property already holds valid base64 MessagePack;
                // Convert.FromBase64String throws FormatException on malformed input, and the
                // exception propagates out of the coroutine.
                PlayerBonusEventsProfile profile = MessagePack.MessagePackSerializer.Deserialize<PlayerBonusEventsProfile>(Convert.FromBase64String(playerProfile.ProfileMsf.GetProperty<ObservableString>((short)SyncFactor.Keys.BonusEventsPropertyKey).Value));

                loading(profile);
            } else {
                Barebones.Logging.Debug.Log("ERROR:: Can`t find player profile, ID::" + player.Id);
            }
            // Contains no yield before its end, so all of the work happens in the first MoveNext.
            yield break;
        }

        /// <summary>
        /// Sends each type to the mod that owns it; any other enum value is ignored.
        /// </summary>
        void IBonusEventsManager.TryTakeBonus(IPlayer player, TimeBonusTypes bonusEventType) {
            switch (bonusEventType) {
                case TimeBonusTypes.Hour:
                    _hourBonusManagerMod.TryTakeBonus(player);
                    break;
                case TimeBonusTypes.Daily:
                    _dailyBonusManagerMod.TryTakeBonus(player);
                    break;
                case TimeBonusTypes.Random:
                    _randomBonusMod.TryTakeBonus(player);
                    break;
            }
        }

        /// <summary>
        /// Replaces the reward in the slot after the current position with a new weighted pick, at
        /// the cost of one spin, then sends and persists the profile.
        /// </summary>
        void IBonusEventsManager.ChangeBonusReward(IPlayer player, TimeBonusTypes bonusEventType) {
            PlayerBonusEventsProfile bonusEventsProfile;
            _playerBonusEventsProfiles.TryGetValue(player, out bonusEventsProfile);

            if (bonusEventsProfile != null) {
                int bonusType = (int) bonusEventType;
                TimeBonus timeBonus = bonusEventsProfile.TimeBonuses.Find(x => x.BonusType == bonusType);

                // A change is allowed only for a chain that has not failed and still has spins.
                if (timeBonus != null && !timeBonus.Failed && timeBonus.Spins > 0) {
                    // Example: Position 2 with 5 entries in Bonuses gives nextPosition 3, which is
                    // valid; at Position 4, nextPosition 5 is rejected.
                    int nextPosition = timeBonus.Position + 1;

                    if (nextPosition < timeBonus.Bonuses.Count) {
                        TimeBonusDescription timeBonusDescription = null;

                        // Only Hour and Daily map to a chain description; for Random the
                        // description stays null and nothing changes. Hour chains are looked up in
                        // QuarterBonusCollection.
                        switch (bonusEventType) {
                            case TimeBonusTypes.Hour:
                                timeBonusDescription = _bonusEventsSettings.QuarterBonusCollection.BonusDescriptions.Find(x =>
                                    x.uniqueId == timeBonus.BonusChainId);
                                break;
                            case TimeBonusTypes.Daily:
                                timeBonusDescription = _bonusEventsSettings.DailyBonusCollection.BonusDescriptions.Find(x =>
                                    x.uniqueId == timeBonus.BonusChainId);
                                break;
                        }

                        if (timeBonusDescription != null) {
                            // The chain's link at nextPosition names the pattern to draw from, so
                            // BonusesChain must be at least as long as Bonuses.
                            RandomBonusPatternDescription randomBonusPatternDescription =
                                GetRandomBonusPatternDescription(timeBonusDescription.BonusesChain[nextPosition].ChangeBonus);

                            if (randomBonusPatternDescription != null) {
                                RandomBonus randomBonus = GenerateRandomBonus(randomBonusPatternDescription);

                                // The spin is spent only after a valid pattern is found; the error
                                // branch below leaves the profile unchanged.
                                timeBonus.Bonuses[nextPosition] = randomBonus;
                                timeBonus.Spins--;

                                SendProfileToClient(player, bonusEventsProfile);
                            } else {
                                Barebones.Logging.Debug.Log("ERROR:: reward change slot machine description NULL, chain id::" + timeBonus.BonusChainId);
                            }
                        }
                    }
                }
            }
        }
        
        List<RandomBonus> IBonusEventsManager.GenerateBonuses(TimeBonusDescription.TimeBonusLink[] links) {
            return GenerateBonuses(links);
        }

        /// <summary>
        /// Produces one RandomBonus per link, in link order. Each BinusPatternId must exist in the
        /// pattern table, because a missing id gives a null description to GenerateRandomBonus.
        /// </summary>
        private List<RandomBonus> GenerateBonuses(TimeBonusDescription.TimeBonusLink[] links) {
            List<RandomBonus> randomBonuses = new List<RandomBonus>();

            for (int i = 0; i < links.Length; i++) {
                RandomBonusPatternDescription randomBonusPatternDescription = GetRandomBonusPatternDescription(links[i].BinusPatternId);
                randomBonuses.Add(GenerateRandomBonus(randomBonusPatternDescription));
            }

            return randomBonuses;
        }

        /// <summary>
        /// Chooses a reward index by weight. The weights are normalised to fractions of their sum,
        /// then a uniform draw in [0,1] is compared with the running total, and the first index
        /// whose total exceeds the draw wins. Example: weights 1 and 3 give parts 0.25 and 0.75; a
        /// draw of 0.4 fails at 0.25 and succeeds at 1.0, so index 1 is chosen.
        /// </summary>
        public RandomBonus GenerateRandomBonus(RandomBonusPatternDescription bonusDescription) {
            RandomBonus randomBonus = new RandomBonus();
            randomBonus.BonusPatternId = bonusDescription.uniqueId;

            float weightSum = 0.0f;

            for (int i = 0; i < bonusDescription.RewardResourceWeights.Count; i++) {
                RandomBonusPatternDescription.RewardResourceWeight rewardResourceWeight =
                    bonusDescription.RewardResourceWeights[i];

                weightSum += rewardResourceWeight.Weight;
            }

            // When every weight is zero, weightSum is 0 and each part is NaN. No comparison then
            // succeeds, and BonusIndex keeps the value RandomBonus was constructed with.
            float[] weightParts = new float[bonusDescription.RewardResourceWeights.Count];

            for (int i = 0; i < bonusDescription.RewardResourceWeights.Count; i++) {
                RandomBonusPatternDescription.RewardResourceWeight rewardResourceWeight =
                    bonusDescription.RewardResourceWeights[i];

                weightParts[i] = rewardResourceWeight.Weight / weightSum;
            }

            float sumRandom = 0.0f;
            // UnityEngine.Random.Range with float arguments includes both ends. A draw equal to
            // the final total therefore matches no index, and BonusIndex is left as constructed.
            float random = UnityEngine.Random.Range(0.0f, 1.0f);

            for (int i = 0; i < bonusDescription.RewardResourceWeights.Count; i++) {

                RandomBonusPatternDescription.RewardResourceWeight rewardResourceWeight =
                    bonusDescription.RewardResourceWeights[i];

                sumRandom += weightParts[i];

                if (random < sumRandom) {
                    randomBonus.BonusIndex = i;
                    break;
                }
            }
            return randomBonus;
        }

        /// <summary>
        /// Adds count spins to either the random pool or the matching time bonus. Nothing is sent
        /// or persisted here; the change reaches the client and storage on the next
        /// SendProfileToClient.
        /// </summary>
        void IBonusEventsManager.AddRandomBonusSpins(IPlayer player, TimeBonusTypes timeBonusType, int count) {
            PlayerBonusEventsProfile playerBonusEventsProfile;

            if (_playerBonusEventsProfiles.TryGetValue(player, out playerBonusEventsProfile)) {
                if (timeBonusType == TimeBonusTypes.Random) {
                    playerBonusEventsProfile.RndSpins += count;

                } else {
                    TimeBonus timeBonus = playerBonusEventsProfile.TimeBonuses.Find((bonus) => bonus.BonusType == (int)timeBonusType);

                    if (timeBonus != null) {
                        timeBonus.Spins += count;
                    } else {
                        Barebones.Logging.Debug.Log("ERROR:: Can`t find time bonus in profile, ID::" + player.Id);
                    }
                }
            } else {
                Barebones.Logging.Debug.Log("ERROR:: Can`t find player profile, ID::" + player.Id);
            }
        }

        /// <summary>
        /// Passes the request to the random bonus mod, which decides whether a bonus is granted.
        /// </summary>
        void IBonusEventsManager.RndBonusRequest(IPlayer player) {
            _randomBonusMod.TryGiveBonus(player);
        }

        /// <summary>
        /// Advances the simulated clock by the same amount in both time mods.
        /// </summary>
        void IBonusEventsManager.DevAddTime(int amount) {
            _hourBonusManagerMod.DevAddTime(amount);
            _dailyBonusManagerMod.DevAddTime(amount);
        }
        #endregion
    }
}
