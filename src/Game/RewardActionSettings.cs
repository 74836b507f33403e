/*
 * Asset that builds the table from action hash to reward used by the actions manager. Each
 * configured entry becomes a template action of its type carrying the configured id and is keyed
 * by that action's hash. Then, for each emoji in the database, a SendSmile entry pays the sender
 * amount and a ReceiveSmile entry pays the receiver amount. Entries are inserted with
 * Dictionary.Add, so a duplicate hash throws while the table is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class RewardActionSettings : ScriptableObject
    {
        /// <summary>
        /// DrawIf shows only the field that matches the chosen action type; GetPlayerAction reads
        /// only that field.
        /// </summary>
        [Serializable]
        public class PlayerActionRewardData
        {
            public PlayerActionTypes PlayerActionType;
            
            [DrawIf("PlayerActionType", PlayerActionTypes.Checkin, DrawIfAttribute.DisablingType.DontDraw)]
            public CheckinDescription CheckinDescription;
            
            [DrawIf("PlayerActionType", PlayerActionTypes.RewardVideo, DrawIfAttribute.DisablingType.DontDraw)]
            public RewardVideoDescription RewardVideoDescription;
            
            [DrawIf("PlayerActionType", PlayerActionTypes.SocialConnnect, DrawIfAttribute.DisablingType.DontDraw)]
            public SocialNames SocialName;
            /// <summary>
            /// Converted by RewardData.GetReward into the Reward that is paid.
            /// </summary>
            public RewardData Reward;
        }

        public PlayerActionRewardData[] ActionRewardDatas;
        public EmojiDatabase emojiDatabase;
            
        public Dictionary<long, Reward> GetActionsRewards()
        {
            var actionRewards = new Dictionary<long, Reward>();

            var size = ActionRewardDatas.Length;

            for (int i = 0; i < size; i++)
            {
                // A configured SendSmile entry throws here, because smile rewards are generated
                // from the emoji database below.
                actionRewards.Add(GetPlayerActionHash(ActionRewardDatas[i]),
                    GetReward(ActionRewardDatas[i]));
            }

            var emojis = emojiDatabase.emojis;
            
            for (int i = 0; i < emojis.Count; i++)
            {
                // Only SmileId is set, since the hash uses just the type and SmileId, so this key
                // matches any send of that emoji.
                var action = new PlayerActionSendSmile
                {
                    SmileId = emojis[i].Id,
                };
                var resource = new CurrencyResource(
                    emojis[i].ChangeYouCoin.Currency.CurrencyType, emojis[i].ChangeYouCoin.Amount);
                var reward = new ResourceReward(new GameResource[] {resource});
                actionRewards.Add(action.GetHash(), reward);
            }
            
            for (int i = 0; i < emojis.Count; i++)
            {
                var action = new PlayerActionReceiveSmile
                {
                    SmileId = emojis[i].Id,
                };
                // Uses ChangeHimCoin where the send loop uses ChangeYouCoin, giving the receiver a
                // different payout from the sender.
                var resource = new CurrencyResource(
                    emojis[i].ChangeHimCoin.Currency.CurrencyType, emojis[i].ChangeHimCoin.Amount);
                var reward = new ResourceReward(new GameResource[] {resource});
                actionRewards.Add(action.GetHash(), reward);
            }

            return actionRewards;
        }

        private Reward GetReward(PlayerActionRewardData playerActionRewardData)
        {
            return playerActionRewardData.Reward.GetReward();
        }

        private long GetPlayerActionHash(
            PlayerActionRewardData playerActionRewardData)
        {
            return GetPlayerAction(playerActionRewardData).GetHash();
        }

        /// <summary>
        /// Builds a template action whose hash equals that of runtime actions with the same key
        /// field. RateMe carries no key, and any type not listed throws.
        /// </summary>
        private PlayerAction GetPlayerAction(
            PlayerActionRewardData playerActionRewardData)
        {
            switch (playerActionRewardData.PlayerActionType)
            {
                case PlayerActionTypes.Checkin:
                    return new PlayerActionCheckin {CheckinType = playerActionRewardData.CheckinDescription.Id};
                case PlayerActionTypes.RewardVideo:
                    return new PlayerActionVideoReward {PlacementId = playerActionRewardData.RewardVideoDescription.Id};
                case PlayerActionTypes.SocialConnnect:
                    return new PlayerActionSocialConnect
                        {SocialName = (int) playerActionRewardData.SocialName};
                case PlayerActionTypes.RateMe:
                    return new PlayerActionRateMe();
                case PlayerActionTypes.SendSmile:
                    Debug.Log("Send smile actions will create separately");
                    throw new ArgumentOutOfRangeException();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
