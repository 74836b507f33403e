/*
 * Keeps a time-stamped log of actions for each player and pays the rewards configured for each
 * action hash. AddPlayerAction appends the action with Time.time, looks up a reward by the
 * action's GetHash in the table loaded at Init, enrols it unless the action discards rewards, and
 * then raises OnAddPlayerAction. Enrolling writes into the player's server profile, scaling
 * currency through any timed effector registered for that action's hash, and syncs the inventory
 * to the client. Init must run first, because it supplies the services and the reward table and
 * starts a coroutine that trims each log every 60 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public class PlayerActionsManager : MonoBehaviour, IPlayerActionsManager
    {
        public event Action<PlayerAction, IPlayer> OnAddPlayerAction;

        [SerializeField] private RewardActionSettings _rewardActionSettings;

        /// <summary>
        /// Per-player log cap; CutTail drops the oldest entries beyond it.
        /// </summary>
        private int _maxActionsCount = 1000000;
        private float _cuttingDelay = 60;

        private IServices _services;

        private IServerManager _serverManager;
        private IServerTransmitter _serverTransmitter;
        /// <summary>
        /// Built once in Init from RewardActionSettings and keyed by PlayerAction.GetHash, so
        /// lookups match any action with the same type and key field.
        /// </summary>
        private Dictionary<long, Reward> _actionsRewards;

        /// <summary>
        /// Each player maps to a list of (action, Time.time when added). Entries are only appended,
        /// so each list stays in ascending time order, which GetPlayerActions relies on.
        /// </summary>
        private readonly Dictionary<IPlayer, List<KeyValuePair<PlayerAction, float>>>
            _actionsPool = new Dictionary<IPlayer, List<KeyValuePair<PlayerAction, float>>>();

        /// <summary>
        /// Each player holds at most one effector per action hash, and adding a new one replaces
        /// the old.
        /// </summary>
        private readonly Dictionary<IPlayer, Dictionary<long, RewardEffector>>
            _effectorsPool = new Dictionary<IPlayer, Dictionary<long, RewardEffector>>();

        public abstract class ActionEffect
        {
            public readonly PlayerActionTypes PlayerActionType;

            protected ActionEffect(PlayerActionTypes playerActionType)
            {
                PlayerActionType = playerActionType;
            }
        }

        void IPlayerActionsManager.Init(IServices services)
        {
            _services = services;
            _serverManager = _services.GetService<IServerManager>();
            _actionsRewards = _rewardActionSettings.GetActionsRewards();
            _serverTransmitter = _services.GetService<IServerTransmitter>();
            // The coroutine lives with this component and trims the logs for its whole lifetime.
            StartCoroutine(UpdateActionsManager());
        }

        /// <summary>
        /// Reads as initialized once Init has stored the services.
        /// </summary>
        bool IPlayerActionsManager.IsInitialized => _services != null;

        void IPlayerActionsManager.AddPlayerAction(PlayerAction playerAction, IPlayer player)
        {
            List<KeyValuePair<PlayerAction, float>> actions = null;
            _actionsPool.TryGetValue(player, out actions);
            // An unregistered player is logged, but a log is still created so the action is not
            // lost.
            if (actions == null)
            {
                Debug.LogError("Can`t find player actions for player::" + player.Name);
                actions = new List<KeyValuePair<PlayerAction, float>>();
                _actionsPool.Add(player, actions);
            }

            actions.Add(new KeyValuePair<PlayerAction, float>(playerAction, Time.time));
            _actionsPool[player] = actions;
            var reward = GetActionReward(player, playerAction);
            // Rewards are paid only for hashes present in the table; DiscardReward lets an action
            // be logged without payout.
            if (reward != null && !playerAction.DiscardReward)
            {
                EnrolReward(player, reward, playerAction);
            }

            OnAddPlayerAction?.Invoke(playerAction, player);
        }

        void IPlayerActionsManager.AddPlayer(IPlayer player)
        {
            if (_actionsPool.ContainsKey(player))
            {
                Debug.LogError("Actions pool already contains player::" + player.Name);
                return;
            }

            _actionsPool.Add(player, new List<KeyValuePair<PlayerAction, float>>());
        }

        void IPlayerActionsManager.RemovePlayer(IPlayer player)
        {
            if (_actionsPool.ContainsKey(player))
            {
                _actionsPool.Remove(player);
                return;
            }

            Debug.LogError("Actions pool does not contains player::" + player.Name);
        }

        /// <summary>
        /// Returns the entries timed from startTime through endTime. Example: times [1, 3, 5, 7]
        /// with start 3 and end 6 give startIndex 1 and endIndex 2, so the result is [3, 5]. An
        /// entry equal to startTime can open the range but cannot close it, so a window holding
        /// only such entries comes back empty.
        /// </summary>
        List<KeyValuePair<PlayerAction, float>> IPlayerActionsManager.GetPlayerActions(IPlayer player,
            float startTime, float endTime)
        {
            Debug.Assert(_services != null);

            var result = new List<KeyValuePair<PlayerAction, float>>();
            List<KeyValuePair<PlayerAction, float>> list = null;
            _actionsPool.TryGetValue(player, out list);
            if (list == null)
            {
                list = new List<KeyValuePair<PlayerAction, float>>();
                // For an unknown player, an empty log is registered and that same stored list is
                // returned rather than a separate result list.
                _actionsPool.Add(player, list);
                return list;
            }

            int startIndex = -1;
            int endIndex = -1;

            int size = list.Count;
            if (size == 0)
            {
                return result;
            }

            // Finds the first entry at or after startTime, relying on the ascending order of the
            // log.
            for (int i = 0; i < size; i++)
            {
                if (list[i].Value >= startTime)
                {
                    startIndex = i;
                    break;
                }
            }

            if (startIndex < 0)
            {
                return result;
            }

            // Scans back for the last entry no later than endTime and strictly after startTime; if
            // none exists, the result is empty.
            for (int i = size - 1; i >= 0; i--)
            {
                if (list[i].Value <= endTime)
                {
                    if (list[i].Value > startTime)
                    {
                        endIndex = i;
                        break;
                    }
                }
            }

            if (endIndex < 0)
            {
                return result;
            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                result.Add(list[i]);
            }

            return result;
        }

        private Reward GetActionReward(IPlayer player, PlayerAction action)
        {
            Reward reward = null;
            _actionsRewards.TryGetValue(action.GetHash(), out reward);

            return reward;
        }

        void IPlayerActionsManager.EnrolReward(IPlayer player, Reward reward, PlayerAction playerAction)
        {
            EnrolReward(player, reward, playerAction);
        }

        /// <summary>
        /// Only ResourceReward is handled, and any other reward type throws. Each resource in the
        /// reward is applied to the player's server profile by kind, and the inventory is synced
        /// once at the end.
        /// </summary>
        private void EnrolReward(IPlayer player, Reward reward, PlayerAction playerAction)
        {
            Debug.Assert(player != null);
            var profile = _serverManager.GetPlayerProfile(player.NetId);
            var isEquipmentChanged = false;
            switch (reward.RewardType)
            {
                case RewardTypes.ResourceReward:
                    var resourceReward = reward as ResourceReward;
                    for (var i = 0; i < resourceReward.RewardResources.Length; i++)
                    {
                        var resource = resourceReward.RewardResources[i];
                        if (resource.ResourceType == GameResourceTypes.Сurrency)
                        {
                            var currencyResource = resource as CurrencyResource;
                            // The copy keeps effectors from altering the configured reward object
                            // held in _actionsRewards.
                            var resultResource = new CurrencyResource(currencyResource.CurrencyType,
                                currencyResource.Count);
                            if (playerAction != null)
                            {
                                // Effectors apply only to action-driven rewards; direct
                                // enrolments, which pass a null action, are paid unchanged.
                                ApplyActionResourceRewardEffectors(player, playerAction,
                                    new GameResource[] {resultResource});
                            }

                            var count = profile.Inventory.GetCurrencyCount((byte) resultResource.CurrencyType);
                            var rewardAmount = resultResource.Count;
                            // A positive amount makes Count the new total before AddResource, for
                            // example balance 100 plus reward 20 gives 120. Zero or a negative
                            // amount is ejected as its absolute value, for example -15 ejects 15.
                            if (rewardAmount > 0)
                            {
                                resultResource.Count = count + resultResource.Count;
                                profile.Inventory.AddResource(resultResource);
                            }
                            else
                            {
                                resultResource.Count = Mathf.Abs(resultResource.Count);
                                profile.Inventory.EjectResource(resultResource);
                            }

                            // Sends the signed amount after any effector, not the resulting
                            // balance.
                            _serverTransmitter.SendOnAddCurrency(player.NetId, currencyResource.CurrencyType,
                                rewardAmount);
                        }
                        else if (resource.ResourceType == GameResourceTypes.Emoji)
                        {
                            var emojiResource = resource as EmojiResource;
                            Debug.Log($"EmojiResource {emojiResource.ItemId}");
                            // An existing slot for the same emoji is stacked; otherwise a free
                            // slot is used, or a new slot object if there is none.
                            var slotResource = profile.Inventory.GetSlotOnEmojiId(emojiResource.ItemId);
                            if (slotResource != null)
                            {
                                slotResource.Emoji.Count += emojiResource.Count;
                            }
                            else
                            {
                                slotResource = profile.Inventory.GetFreeSlot();
                                if (slotResource == null)
                                {
                                    slotResource = new SlotInventoryResource();
                                }

                                slotResource.Emoji =
                                    new EmojiResource(emojiResource.ItemId, emojiResource.Count);
                            }

                            var emojiMaxCount = (int) _services.GetService<IEmojiManager>()
                                .GetEmoji(emojiResource.ItemId).CountMax;

                            // Caps the stack at the emoji's CountMax, for example 8 held plus 5
                            // with a maximum of 10 leaves 10.
                            if (slotResource.Emoji.Count > emojiMaxCount)
                            {
                                slotResource.Emoji.Count = emojiMaxCount;
                            }

                            profile.Inventory.AddResource(slotResource);
                        }
                        else if (resource.ResourceType == GameResourceTypes.SlotInventory)
                        {
                            // Grants one new empty slot for each SlotInventory resource.
                            profile.Inventory.AddResource(new SlotInventoryResource());
                        }
                        else if (resource.ResourceType == GameResourceTypes.Equipment)
                        {
                            var equipmentResource = resource as EquipmentResource;
                            profile.Inventory.AddResource(equipmentResource);
                            // Equipment of a listed type is also equipped at once in the matching
                            // profile slot; other types are only added to the inventory.
                            switch (equipmentResource.EquipmentType)
                            {
                                case EquipmentTypes.Head:
                                    profile.EquipmentHeadId = equipmentResource.ItemId;
                                    break;
                                case EquipmentTypes.Body:
                                    profile.EquipmentBodyId = equipmentResource.ItemId;
                                    break;
                                case EquipmentTypes.Legs:
                                    profile.EquipmentLegsId = equipmentResource.ItemId;
                                    break;
                                case EquipmentTypes.Hover:
                                    profile.EquipmentVechiclesId = equipmentResource.ItemId;
                                    break;
                            }

                            isEquipmentChanged = true;
                        }
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The player must be the concrete Player type to reach its connection id. The sync
            // runs after every enrolment.
            _serverTransmitter.SyncInvetory(((Player) player).connectionToClient.connectionId, profile, player.NetId);
            if (isEquipmentChanged)
            {
                // The avatar change is broadcast only when an equipment resource was granted.
                _serverTransmitter.SendChangeAvatarPlayersNotification(player.NetId,
                    profile.EquipmentHeadId, profile.EquipmentBodyId, profile.EquipmentLegsId,
                    profile.EquipmentVechiclesId, true);
            }
        }

        /// <summary>
        /// Replaces any effector already stored for this hash. endTime is compared with Time.time
        /// when the effector is applied.
        /// </summary>
        void IPlayerActionsManager.AddRewardEffector(IPlayer player, long playerActionHash,
            ResourceRewardEffectorTypes effectorType, float endTime)
        {
            Dictionary<long, RewardEffector> effectors = null;
            var effector = RewordEffectorCreator.CreatRewardEffector(effectorType, endTime);
            _effectorsPool.TryGetValue(player, out effectors);
            if (effectors != null)
            {
                if (effectors.ContainsKey(playerActionHash))
                {
                    effectors.Remove(playerActionHash);
                }

                effectors.Add(playerActionHash, effector);
                _effectorsPool[player] = effectors;
                return;
            }

            effectors = new Dictionary<long, RewardEffector> {{playerActionHash, effector}};
            _effectorsPool.Add(player, effectors);
        }

        /// <summary>
        /// A missing effector is only logged. A player without an effector map gets an empty one
        /// registered and an error logged.
        /// </summary>
        void IPlayerActionsManager.RemoveRewardEffector(IPlayer player, long playerActionHash)
        {
            Dictionary<long, RewardEffector> effectors = null;
            _effectorsPool.TryGetValue(player, out effectors);
            if (effectors != null)
            {
                if (effectors.ContainsKey(playerActionHash))
                {
                    effectors.Remove(playerActionHash);
                }
                else
                {
                    Debug.LogError("Player::" + player.Name + "::does not contain effector for action::" +
                                   playerActionHash);
                }

                _effectorsPool[player] = effectors;
                return;
            }

            effectors = new Dictionary<long, RewardEffector>();
            _effectorsPool.Add(player, effectors);
            Debug.LogError("Player::" + player.Name + "::effectors dict is null");
        }

        private void ApplyActionResourceRewardEffectors(IPlayer player, PlayerAction playerAction,
            GameResource[] gameResources)
        {
            Dictionary<long, RewardEffector> effectors = null;
            _effectorsPool.TryGetValue(player, out effectors);
            if (effectors != null)
            {
                RewardEffector effector = null;
                var playerActionHash = playerAction.GetHash();
                effectors.TryGetValue(playerActionHash, out effector);
                if (effector != null)
                {
                    // Expired effectors are removed lazily here, and that payout goes through
                    // unchanged.
                    if (effector.EndTime < Time.time)
                    {
                        effectors.Remove(playerActionHash);
                        return;
                    }

                    var resourceEffector = effector as ResourceRewardEffector;
                    var resourceEffectorType = resourceEffector.EffectorType;
                    for (int i = 0; i < gameResources.Length; i++)
                    {
                        // Only resources whose hash equals the id targeted by this effector type
                        // are modified.
                        if (gameResources[i].GetHash() ==
                            ResourceRewardEffectorActions.GetAffectedResourceId(resourceEffectorType))
                        {
                            resourceEffector.Effect(gameResources[i]);
                        }
                    }
                }
            }
        }

        private IEnumerator UpdateActionsManager()
        {
            var cuttingDelay = new WaitForSeconds(60);
            while (true)
            {
                yield return cuttingDelay;
                CutTail();
            }
        }

        private void CutTail()
        {
            var actions = _actionsPool.Values;
            // Values is a live view of the dictionary, so a player added or removed during this
            // loop would throw; the loop runs on the main thread between frames.
            foreach (var playerActions in actions)
            {
                if (playerActions.Count > _maxActionsCount)
                {
                    // Removes from the front, keeping the newest _maxActionsCount entries.
                    playerActions.RemoveRange(0, playerActions.Count - _maxActionsCount);
                }
            }
        }
    }
}
