/*
 * Runs timed challenges one after another. After Init pulls the services and StartManager confirms
 * the pool has entries, a coroutine waits, picks challenge data by the serialized mode, and builds
 * the analyzer matching its type. It then hands the analyzer the current players and re-runs it at
 * a fixed interval until the duration runs out or it reports full. Start, finish and completion
 * messages go out through the server transmitter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public class ChallengeManager : MonoBehaviour, IChallengeManager
    {
        private IServices _services;
        private IServerManager _serverManager;
        private IServerTransmitter _transmitter;
        private IServerReceiver _receiver;
        
        private IPlayerActionsManager _playerActionsManager;
        
        [SerializeField] private ChallengeManagerSettings _settings;

        [SerializeField] private DescriptionModes _descriptionMode;

        private IChallengesPool _challengesPool;
        
        /// <summary>
        /// Only assigned in Random mode; the pool modes pass whatever value it last held to the
        /// analyzer.
        /// </summary>
        private ChallengeTypes _currentChallengeType;
        
        private enum DescriptionModes
        {
            Random,
            RandomFromPool,
            SequenceFromPool
        }
        
        /// <summary>
        /// Seconds left in the running challenge, set from the data's Duration.
        /// </summary>
        private float _countDown;

        void IChallengeManager.Init(IServices services)
        {
            _services = services;
            _serverManager = _services.GetService<IServerManager>();
            _transmitter = _services.GetService<IServerTransmitter>();
            _receiver = _services.GetService<IServerReceiver>();
            _challengesPool = _services.GetService<IChallengesPool>();
            _playerActionsManager = _services.GetService<IPlayerActionsManager>();
        }

        bool IChallengeManager.IsInitialized => _services != null;

        void IChallengeManager.StartManager()
        {
            // Init must come first; without it the pool call below hits a null reference.
            Debug.Assert(_services != null);
            
            // An empty challenge set makes Init return false, and no challenges ever run.
            if (_challengesPool.Init())
            {
                StartCoroutine(UpdateManager());
            }
        }

        private IEnumerator UpdateManager()
        {
            // Fixed delay before the first pause; the loop never exits on its own, so it runs
            // until the coroutine is stopped or an exception ends it.
            yield return new WaitForSeconds(5f);
            
            while (true)
            {
                yield return new WaitForSeconds(GetChallengePauseDuration());

                ChallengeData data = null;
                
                switch (_descriptionMode)
                {
                    case DescriptionModes.Random:
                        _currentChallengeType = GetRandomChallengeType();
                        data = GetChallengeData(_currentChallengeType);
                        break;
                    
                    case DescriptionModes.RandomFromPool:
                        data = _challengesPool.GetRandomDescription()?.GetData();
                        break;
                    
                    case DescriptionModes.SequenceFromPool:
                        data = _challengesPool.GetNextDescription()?.GetData();
                        break;
                }

                // No data, e.g. no description of the chosen type, skips straight to the next
                // pause.
                if (data != null)
                {
                    IChallengeAnalyzer analyzer;
                    switch (data.ChallengeType)
                    {
                        case ChallengeTypes.CheckinSeries:
                            analyzer = new CheckinChallengeAnalyzer();
                            break;
                        case ChallengeTypes.GiveSmile:
                            analyzer = new GiveSmileChallengeAnalyzer();
                            break;
                        case ChallengeTypes.RewardActivity:
                            analyzer = new RewardActivityChallengeAnalyzer();
                            break;
                        default:
                            // An unhandled challenge type throws here, which stops this coroutine
                            // and with it all further challenges.
                            throw new ArgumentOutOfRangeException();
                    }
                    
                    analyzer.Init(this, _playerActionsManager ,_currentChallengeType, data);
                    analyzer.AddPlayers(_serverManager.Players.Values.ToArray());

                    _countDown = data.Duration;

                    _transmitter.SendChallengeStart(data.Id);
                    
                    Debug.Log($"Starting challenge::{data.ChallengeType}");
                    
                    // Waiting on the nested coroutine keeps challenges strictly sequential: the
                    // finish message is sent only after it ends.
                    yield return StartCoroutine(UpdateChallenge(analyzer));
                    
                    _transmitter.SendChallengeFinish(data.Id);
                    Debug.Log("Challenge finished");

                    data = null;
                }
            }
        }

        private IEnumerator UpdateChallenge(IChallengeAnalyzer analyzer)
        {
            // e.g. Duration 10 and UpdateDelay 3 give analyses at 3, 6, 9 and 12 seconds as the
            // countdown goes 7, 4, 1, -2, so the last step can run past Duration.
            while (_countDown > 0f)
            {
                yield return new WaitForSeconds(_settings.UpdateDelay);
                _countDown -= _settings.UpdateDelay;
                analyzer.Analyze();
                if (analyzer.IsFull)
                {
                    break;
                }
            }
        }
        
        private float GetChallengePauseDuration()
        {
            // Float Random.Range includes both ends, so x is the minimum and y the maximum pause
            // in seconds.
            return UnityEngine.Random.Range(_settings.BetweenChallengePause.x, _settings.BetweenChallengePause.y);
        }

        private ChallengeTypes GetRandomChallengeType()
        {
            var values = Enum.GetValues(typeof(ChallengeTypes));
            // Int Random.Range excludes the max, so index runs from 0 to Length - 2; with five
            // values that is 0 to 3, and the +1 below adds one to the picked value.
            var index = UnityEngine.Random.Range(0, values.Length - 1);
            return (ChallengeTypes)values.GetValue(index)+1; // this code required because index 0 is None
        }

        private ChallengeData GetChallengeData(ChallengeTypes challengeType)
        {
            var challenge = _challengesPool.GetRandomDescriptionOfType(challengeType);
            ChallengeData data = null;

            if (challenge != null)
            {
                data = challenge.GetData();
            }
            
            return data;
        }

        /// <summary>
        /// The analyzer receives this manager in Init; completion is relayed by the player's
        /// network id.
        /// </summary>
        void IChallengeManager.OnPlayerCompleted(IPlayer player, int challengeId)
        {
            var netId = player.NetId;
            _transmitter.SendChallengeCompleted(netId, challengeId);
        }

        /// <summary>
        /// Builds a new list on every access.
        /// </summary>
        List<IPlayer> IChallengeManager.GetPlayers => _serverManager.Players.Values.ToList();
    }
}
