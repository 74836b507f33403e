/*
 * Runs a server-side DJ quest in which players' emojis feed two emoji quests. The main quest
 * counts toward completion, and the change-music quest, when it accepts an emoji, moves the DJ to
 * a new track. Init subscribes to smile events, resolves services and starts the main quest. Every
 * state change is packed into a DjDto with MessagePack and sent through the server transmitter
 * under this object's Id. When the main quest completes, its winner gets the finish reward and a
 * quest-win action, the quest reference is cleared so later smiles only affect the track, and the
 * speaker quest starts.
 */
using MessagePack;
using UnityEngine;

namespace Game
{
    public class DjQuest : QuestObject
    {
        [SerializeField] private EmojiQuest _questDj;
        [SerializeField] private EmojiQuest _questDjChangeMusic;
        [SerializeField] private SpeakerQuest _speakerQuest;
        /// <summary>
        /// Holds the running main quest, and is null once it has completed; SmileReceived and
        /// SendData read null as "no quest running".
        /// </summary>
        IEmojiQuest _djQuest;
        
        IServerTransmitter _serverTransmitter;
        IPlayerActionsManager _playerActionsManager;
        [SerializeField] private int _tracksCount;
        private IEmojiQuest _changeMusicQuest;
        private IGameAnalytics _gameAnalytics;
        /// <summary>
        /// Set to -1 by SetBroken to mark the DJ as broken; otherwise it is the track index sent to
        /// clients.
        /// </summary>
        private int _currentTrack;

        public override void Init(IServices services)
        {
            base.Init(services);
            // Subscribing before StartDjQuest means smiles are handled from the moment the quest
            // is live.
            OnSmile += SmileReceived;
            _changeMusicQuest = _questDjChangeMusic;
            _serverTransmitter = services.GetService<IServerTransmitter>();
            _playerActionsManager = services.GetService<IPlayerActionsManager>();
            _gameAnalytics = services.GetService<IGameAnalytics>();
            StartDjQuest();
        }

        private void EnrollRewards()
        {
            var winner = _djQuest.GetFinishReward();
            // A null key means the finish reward has no winner, so nothing is enrolled or
            // recorded.
            if (winner.Key != null)
            {
                _playerActionsManager.EnrolReward(winner.Key, winner.Value, null);
                var action = new PlayerActionQuestWin
                {
                    QuestId = Id,
                };
                // The quest-win action goes through the actions manager, so any reward configured
                // for that action's hash is paid as well.
                _playerActionsManager.AddPlayerAction(action, winner.Key);
            }
        }

        public int GetCurrentTrack()
        {
            return _currentTrack;
        }

        public void StartDjQuest()
        {
            _djQuest = _questDj;
            // The handler is removed again in OnCompleteDjQuest, so a later StartDjQuest call does
            // not subscribe it twice.
            _djQuest.OnComplete += OnCompleteDjQuest;
            _djQuest.Init();
            SendData();
        }

        private void OnCompleteDjQuest()
        {
            EnrollRewards();
            _djQuest.OnComplete -= OnCompleteDjQuest;
            // Clearing the reference sends CurrentQuest = -1 in later DjDto payloads and stops
            // main-quest handling in SmileReceived.
            _djQuest = null;
            _speakerQuest.StartIceQuest();
            _gameAnalytics.OnCompleteQuest("DjQuest");
        }

        private void SmileReceived(int smileId, INetworkObject sender)
        {
            var player = sender as IPlayer;
            Debug.Assert(player != null);
            // Offered to the change-music quest first and independently, so a track change can
            // still happen after the main quest has finished.
            var result = _changeMusicQuest.TryAddEmoji(smileId, player);
            if (_djQuest != null && _djQuest.TryAddEmoji(smileId, player))
            {
                // The change-music result decides whether this send also switches the track.
                SendData(result);
                // OnCompleteDjQuest sets _djQuest to null, so this guards against the quest having
                // completed while the emoji was being added; the instant reward is only paid while
                // it is still running.
                if (_djQuest != null)
                {
                    _playerActionsManager.EnrolReward(player, _djQuest.GetInstantReward(), null);
                }
            }
            else if (result)
            {
                // Only the change-music quest accepted the emoji, so the state is resent with a
                // track switch.
                SendData(true);
            }
        }

        public void SetBroken(bool isBroken)
        {
            // Marking the DJ broken sends NextTrack = -1; a repair resets it to track 0.
            _currentTrack = isBroken ? -1 : 0;
            SendData();
        }

        void SendData(bool nextTrack = false)
        {
            // When nextTrack is set, _currentTrack is updated before the DTO is built, so clients
            // receive the new value.
            if (nextTrack)
            {
                _currentTrack = MathExtension.AnotherRandom(_tracksCount, _currentTrack);
            }
            // With no running quest, CurrentQuest is -1 and Count, RemainingTime and EmojiNeedId
            // fall back to 0.
            var data = new DjDto
            {
                Count = _djQuest?.CountRemain ?? 0,
                CurrentQuest = _djQuest != null ? 0 : -1,
                RemainingTime = _djQuest?.RemainingTime ?? 0,
                NextTrack = _currentTrack,
                EmojiNeedId = _djQuest?.EmojiId ?? 0
            };
            var datab = MessagePackSerializer.Serialize(data);
            _serverTransmitter.SendActionObject(Id, datab);
        }
        
        /// <summary>
        /// The Key indices set the MessagePack field layout, so the reader of this payload must use
        /// the same indices.
        /// </summary>
        [MessagePackObject]
        public class DjDto
        {
            [Key(0)]
            public int CurrentQuest;
            [Key(1)]
            public float RemainingTime;
            [Key(2)]
            public int Count;
            [Key(3)]
            public int NextTrack;
            [Key(4)]
            public int EmojiNeedId;
        }

        /// <summary>
        /// Resends the current state without changing the track.
        /// </summary>
        public override void RequestData()
        {
            SendData();
        }
    }
}
