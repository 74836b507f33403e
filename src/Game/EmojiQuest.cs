using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Collect _count of one emoji, within _time seconds when that is above 0. Each accepted emoji
    /// earns the instant reward; the player whose emoji completes the quest earns the finish
    /// reward. A _count of 0 sets no target: the quest takes every one of its emoji and never
    /// completes (the DJ's music quest, which DjQuest never starts).
    /// </summary>
    public class EmojiQuest : MonoBehaviour, IEmojiQuest
    {
        [SerializeField] private int _emojiId;
        [SerializeField] private int _count;
        [SerializeField] private float _time;
        [SerializeField] private string _questInfo;
        [SerializeField] private RewardDescription _instantReward;
        [SerializeField] private RewardDescription _finishReward;

        private readonly HashSet<IPlayer> _senders = new HashSet<IPlayer>();
        private int _countRemain;
        private float _endTime;
        private IPlayer _finisher;
        private bool _isCompleted;
        private bool _isLate;
        private Coroutine _timer;

        public event Action OnComplete;
        public event Action OnLate;

        public int EmojiId => _emojiId;
        public int Count => _count;
        public int CountRemain => _countRemain;
        public string QuestInfo => _questInfo;
        public bool IsCompleted => _isCompleted;
        public bool IsLate => _isLate;
        public float RemainingTime => _timer != null ? Mathf.Max(0, _endTime - Time.time) : 0;

        private void Awake()
        {
            Reset();
        }

        /// <summary>
        /// Starts the quest afresh, and its clock when it has a time limit.
        /// </summary>
        public void Init()
        {
            Reset();
            if (_time > 0)
            {
                _endTime = Time.time + _time;
                _timer = StartCoroutine(WaitForLate());
            }
        }

        public void Reset()
        {
            if (_timer != null)
            {
                StopCoroutine(_timer);
                _timer = null;
            }
            _senders.Clear();
            _countRemain = _count;
            _finisher = null;
            _isCompleted = false;
            _isLate = false;
        }

        /// <summary>
        /// Counts the quest's emoji while the quest is running; OnComplete is raised before this
        /// returns true for the last one.
        /// </summary>
        public bool TryAddEmoji(int emojiId, IPlayer player)
        {
            if (emojiId != _emojiId || _isCompleted || _isLate)
            {
                return false;
            }
            _senders.Add(player);
            _countRemain--;
            if (_countRemain == 0)
            {
                _isCompleted = true;
                _finisher = player;
                if (_timer != null)
                {
                    StopCoroutine(_timer);
                    _timer = null;
                }
                OnComplete?.Invoke();
            }
            return true;
        }

        public ResourceReward GetInstantReward() => (ResourceReward)_instantReward.GetReward();

        /// <summary>
        /// The finisher with the finish reward; the key is null while the quest is not completed.
        /// </summary>
        public KeyValuePair<IPlayer, ResourceReward> GetFinishReward() =>
            new KeyValuePair<IPlayer, ResourceReward>(_finisher, _finisher != null ? (ResourceReward)_finishReward.GetReward() : null);

        /// <summary>
        /// Every player who sent the quest's emoji, each with the finish reward.
        /// </summary>
        public List<KeyValuePair<IPlayer, ResourceReward>> GetCollectiveFinishReward() =>
            _senders.Select(x => new KeyValuePair<IPlayer, ResourceReward>(x, (ResourceReward)_finishReward.GetReward())).ToList();

        private IEnumerator WaitForLate()
        {
            yield return new WaitForSeconds(_time);
            _timer = null;
            _isLate = true;
            OnLate?.Invoke();
        }
    }
}
