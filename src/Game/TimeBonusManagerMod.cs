/*
 * Drives one type of time-bonus chain for the tracked players. A chain is a sequence of timed
 * links that starts at a stored timestamp, and each link's bonus can be taken from the link start
 * plus a delay until the link end. Every update re-checks each player: when time moves into the
 * next link, the player advances if the current bonus was collected, and otherwise the chain is
 * marked failed. An unset chain id, a failed chain or an unknown chain id makes
 * StartChainForPlayer pick a chain and reset the player's progress. Taking a chain's last bonus
 * starts the next chain at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public interface ITimeBonusManagerMod: IPlayersHandler, IUpdatable
    {
        void DevAddTime(int amount);
        void TryTakeBonus(IPlayer player);
    }

    public class TimeBonusManagerMod: ITimeBonusManagerMod
    {
        /// <summary>
        /// Only players in this list are re-checked on Update; AddPlayer also checks a player as
        /// soon as it is added.
        /// </summary>
        private readonly List<IPlayer> _players = new List<IPlayer>();
        
        private readonly TimeBonusCollection _collection;
        private readonly IPlayerActionsManager _playerActionsManager;
        
        private readonly IBonusEventsManager _bonusEventsManager;
        private readonly IServerManager _serverManager;
        
        /// <summary>
        /// This type selects both the collection and the profile's TimeBonus entry, which is
        /// matched by its integer value.
        /// </summary>
        private readonly TimeBonusTypes _timeBonusType;
        
        /// <summary>
        /// DevAddTime adds to this offset on server time, letting chain timing move without
        /// waiting; it accumulates and applies to every player of this instance.
        /// </summary>
        private double _additionalTestTime;

        public TimeBonusManagerMod(IServices services,IBonusEventsManager bonusEventsManager, TimeBonusTypes timeBonusType)
        {
            _bonusEventsManager = bonusEventsManager;
            _timeBonusType = timeBonusType;
            
            _playerActionsManager = services.GetService<IPlayerActionsManager>();
            _serverManager = services.GetService<IServerManager>();
            _collection = bonusEventsManager.BonusEventsSettings.GetCollectionByType(timeBonusType);

        }

        /// <summary>
        /// The immediate check also starts a chain for a player who has none assigned.
        /// </summary>
        void IPlayersHandler.AddPlayer(IPlayer player)
        {
            _players.Add(player);
            UpdateChainPosition(player);
        }

        void IPlayersHandler.RemovePlayer(IPlayer player)
        {
            _players.Remove(player);
        }

        void IUpdatable.Update()
        {
            UpdatePlayersChainPosition();
        }

        void ITimeBonusManagerMod.TryTakeBonus(IPlayer player)
        {
            PlayerBonusEventsProfile profile = _bonusEventsManager.GetPlayerBonusEventsProfile(player);
            
            if (profile == null)
            {
                return;
            }
            
            TimeBonus timeBonus = profile.TimeBonuses.Find(x => x.BonusType == (int)_timeBonusType);
            if (timeBonus != null)
            {
                if (timeBonus.Failed)
                {
                    Debug.Log("Take bonus failed, chunk is failed::" + player.Id);
                    return;
                }
                
                // Position indexes CollectedBonuses, which StartChainForPlayer sizes to the
                // generated bonus list, so a second take within the same link is refused here.
                if (timeBonus.CollectedBonuses[timeBonus.Position])
                {
                    Debug.Log("Take bonus failed, bonus already collected::" + player.Id);
                    return;
                }

                TimeBonusDescription description = _collection.BonusDescriptions.Find(x => x.uniqueId == timeBonus.BonusChainId);
                
                // Taking is allowed only inside the current link's window after its delay. With a
                // timestamp of 1000, earlier links totalling 180 s, a link duration of 120 s and a
                // delay of 30 s, the window is [1210, 1300).
                if (IsBonusTime(timeBonus.Timestamp, description, timeBonus.Position))
                {
                    timeBonus.CollectedBonuses[timeBonus.Position] = true;
                    
                    // The reward is the entry in the link's pattern at the bonus index generated
                    // for this position.
                    Reward reward = _bonusEventsManager
                        .GetRandomBonusPatternDescription(timeBonus.Bonuses[timeBonus.Position].BonusPatternId)
                        .RewardResourceWeights[timeBonus.Bonuses[timeBonus.Position].BonusIndex].Reward.GetReward();

                    _playerActionsManager.EnrolReward(player, reward, null);
                    
                    _bonusEventsManager.SendProfileToClient(player, profile);

                    // Collecting the final bonus starts the following chain immediately, without
                    // waiting for the link to end.
                    if (IsChainCompleted(timeBonus))
                    {
                        StartChainForPlayer(player, timeBonus.BonusType);
                    }
                }
                else
                {
                    Debug.Log("Take bonus failed, not bonus time::" + player.Id);
                    return;
                }
            }
            else
            {
                Debug.Log("Take bonus failed, time bonus not found");
            }
        }
        
        private void UpdateChainPosition(IPlayer player)
        {
            PlayerBonusEventsProfile profile = _bonusEventsManager.GetPlayerBonusEventsProfile(player);
            if (profile == null)
            {
                return;
            }
            int bonusType = (int) _timeBonusType;
            TimeBonus timeBonus = profile.TimeBonuses.Find(x => x.BonusType == bonusType);
            // An id of 0 means no chain has been assigned yet. Both that case and a failed chain
            // go to StartChainForPlayer, so a chain marked failed on one check is replaced by a
            // new chain on the next.
            if (timeBonus != null && timeBonus.BonusChainId != 0 && !timeBonus.Failed)
            {
                TimeBonusDescription description = _collection.BonusDescriptions.Find(x => x.uniqueId == timeBonus.BonusChainId);
                if (description == null)
                {
                    StartChainForPlayer(player, bonusType);
                    return;
                }
                // Nothing changes while the current time is still inside the current link's
                // window.
                if (!IsInLinkRange(timeBonus.Timestamp, description, timeBonus.Position))
                {
                    // If time has moved into the next link, the player advances only when the
                    // current bonus was taken; if time is past the next link as well, or before
                    // the current one, the chain fails. For links of 60 s and 120 s starting at 0,
                    // a check at 70 with bonus 0 collected moves to position 1, while a check at
                    // 200 fails the chain.
                    if (IsInLinkRange(timeBonus.Timestamp, description, timeBonus.Position + 1))
                    {
                        if (timeBonus.CollectedBonuses[timeBonus.Position])
                        {
                            timeBonus.Position++;
                            _bonusEventsManager.SendProfileToClient(player, profile);
                        }
                        else
                        {
                            timeBonus.Failed = true;
                            _bonusEventsManager.SendProfileToClient(player, profile);
                        }
                    }
                    else
                    {
                        timeBonus.Failed = true;
                        _bonusEventsManager.SendProfileToClient(player, profile);
                    }
                }
            }
            else
            {
                StartChainForPlayer(player, bonusType);
            }
        }
        
        private bool IsInLinkRange(double timestamp, TimeBonusDescription description, int chainPosition)
        {
            // A position past the last link has no window, so running off the end of a chain
            // without collecting its last bonus ends in failure.
            if (chainPosition >= description.BonusesChain.Length)
            {
                return false;
            }
            
            double currentTime = GetCurrentTime();

            double bonusBegin = description.DurationTill(chainPosition) + timestamp;
            double bonusEnd = bonusBegin + description.BonusesChain[chainPosition].LinkDurationSec;
            
            // The window is half-open: its start second belongs to this link and its end second to
            // the next.
            return currentTime >= bonusBegin && currentTime < bonusEnd;
        }
        
        private bool IsBonusTime(double timestamp, TimeBonusDescription description, int chainPosition)
        {
            double currentTime = GetCurrentTime();
            
            
            double beginChain = description.DurationTill(chainPosition) + timestamp;
            double bonusEnd = beginChain + description.BonusesChain[chainPosition].LinkDurationSec;
            double bonusBegin = beginChain + description.BonusesChain[chainPosition].TakeBinusDelaySec;
            
            return currentTime >= bonusBegin && currentTime < bonusEnd;
        }

        private void UpdatePlayersChainPosition()
        {
            for (int i = 0; i < _players.Count; i++)
            {
                UpdateChainPosition(_players[i]);
            }
        }

        private double GetCurrentTime()
        {
            // All chain timing uses server seconds plus the dev offset.
            return _serverManager.CurrentTimeSeconds + _additionalTestTime;
        }

        /// <summary>
        /// With 3600 seconds left until midnight, 86400 - 3600 = 82800 seconds have passed today,
        /// so the result is the current time minus 82800.
        /// </summary>
        private double GetStartDayTime()
        {
            // Current time minus the seconds elapsed since midnight, as used for the daily chain timestamp.
            return GetCurrentTime() - (24 * 60 * 60 - _serverManager.UntilMidnightTimeSeconds);
        }

        private void StartChainForPlayer(IPlayer player, int bonusType)
        {
            PlayerBonusEventsProfile profile = _bonusEventsManager.GetPlayerBonusEventsProfile(player);
            if (profile == null)
            {
                return;
            }
            TimeBonus timeBonus = profile.TimeBonuses.Find(x => x.BonusType == bonusType);
            // If the profile has no entry for this type, no chain is started and the profile is
            // left unchanged.
            if (timeBonus != null)
            {
                TimeBonusDescription tbDescription;
                // A player with no chain gets a random chain or the first one, and an id missing
                // from the collection falls back to the first. A completed chain moves to the next
                // one in list order, wrapping around, so with four chains the chain after index 3
                // is index 0. An uncompleted chain repeats, unless StartAnotherChainIfFail is set,
                // in which case a random chain or the next one is chosen.
                if (timeBonus.BonusChainId == 0)
                {
                    if (_collection.Random)
                    {
                        tbDescription = _collection.BonusDescriptions[Random.Range(0, _collection.BonusDescriptions.Count)];
                    }
                    else
                    {
                        tbDescription = _collection.BonusDescriptions[0];
                    }
                }
                else
                {
                    int id = _collection.BonusDescriptions.FindIndex(x =>
                        x.uniqueId == timeBonus.BonusChainId);
                    if (id < 0)
                    {
                        tbDescription = _collection.BonusDescriptions[0];
                    }
                    else
                    {
                        if (IsChainCompleted(timeBonus))
                        {
                            // next chain
                            tbDescription = _collection.BonusDescriptions[(id + 1) % _collection.BonusDescriptions.Count];
                        }
                        else
                        {
                            if (_collection.BonusDescriptions[id].StartAnotherChainIfFail)
                            {
                                if (_collection.Random)
                                {
                                    tbDescription = _collection.BonusDescriptions[Random.Range(0, _collection.BonusDescriptions.Count)];
                                }
                                else
                                {
                                    tbDescription = _collection.BonusDescriptions[(id + 1) % _collection.BonusDescriptions.Count];
                                }
                            }
                            else
                            {
                                tbDescription = _collection.BonusDescriptions[id];
                            }
                        }
                    }
                }
                
                // Bonuses are generated from the chosen chain's links and CollectedBonuses is
                // sized to match, so Position indexes both arrays.
                List<RandomBonus> rndBonuses = _bonusEventsManager.GenerateBonuses(tbDescription.BonusesChain);
                timeBonus.Position = 0;
                // Daily chains are anchored to the start of the current day, so their link windows
                // fall at fixed times of day; other types start from now.
                timeBonus.Timestamp = bonusType == (int) TimeBonusTypes.Daily ? GetStartDayTime() : GetCurrentTime();
                timeBonus.BonusChainId = tbDescription.uniqueId;
                timeBonus.Bonuses = rndBonuses;
                timeBonus.CollectedBonuses = new bool[rndBonuses.Count];
                timeBonus.Failed = false;

                _bonusEventsManager.SendProfileToClient(player, profile);

            }
        }
        
        private bool IsChainCompleted(TimeBonus timeBonus)
        {
            // An empty CollectedBonuses array counts as completed.
            for (int i = 0; i < timeBonus.CollectedBonuses.Length; i++)
            {
                if (!timeBonus.CollectedBonuses[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Every tracked player is re-checked right after the shift. Each check moves at most one
        /// link, so a jump longer than the current and next links fails a chain even if its bonuses
        /// were collected.
        /// </summary>
        void ITimeBonusManagerMod.DevAddTime(int amount)
        {
            _additionalTestTime += amount;
            UpdatePlayersChainPosition();
        }
    }
}
