/*
 * Client-side mirror of the player's bonus events profile. Each profile that arrives in ApplyData
 * is compared with the previous one, and the differences are raised as events for the UI. Request
 * methods serialize a bonus type and send it to the server. The time queries combine the profile's
 * timestamps with the chain descriptions from the bonus events settings to produce countdowns in
 * seconds. All clock math goes through GetCurrentTime, which adds a server offset fixed on the
 * first profile received after ServerTime becomes non-zero, plus a manual test offset.
 */
using System;
using MessagePack;
using UnityEngine;

namespace Game {
    /// <summary>
    /// Every query and request method dereferences _playerBonusEventsProfile, so they require
    /// ApplyData to have received at least one profile.
    /// </summary>
    public class ClientBonusEventsManager : MonoBehaviour, IClientBonusEventsManager, IInitalizable {
        /// <summary>
        /// Raised after every ApplyData, including the first, when no difference events fire.
        /// </summary>
        public event Action OnProfileReceived;

        public event Action<TimeBonusTypes> OnBonusChanged;
        public event Action<TimeBonusTypes, int, int> OnBonusRewardChanged;
        public event Action<TimeBonusTypes, int, int> OnBonusTaken;
        public event Action<int, int, int> OnRandomBonusReceived;
        public event Action<TimeBonusTypes> OnChainFailed;

        private IClientTransmitter _clientTransmitter;
        private IClientManager _clientManager;
        private IUIGameplayController _uiGameplayController;

        private PlayerBonusEventsProfile _playerBonusEventsProfile;
        private BonusEventsSettings _bonusEventsSettings;
        private int _bonusTypesCount;
        /// <summary>
        /// Seconds added through the inspector test menu; kept on the client so local countdowns
        /// move along with the server-side shift sent in AddServerTime.
        /// </summary>
        private double _additionalTestTime;

        /// <summary>
        /// Set when a reward change is requested and cleared once CheckDifference reports the
        /// matching OnBonusRewardChanged, so only requested changes raise that event.
        /// </summary>
        private bool _changeRewardSent;
        private int _changeRewardType;

        /// <summary>
        /// Server time minus local time in seconds; it stays 0 until ApplyData sees a non-zero
        /// ServerTime.
        /// </summary>
        private double _serverDeltaTime;
        private bool _needServerTime;

        /// <summary>
        /// Prefers settings from CommonDataLoader when it has loaded; otherwise, or when those
        /// settings are null, it falls back to the client settings.
        /// </summary>
        void IInitalizable.Init(IServices services) {
            _clientTransmitter = services.GetService<IClientTransmitter>();
            _clientManager = services.GetService<IClientManager>();
            _uiGameplayController = services.GetService<IUIGameplayController>();

            _bonusTypesCount = Enum.GetValues(typeof(TimeBonusTypes)).Length;

            if (CommonDataLoader.Loaded) {
                _bonusEventsSettings = CommonDataLoader.CommonData.BonusEventsSettings;
            }
            if (_bonusEventsSettings == null) {
                _bonusEventsSettings = services.GetService<IClientManager>().GetClientSettings.BonusEventsSettings;
            }

            _needServerTime = true;
        }

        #region IClientBonusEventsManager implementation

        /// <summary>
        /// The first profile is simply stored; later profiles are first compared with the previous
        /// one so change events fire before the stored profile is replaced.
        /// </summary>
        void IClientBonusEventsManager.ApplyData(byte[] data) {
            PlayerBonusEventsProfile profile = MessagePackSerializer.Deserialize<PlayerBonusEventsProfile>(data);
            
            if (profile != null) {
                Debug.Log(JsonUtility.ToJson(profile, true));
            }

            if (_playerBonusEventsProfile != null) {
                CheckDifference(_playerBonusEventsProfile, profile);

                _playerBonusEventsProfile = profile;
            } else {
                _playerBonusEventsProfile = profile;
            }

            // While ServerTime is still zero, each profile that arrives sends another
            // NeedServerTimeConfirm. The offset is captured once and never recalculated.
            if (_needServerTime) {
                if (Math.Abs(_clientManager.ServerTime) < double.Epsilon) {
                    _clientTransmitter.SendData(MessageOpcodes.NeedServerTimeConfirm);
                } else {
                    // Example: ServerTime 1000 and local 990 give an offset of 10, so
                    // GetCurrentTime then returns 1000 at this moment.
                    _serverDeltaTime = _clientManager.ServerTime - GetCurrentTime();
                    _needServerTime = false;
                }
            }

            OnProfileReceived?.Invoke();
        }

        /// <summary>
        /// The enum value is encoded as a 4-byte int by BitConverter, in the machine's byte order.
        /// </summary>
        void IClientBonusEventsManager.TakeBonus(TimeBonusTypes timeBonusType) {
            byte[] bonusTypeAsBytes = new byte[4];
            BitConverter.GetBytes((int) timeBonusType).CopyTo(bonusTypeAsBytes, 0);

            _clientTransmitter.SendData(MessageOpcodes.BonusEventsTakeBonus, bonusTypeAsBytes);
        }

        /// <summary>
        /// Sends nothing and sets no pending flag when the profile lacks a bonus of this type. Only
        /// the first four bytes of the buffer carry the type.
        /// </summary>
        void IClientBonusEventsManager.ChangeTimeBonusReward(TimeBonusTypes timeBonusType) {
            
            byte[] bonusTypeAsBytes = new byte[8];

            int bonusType = (int) timeBonusType;
            TimeBonus timeBonus = _playerBonusEventsProfile.TimeBonuses.Find(x => x.BonusType == bonusType);

            if (timeBonus != null) {
                BitConverter.GetBytes((int) bonusType).CopyTo(bonusTypeAsBytes, 0);

                _clientTransmitter.SendData(MessageOpcodes.BonusEventsChangeReward, bonusTypeAsBytes);

                _changeRewardSent = true;
                _changeRewardType = (int) timeBonusType;
            }
        }

        /// <summary>
        /// Only marks a change as pending and sends no message, so the next profile showing the new
        /// reward raises OnBonusRewardChanged.
        /// </summary>
        void IClientBonusEventsManager.ChangeTimeBonusRewardBuy(TimeBonusTypes timeBonusType) {
            _changeRewardSent = true;
            _changeRewardType = (int) timeBonusType;
        }

        PlayerBonusEventsProfile IClientBonusEventsManager.GetPlayerBonusEventsProfile {
            get {
                return _playerBonusEventsProfile;
            }
        }

        /// <summary>
        /// Compares two profiles and raises events. OnBonusChanged fires for the first time-bonus
        /// type that differs; when any differ, reward-change and chain-failure events are checked
        /// per bonus. A random bonus appearing or being consumed is detected from the sign change
        /// of BonusIndex.
        /// </summary>
        private void CheckDifference(PlayerBonusEventsProfile oldPlayerBonusEventProfile, PlayerBonusEventsProfile newPlayerBonusEventProfile) {
            bool bonusesChagned = false;

            // The second argument is the list that gets iterated, so each branch walks the list
            // that is not longer and searches the other.
            if (oldPlayerBonusEventProfile.TimeBonuses.Count >= newPlayerBonusEventProfile.TimeBonuses.Count) {
                bonusesChagned = CheckTimeBonusesDiff(oldPlayerBonusEventProfile.TimeBonuses,
                    newPlayerBonusEventProfile.TimeBonuses);

            } else if (oldPlayerBonusEventProfile.TimeBonuses.Count < newPlayerBonusEventProfile.TimeBonuses.Count) {
                bonusesChagned = CheckTimeBonusesDiff(newPlayerBonusEventProfile.TimeBonuses,
                    oldPlayerBonusEventProfile.TimeBonuses);
            }

            if (bonusesChagned) {
                // Chain changed 

                for (int i = 0; i < newPlayerBonusEventProfile.TimeBonuses.Count; i++) {
                    TimeBonus newTimeBonus = newPlayerBonusEventProfile.TimeBonuses[i];
                    TimeBonus prevTimeBonus = oldPlayerBonusEventProfile.TimeBonuses.Find(x => x.BonusType == newTimeBonus.BonusType);

                    // Needs a previous entry of the same type and a slot after the current
                    // position. A bonus at its last slot or newly added therefore only logs the
                    // error below.
                    if (prevTimeBonus != null && newTimeBonus.Bonuses != null && newTimeBonus.Bonuses.Count > newTimeBonus.Position + 1) {
                        // Reward changed 
                        RandomBonus randomBonus = newTimeBonus.Bonuses[newTimeBonus.Position + 1];

                        // _changeRewardType holds an enum value, while i is this bonus's index in
                        // the new profile's list.
                        if (_changeRewardSent && _changeRewardType == i) {
                            OnBonusRewardChanged?.Invoke((TimeBonusTypes) newTimeBonus.BonusType, randomBonus.BonusPatternId, randomBonus.BonusIndex);

                            _changeRewardSent = false;
                        }

                        //Failed flag changed  
                        if (!prevTimeBonus.Failed && newTimeBonus.Failed) {
                            OnChainFailed?.Invoke((TimeBonusTypes) newTimeBonus.BonusType);
                        }
                    } else {
                        Debug.Log("ERROR:: Can`t find time bonus in prev profile");
                    }
                }

            }

            if (oldPlayerBonusEventProfile.RndBonuse.BonusIndex < 0 && newPlayerBonusEventProfile.RndBonuse.BonusIndex >= 0) {
                OnRandomBonusReceived?.Invoke(newPlayerBonusEventProfile.RndBonuse.BonusPatternId, newPlayerBonusEventProfile.RndBonuse.BonusIndex, newPlayerBonusEventProfile.RndSpins);
            } else if (oldPlayerBonusEventProfile.RndBonuse.BonusIndex >= 0 && newPlayerBonusEventProfile.RndBonuse.BonusIndex < 0) {
                // Reports the index the consumed bonus had, since the new profile no longer
                // carries it.
                OnBonusTaken?.Invoke(TimeBonusTypes.Random, newPlayerBonusEventProfile.RndBonuse.BonusPatternId, oldPlayerBonusEventProfile.RndBonuse.BonusIndex);
            }
        }

        /// <summary>
        /// Seconds until the link after the current one begins, measured from the chain's
        /// Timestamp. The result is not clamped and can be negative; -1 is returned when the bonus
        /// or its chain description is missing.
        /// </summary>
        int IClientBonusEventsManager.TimeToNextLink(TimeBonusTypes timeBonusType) {
            int bonusType = (int) timeBonusType;
            TimeBonus timeBonus = _playerBonusEventsProfile.TimeBonuses.Find(x => x.BonusType == bonusType);

            if (timeBonus != null) {
                double serverCurrentTime = GetCurrentTime();
                TimeBonusDescription timeBonusDescription =
                    _bonusEventsSettings.GetCollectionByType(timeBonusType).BonusDescriptions.Find(x => x.uniqueId == timeBonus.BonusChainId);

                if (timeBonusDescription != null) {
                    double durationTill = timeBonusDescription.DurationTill(timeBonus.Position + 1);

                    return (int) (timeBonus.Timestamp + durationTill - serverCurrentTime);
                }
            }
            // -1 can also be an actual result above, so callers cannot always tell the two apart.
            return -1;
        }

        /// <summary>
        /// Seconds until the player may take a bonus: 0 at the chain's last link, clamped at 0 once
        /// the time has passed, and -1 when the bonus or description is missing.
        /// </summary>
        int IClientBonusEventsManager.TimeToTakeBonus(TimeBonusTypes timeBonusType) {
            int bonusType = (int) timeBonusType;
            TimeBonus timeBonus = _playerBonusEventsProfile.TimeBonuses.Find(x => x.BonusType == bonusType);

            if (timeBonus != null) {
                double serverCurentTime = GetCurrentTime();
                TimeBonusDescription timeBonusDescription =
                    _bonusEventsSettings.GetCollectionByType(timeBonusType).BonusDescriptions.Find(x => x.uniqueId == timeBonus.BonusChainId);

                if (timeBonusDescription != null) {

                    if (timeBonus.Position >= timeBonusDescription.BonusesChain.Length - 1) { //This is last chain link
                        Debug.Log("Chain last link");
                        return 0;
                    }
                    // Once the current link is collected, the wait runs to the end of that link
                    // plus the next link's take delay. Example: Timestamp 1000, DurationTill 600,
                    // LinkDurationSec 300, next TakeBinusDelaySec 60 and now 1800 give 160.
                    if (timeBonus.CollectedBonuses[timeBonus.Position]) {
                        double nextTimeBonus = timeBonus.Timestamp + timeBonusDescription.DurationTill(timeBonus.Position)
                                               + timeBonusDescription.BonusesChain[timeBonus.Position].LinkDurationSec
                                               + timeBonusDescription.BonusesChain[timeBonus.Position + 1].TakeBinusDelaySec
                                               - serverCurentTime;

                        return nextTimeBonus <= 0 ? 0 : (int) nextTimeBonus;
                    } else {
                        // Uncollected: the wait is only the current link's take delay, counted
                        // from the start offset DurationTill gives for the current position.
                        double nextTimeBunus = timeBonus.Timestamp + timeBonusDescription.DurationTill(timeBonus.Position)
                                               + timeBonusDescription.BonusesChain[timeBonus.Position].TakeBinusDelaySec
                                               - serverCurentTime;

                        return nextTimeBunus <= 0 ? 0 : (int) nextTimeBunus;
                    }
                }
            }
            return -1;
        }

        int IClientBonusEventsManager.GetTimeToNextChain(TimeBonusTypes timeBonusType) {
            int timeBonusType1 = (int) timeBonusType;
            TimeBonus timeBonus = _playerBonusEventsProfile.TimeBonuses.Find(x => x.BonusType == timeBonusType1);
            
            if (timeBonus != null) {
                double serverCurrentTime = GetCurrentTime();
                TimeBonusDescription timeBonusDescription =
                    _bonusEventsSettings.GetCollectionByType(timeBonusType).BonusDescriptions.Find(x => x.uniqueId == timeBonus.BonusChainId);

                if (timeBonusDescription != null) {
                    // Passing the chain length to DurationTill gives the offset after the final
                    // link; the result is clamped at 0.
                    double secs = timeBonus.Timestamp + timeBonusDescription.DurationTill(timeBonusDescription.BonusesChain.Length) - serverCurrentTime;
                    return secs <= 0 ? 0 : (int) secs;
                }
            }
            return -1;
        }

        void IClientBonusEventsManager.RandomBonusRequest() {
            _clientTransmitter.SendData(MessageOpcodes.BonusEventsRndBonusRequest);
        }
        
        /// <summary>
        /// Returns the pattern id a reward change would draw from, step links ahead. Position +
        /// step must stay inside BonusesChain or the array index throws; 0 is returned when the
        /// bonus or description is missing.
        /// </summary>
        int IClientBonusEventsManager.GetNextBonusSlotMachineId(TimeBonusTypes timeBonusType,int step = 1) {
            int bonusType = (int) timeBonusType;
            TimeBonus timeBonus = _playerBonusEventsProfile.TimeBonuses.Find(x => x.BonusType == bonusType);

            if (timeBonus != null) {
                TimeBonusDescription timeBonusDescription =
                    _bonusEventsSettings.GetCollectionByType(timeBonusType).BonusDescriptions.Find(x => x.uniqueId == timeBonus.BonusChainId);

                if (timeBonusDescription != null) {
                    return timeBonusDescription.BonusesChain[timeBonus.Position + step].ChangeBonus;
                }
            }
            return 0;
        }

        /// <summary>
        /// Daily returns the stored Position; other types return the first uncollected index. 0 is
        /// returned when every slot is collected or the bonus is missing.
        /// </summary>
        int IClientBonusEventsManager.PositionByCollectedBonuses(TimeBonusTypes timeBonusType) {
            int bonusType = (int) timeBonusType;
            TimeBonus timeBonus = _playerBonusEventsProfile.TimeBonuses.Find(x => x.BonusType == bonusType);

            if (timeBonus != null) {
                if (timeBonusType == TimeBonusTypes.Daily) {
                    return timeBonus.Position;
                }
                for (int i = 0; i < timeBonus.CollectedBonuses.Length; i++) {
                    if (!timeBonus.CollectedBonuses[i]) {
                        return i;
                    }
                }
            }
            return 0;
        }
        
        #endregion

        /// <summary>
        /// Walks the second list and searches the first by BonusType. It returns true and raises
        /// OnBonusChanged for the first entry that is missing from the first list or whose
        /// GetHashCode differs.
        /// </summary>
        private bool CheckTimeBonusesDiff(System.Collections.Generic.List<TimeBonus> lessBonuses, System.Collections.Generic.List<TimeBonus> moreBonuses) {
            for (int i = 0; i < moreBonuses.Count; i++) {
                int bonusType = moreBonuses[i].BonusType;

                TimeBonus lessTimeBonus = lessBonuses.Find(x => x.BonusType == bonusType);

                if (lessTimeBonus != null) {
                    if (lessTimeBonus.GetHashCode() != moreBonuses[i].GetHashCode()) {
                        OnBonusChanged?.Invoke((TimeBonusTypes) lessTimeBonus.BonusType);
                        return true;
                    }
                } else {
                    OnBonusChanged?.Invoke((TimeBonusTypes) moreBonuses[i].BonusType);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts seconds from DateTime's zero tick rather than from the Unix epoch, and adds both
        /// offsets. Server timestamps are compared against this value.
        /// </summary>
        private double GetCurrentTime() {
            return TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds
                   + _additionalTestTime + _serverDeltaTime;
        }

        /// <summary>
        /// Inspector test helpers: each shifts the local clock and the server clock by the same
        /// number of seconds so countdowns stay aligned.
        /// </summary>
        [ContextMenu("Add 1 min")]
        private void AddOneMin() {
            _additionalTestTime += 60;

            AddServerTime(60);
        }

        [ContextMenu("Add 10 min")]
        private void AddTenMin() {
            _additionalTestTime += 600;

            AddServerTime(600);
        }

        [ContextMenu("Add hour")]
        private void AddHout() {
            _additionalTestTime += 3600;

            AddServerTime(3600);
        }

        [ContextMenu("Add day")]
        private void AddDay() {
            _additionalTestTime += 60 * 60 * 24;


            AddServerTime(60 * 60 * 24);
        }

        /// <summary>
        /// Sends the amount as a 4-byte int, then calls ShowBonus with null on the gameplay UI.
        /// </summary>
        private void AddServerTime(int amount) {
            var bytes = new byte[sizeof(int)];
            BitConverter.GetBytes(amount).CopyTo(bytes, 0);
            _clientTransmitter.SendData(MessageOpcodes.TestServerTimeAmountAdd, bytes);

            _uiGameplayController.ShowBonus(null);
        }

        /// <summary>
        /// Logs the hour-chain countdown using the same path as the interface call.
        /// </summary>
        [ContextMenu("Test next link hour")]
        private void Test() {
            int timeToNextLink = ((IClientBonusEventsManager) this).TimeToNextLink(TimeBonusTypes.Hour);
            Debug.Log("Time to next link::" + timeToNextLink);
        }

        [ContextMenu("Test request")]
        private void TestRequest() {
            _clientTransmitter.SendData(MessageOpcodes.BonusEventsRndBonusRequest);
        }

        [ContextMenu("Test change hour")]
        private void TestChange() {
            ((IClientBonusEventsManager)this).ChangeTimeBonusReward(TimeBonusTypes.Hour);
        }

        [ContextMenu("Test take random")]
        private void TestTakeRandom() {
            ((IClientBonusEventsManager) this).TakeBonus(TimeBonusTypes.Random);
        }
        [ContextMenu("Test change daily")]
        private void TestChangeReward() {
            ((IClientBonusEventsManager) this).ChangeTimeBonusReward(TimeBonusTypes.Daily);
        }
        [ContextMenu("Test take hour")]
        private void TestTakeChain() {
            TimeBonus timeBonus = _playerBonusEventsProfile.TimeBonuses.Find(x => x.BonusType == (int) TimeBonusTypes.Hour);
            ((IClientBonusEventsManager) this).TakeBonus(TimeBonusTypes.Hour);
        }

        [ContextMenu("Test take daily")]
        private void TestTakeDailyChain() {
            ((IClientBonusEventsManager) this).TakeBonus(TimeBonusTypes.Daily);
        }
    }
}
