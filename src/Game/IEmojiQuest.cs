/*
 * A timed emoji quest built on IQuest. Players add emojis through TryAddEmoji, and progress shows
 * as counts, remaining time and completed or late flags. OnComplete and OnLate announce the
 * outcomes, and rewards are read as instant, collective or single.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public interface IEmojiQuest : IQuest
    {
        bool TryAddEmoji(int emojiId, IPlayer player);
        void Reset();
        event Action OnComplete;
        event Action OnLate;
        float RemainingTime { get; }
        int Count { get; }
        int CountRemain { get; }
        ResourceReward GetInstantReward();
        List<KeyValuePair<IPlayer, ResourceReward>> GetCollectiveFinishReward();
        KeyValuePair<IPlayer, ResourceReward> GetFinishReward();
        int EmojiId { get; }
        string QuestInfo { get; }
        bool IsCompleted { get; }
        bool IsLate { get; }
    }
}
