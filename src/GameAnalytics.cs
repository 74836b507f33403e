/*
 * Sends gameplay, purchase, mission and social events to the Amplitude analytics client, and a few
 * of them to AppsFlyer as well, and keeps per-user properties in Amplitude up to date. Every event
 * name has the form "[scope] name", where scope is a group such as action, screen, mission,
 * content or tutorial. Most reporting methods start a dictionary with a zero for each of the four
 * resources_change_* keys (coins, crystals, rubies, likes). They then overwrite the key for each
 * currency found in a price or reward: purchase prices are mostly stored negated, while rewards
 * and sale proceeds are stored as positive values. Init has to run before ContentReceiveEmoji, and
 * the Inventory setter before ReportChangeName, because those calls read the fields the earlier
 * calls set.
 */
using Game;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implements IGameAnalytics explicitly, so its members can only be reached through an
/// IGameAnalytics reference. As a MonoBehaviour it has to sit on a scene object.
/// </summary>
public class GameAnalytics : MonoBehaviour, IGameAnalytics
{
    /// <summary>
    /// Service locator passed in by Init; ContentReceiveEmoji falls back to it when the emoji
    /// manager has not been resolved yet.
    /// </summary>
    private IServices _services;
    private string _userId;
    private string _userName;

    /// <summary>
    /// Assigned only through the Inventory property; ReportChangeName dereferences it, so that
    /// setter has to run first.
    /// </summary>
    private IInventory _inventory;
    private IEmojiManager _emojiManager;

    /// <summary>
    /// Like-count thresholds that ReportCountLikes compares a count against. Because the field is
    /// serialized, values set on the component in the Unity inspector replace these defaults.
    /// </summary>
    [SerializeField]
    int[] _countLikesTracing = new int[] { 50, 100, 150, 200, 300, 400, 500, 600 };

    /// <summary>
    /// Write-only through the interface. The value becomes Amplitude's own user id and is also
    /// stored as a "user_id" user property, so it can be filtered either way.
    /// </summary>
    string IGameAnalytics.UserID
    {
        set
        {
            _userId = value;

            Amplitude.Instance.setUserId(_userId);
            Amplitude.Instance.setUserProperty("user_id", _userId);
        }
    }

    /// <summary>
    /// Write-only; the nickname is kept locally and sent to Amplitude as the "user_nick" user
    /// property.
    /// </summary>
    string IGameAnalytics.UserName
    {
        set
        {
            _userName = value;

            Amplitude.Instance.setUserProperty("user_nick", _userName);
        }
    }

    IInventory IGameAnalytics.Inventory
    {
        set
        {
            _inventory = value;
        }
    }

    /// <summary>
    /// Resolves the emoji manager once, here. If the service is not registered yet,
    /// ContentReceiveEmoji repeats the lookup when it is first needed.
    /// </summary>
    void IGameAnalytics.Init(IServices services)
    {
        _services = services;
        _emojiManager = _services.GetService<IEmojiManager>();
    }

    /// <summary>
    /// Each currency type writes its own user property and replaces the last value sent for it.
    /// Diamond is reported under the "rubies" name, and any other currency type sends nothing.
    /// </summary>
    void IGameAnalytics.SetUserCoinsProperty(CurrencyResource coin)
    {
        switch (coin.CurrencyType)
        {
            case CurrencyTypes.Coins:
                Amplitude.Instance.setUserProperty("resources_coins", coin.Count);
                break;
            case CurrencyTypes.Crystals:
                Amplitude.Instance.setUserProperty("resources_crystals", coin.Count);
                break;
            case CurrencyTypes.Like:
                Amplitude.Instance.setUserProperty("resources_likes", coin.Count);
                break;
            case CurrencyTypes.Diamond:
                Amplitude.Instance.setUserProperty("resources_rubies", coin.Count);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sends the four equipped item ids as separate user properties, under the same skin_*_id names
    /// that the skin purchase events use.
    /// </summary>
    void IGameAnalytics.SetUserSkinProperty(IPlayerProfile profile)
    {
        Amplitude.Instance.setUserProperty("skin_body_id", profile.EquipmentBodyId);
        Amplitude.Instance.setUserProperty("skin_head_id", profile.EquipmentHeadId);
        Amplitude.Instance.setUserProperty("skin_legs_id", profile.EquipmentLegsId);
        Amplitude.Instance.setUserProperty("skin_transport_id", profile.EquipmentVechiclesId);
    }

    /// <summary>
    /// Builds "[action] " plus the lower-cased name; for example, Action("OpenMap", null) logs
    /// "[action] openmap". A null dictionary selects the logEvent overload that takes no
    /// properties.
    /// </summary>
    void IGameAnalytics.Action(string name, Dictionary<string, object> properties)
    {
        string scope = "action";
        string eventName = name.ToLower();

        Amplitude amplitude = Amplitude.Instance;

        if (properties != null)
            amplitude.logEvent($"[{scope}] {eventName}", properties);
        else
            amplitude.logEvent($"[{scope}] {eventName}");
    }

    /// <summary>
    /// Same pattern as Action under the screen scope: Screen("Shop", null) logs "[screen] shop".
    /// </summary>
    void IGameAnalytics.Screen(string name, Dictionary<string, object> properties)
    {
        string scope = "screen";
        string eventName = name.ToLower();

        Amplitude amplitude = Amplitude.Instance;

        if (properties != null)
            amplitude.logEvent($"[{scope}] {eventName}", properties);
        else
            amplitude.logEvent($"[{scope}] {eventName}");
    }

    /// <summary>
    /// Unlike Action and Screen, the name is not lower-cased; it is prefixed instead, so Error(5,
    /// "Timeout", null) logs "[error] error_Timeout". The code argument is not part of the event.
    /// </summary>
    void IGameAnalytics.Error(int code, string name, Dictionary<string, object> properties)
    {
        string scope = "error";
        string eventName = $"error_{name}";

        Amplitude amplitude = Amplitude.Instance;

        if (properties != null)
            amplitude.logEvent($"[{scope}] {eventName}", properties);
        else
            amplitude.logEvent($"[{scope}] {eventName}");
    }

    /// <summary>
    /// Sends one completed tutorial step to both services under the same name, "[tutorial]
    /// step_complete".
    /// </summary>
    void IGameAnalytics.TutorialComplete(int step)
    {
        string scope = "tutorial";
        string eventName = "step_complete";

        // AppsFlyer takes a dictionary of strings, so the step is converted with ToString here.
        Dictionary<string, string> _parameters = new Dictionary<string, string>()
        {
            { "step", step.ToString() }
        };

        AppsFlyer.trackRichEvent($"[{scope}] {eventName}", _parameters);

        // Amplitude takes object values, so the step stays an int on this side.
        Amplitude.Instance.logEvent($"[{scope}] {eventName}", new Dictionary<string, object>()
        {
            { "step", step }
        });

    }

    /// <summary>
    /// Sends "[tutorial] step_canceled" to both services; AppsFlyer gets an empty string as its
    /// value and Amplitude gets no properties.
    /// </summary>
    void IGameAnalytics.TutorialCanceled()
    {
        string scope = "tutorial";
        string eventName = "step_canceled";

        AppsFlyer.trackEvent($"[{scope}] {eventName}", "");
        Amplitude.Instance.logEvent($"[{scope}] {eventName}");
    }

    void IGameAnalytics.ReportEndChallenge(string name, int id, string type)
    {

    }

    void IGameAnalytics.ReportBuyShares(string name)
    {

    }

    /// <summary>
    /// Uses the same screen scope as Screen, so opening a store named "Gold" is logged as "[screen]
    /// shop_gold".
    /// </summary>
    void IGameAnalytics.ReportOpenCoinsStore(string nameStore)
    {
        string scope = "screen";
        string eventName = $"shop_{nameStore.ToLower()}";
        Amplitude.Instance.logEvent($"[{scope}] {eventName}");
    }

    void IGameAnalytics.ReportOpenCoinsStoreButton(string nameStore)
    {

    }

    /// <summary>
    /// Logs a social connection under the action scope, with the provider fixed in the "name"
    /// property.
    /// </summary>
    void IGameAnalytics.ReportBindFacebook()
    {
        string scope = "action";
        string eventName = "social_connect";

        Amplitude amplitude = Amplitude.Instance;
        amplitude.logEvent($"[{scope}] {eventName}", new Dictionary<string, object>()
        {
            { "name", "facebook"},
        });
    }

    void IGameAnalytics.ReportBinocularsUse(int id, CurrencyDefinition[] price)
    {
        string scope = "action";
        string eventName = "binoculars_use ";

        // All four resource keys start at 0, so the event carries the same set of properties even
        // when a currency is not part of the price.
        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id", id },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        // Each price entry overwrites the slot for its currency with the negated amount, so a
        // second entry of the same currency replaces the first instead of adding to it. Example: a
        // price of 30 coins and 5 crystals gives coins -30, crystals -5, rubies 0, likes 0.
        for (int i = 0; i < price.Length; i++)
        {
            switch (price[i].Currency.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (-price[i].Amount);
                    break;
                default:
                    break;
            }
        }

        Amplitude.Instance.logEvent($"[{scope}] {eventName}", _parameters);

    }

    /// <summary>
    /// The caller supplies the event name, which is used as given under the action scope. Each
    /// price entry is a Vector2Int whose x is a CurrencyDataMap code and whose y is the amount.
    /// </summary>
    void IGameAnalytics.ReportSpinSlotMachine(string eventName, int id_chain, int id_card, Vector2Int[] price)
    {
        string scope = "action";

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
            { "id_chain", id_chain },
            { "id_card", id_card },
           
        };

        Amplitude amplitude = Amplitude.Instance;

        for (int i = 0; i < price.Length; i++)
        {
            // The y value is copied without changing its sign, unlike the CurrencyDefinition-based
            // methods that negate the price. Codes that none of the four cases match are ignored.
            // Example: an entry (Coin code, -200) sets resources_change_coins to -200.
            switch (price[i].x)
            {
                case (int)CurrencyDataMap.Codes.Crystal:
                    _parameters["resources_change_crystals"] = price[i].y;
                    break;
                case (int)CurrencyDataMap.Codes.Coin:
                    _parameters["resources_change_coins"] = price[i].y;
                    break;
                case (int)CurrencyDataMap.Codes.Like:
                    _parameters["resources_change_likes"] = price[i].y;
                    break;
                case (int)CurrencyDataMap.Codes.Ruby:
                    _parameters["resources_change_rubies"] = price[i].y;
                    break;
                default:
                    break;
            }
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);
       
    }

    /// <summary>
    /// Logs "[action] show_ad_video" with the placement id and the reward that was granted.
    /// </summary>
    void IGameAnalytics.ReportShowRewardVideo(int id, RewardData reward)
    {

        string scope = "action";
        string eventName = "show_ad_video";

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id", id },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        Amplitude amplitude = Amplitude.Instance;

        // Reward amounts count as gains and are stored as positive values. Each reward entry sets
        // the slot for its currency, and a later entry of the same currency replaces an earlier
        // one.
        for (int i = 0; i < reward.Coins.Count; i++)
        {
            switch (reward.Coins[i].coins.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (reward.Coins[i].count);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (reward.Coins[i].count);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (reward.Coins[i].count);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (reward.Coins[i].count);
                    break;
                default:
                    break;
            }
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);
        
    }

    void IGameAnalytics.ReportShowBoss(string name)
    {

    }

    void IGameAnalytics.ReportDieBoss(string name)
    {

    }

    /// <summary>
    /// Handles the price the same way as ReportBinocularsUse, logs it as "[action] slot_buy" and
    /// sends no item id.
    /// </summary>
    void IGameAnalytics.ReportBuySlotInventory(CurrencyDefinition[] price)
    {
        string scope = "action";
        string eventName = "slot_buy";

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        Amplitude amplitude = Amplitude.Instance;


        for (int i = 0; i < price.Length; i++)
        {
            switch (price[i].Currency.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (-price[i].Amount);
                    break;
                default:
                    break;
            }
        }


        amplitude.logEvent($"[{scope}] {eventName}", _parameters);
       
    }

    /// <summary>
    /// Combines what was paid and what was received into one net change per currency, logged as
    /// "[action] resources_exchange".
    /// </summary>
    void IGameAnalytics.ReportBuyCoins(List<CurrencyDefinition> coinsAdd, CurrencyDefinition[] price)
    {

        string scope = "action";
        string eventName = "resources_exchange";

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        Amplitude amplitude = Amplitude.Instance;

        // Price entries are written first, as negatives, by assignment.
        for (int i = 0; i < price.Length; i++)
        {
            switch (price[i].Currency.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (-price[i].Amount);
                    break;
                default:
                    break;
            }
        }


        // This loop has to follow the price loop: the price loop assigns, so running it second
        // would throw away the amounts added here.
        for (int i = 0; i < coinsAdd.Count; i++)
        {
            switch (coinsAdd[i].Currency.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    // Adding instead of assigning lets a currency that is both paid and received
                    // net out. Paying 50 coins and receiving 200 coins gives 150; receiving 500
                    // coins for 100 crystals gives coins 500 and crystals -100.
                    _parameters["resources_change_coins"] = ((int)_parameters["resources_change_coins"] + coinsAdd[i].Amount);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = ((int)_parameters["resources_change_crystals"] + coinsAdd[i].Amount);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = ((int)_parameters["resources_change_rubies"] + coinsAdd[i].Amount);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = ((int)_parameters["resources_change_likes"] + coinsAdd[i].Amount);
                    break;
                default:
                    break;
            }
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);

    }

    /// <summary>
    /// Reports the mission's unique id with its level, its index and whether it was bought, plus
    /// the completion reward as positive resource changes.
    /// </summary>
    void IGameAnalytics.MissionCampaignComplete(MissionDescription dataMission, int level, bool isBuy, int index)
    {
        string scope = "mission";
        string eventName = "mission_complete";


        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id", dataMission.uniqueId },
            { "level", level },
            { "index", index },
            { "buy", isBuy },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        Amplitude amplitude = Amplitude.Instance;

        // Walks the coin list of the mission's CompleteReward. If dataMission or its reward is
        // null, a NullReferenceException is thrown here and nothing is logged.
        for (int i = 0; i < dataMission.CompleteReward.Coins.Count; i++)
        {
            switch (dataMission.CompleteReward.Coins[i].coins.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                default:
                    break;
            }
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);
       
    }

    /// <summary>
    /// Sends only the npc and quest ids; picking up a quest carries no resource keys.
    /// </summary>
    void IGameAnalytics.MissionQuestGetting(int idQuest,int idNpc)
    {

        string scope = "mission";
        string eventName = "quest_getting";


        Amplitude amplitude = Amplitude.Instance;
        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id_npc", idNpc},
            { "id_quest", idQuest},
        };

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);

    }

    /// <summary>
    /// Reward counts go to Amplitude as positive changes, while AppsFlyer receives only the level,
    /// as a string.
    /// </summary>
    void IGameAnalytics.MissionLevelUp(RewardData reward, int level)
    {
        string scope = "mission";
        string eventName = "level_up";

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "level", level },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        for (int i = 0; i < reward.Coins.Count; i++)
        {
            switch (reward.Coins[i].coins.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (reward.Coins[i].count);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (reward.Coins[i].count);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (reward.Coins[i].count);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (reward.Coins[i].count);
                    break;
                default:
                    break;
            }
        }

        var _appsParams = new Dictionary<string, string>()
        {
            { "level", level.ToString() }
        };

        var amplitude = Amplitude.Instance;
        // Reaching level 3 first sends an extra "[mission] level_up_3" event to both services.
        // Level 3 therefore produces two events on each service, and every other level produces
        // one.
        if(level == 3)
        {
            var lvl3 = "level_up_3";
            Debug.Log("LEVELUPP3");
            AppsFlyer.trackRichEvent($"[{scope}] {lvl3}", _appsParams);
            amplitude.logEvent($"[{scope}] {lvl3}", _parameters);
        }
        // Runs for every level, level 3 included.
        AppsFlyer.trackRichEvent($"[{scope}] {eventName}", _appsParams);
        amplitude.logEvent($"[{scope}] {eventName}", _parameters);
    }

    /// <summary>
    /// Same shape as MissionCampaignComplete but without level and index, logged as
    /// quest_task_complete.
    /// </summary>
    void IGameAnalytics.MissionQuestTaskComplete(MissionDescription dataMission, bool isBuy)
    {
        string scope = "mission";
        string eventName = "quest_task_complete";

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id", dataMission.uniqueId },
            { "buy", isBuy },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        Amplitude amplitude = Amplitude.Instance;

        for (int i = 0; i < dataMission.CompleteReward.Coins.Count; i++)
        {
            switch (dataMission.CompleteReward.Coins[i].coins.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                default:
                    break;
            }
        }


        amplitude.logEvent($"[{scope}] {eventName}", _parameters);
    }

    /// <summary>
    /// Identical to MissionQuestTaskComplete except for the event name, quest_boss_complete.
    /// </summary>
    void IGameAnalytics.MissionQuestBossComplete(MissionDescription dataMission, bool isBuy)
    {
        string scope = "mission";
        string eventName = "quest_boss_complete";

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id", dataMission.uniqueId },
            { "buy", isBuy },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        Amplitude amplitude = Amplitude.Instance;

        for (int i = 0; i < dataMission.CompleteReward.Coins.Count; i++)
        {
            switch (dataMission.CompleteReward.Coins[i].coins.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (dataMission.CompleteReward.Coins[i].count);
                    break;
                default:
                    break;
            }
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);

    }

    void IGameAnalytics.ReportChangeName(CurrencyDefinition[] price)
    {

        var allCoins = _inventory.GetAllCoins();

        var changeNameCoins = CurrencyDefinition.GetAllCoins(price);
    }

    /// <summary>
    /// Stores the item id under a key chosen by body part, using the skin_*_id names that
    /// SetUserSkinProperty also writes. The price is logged negated.
    /// </summary>
    void IGameAnalytics.ReportBuyEquipment(string nameItem, EquipmentTypes bodyPart, CurrencyDefinition[] price, int id)
    {
        string scope = "content";
        string eventName = "skin_buy";
        string _bodyPart = "";
        // Only Head, Body and Legs pick a key; any other value keeps the initial string of
        // _bodyPart as the key for the id.
        switch (bodyPart)
        {
            case EquipmentTypes.Head:
                _bodyPart = "skin_head_id";
                break;
            case EquipmentTypes.Body:
                _bodyPart = "skin_body_id";
                break;
            case EquipmentTypes.Legs:
                _bodyPart = "skin_legs_id ";
                break;
        }

        Amplitude amplitude = Amplitude.Instance;

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { _bodyPart, id },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        for (int i = 0; i < price.Length; i++)
        {
            switch (price[i].Currency.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (-price[i].Amount);
                    break;
                default:
                    break;
            }
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);

    }

    /// <summary>
    /// Logs the same "[content] skin_buy" event as ReportBuyEquipment, with the id under a
    /// transport key.
    /// </summary>
    void IGameAnalytics.ReportBuyVehicle(string nameItem, CurrencyDefinition[] price, int id)
    {
        string scope = "content";
        string eventName = "skin_buy";
        string _bodyPart = "skin_transport_id ";
        Amplitude amplitude = Amplitude.Instance;

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { _bodyPart, id },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        for (int i = 0; i < price.Length; i++)
        {
            switch (price[i].Currency.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (-price[i].Amount);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (-price[i].Amount);
                    break;
                default:
                    break;
            }
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);

        // After the Amplitude event, only the id goes to AppsFlyer, as a string; the resource
        // changes are sent to Amplitude only.
        Dictionary<string, string> _parameter = new Dictionary<string, string>()
        {
            { "parameterName", id.ToString() }
        };
        AppsFlyer.trackRichEvent($"[{scope}] {eventName}", _parameter);
    }

    void IGameAnalytics.ReportBuyEmoji(string nameItem, int count, CurrencyDefinition[] price, int idSmile, int idStore)
    {
        // Takes the part of the active scene's name before the first '_' as the level; a scene
        // named "Forest_02" gives "Forest", and a name with no underscore is used whole.
        string level = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Split('_')[0];

        string scope = "content";
        string eventName = "smile_buy";

        // Here level is a string taken from the scene name, not the int level used by the mission
        // events.
        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id", idSmile },
            { "count",count },
            { "level",level },
            { "id_store",idStore },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        Amplitude amplitude = Amplitude.Instance;

        // Each unit price is multiplied by count and negated, so buying 3 at 20 coins gives
        // resources_change_coins -60.
        for (int i = 0; i < price.Length; i++)
        {
            switch (price[i].Currency.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (-(price[i].Amount * count));
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (-(price[i].Amount * count));
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (-(price[i].Amount * count));
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (-(price[i].Amount * count));
                    break;
                default:
                    break;
            }
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);


        Dictionary<string, string> _parameter = new Dictionary<string, string>()
        {
            { "id", idSmile.ToString() },
            { "count", count.ToString() },
            { "level", level},
            { "id_store", idStore.ToString() }
        };
    }

    void IGameAnalytics.ReportSellEmoji(string nameItem, int count, CurrencyDefinition[] price, int idSmile)
    {
        string scope = "content";
        string eventName = "smile_sell";

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id", idSmile },
            { "count",count },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        Amplitude amplitude = Amplitude.Instance;

        // Selling logs the same product as a positive gain: selling 3 at 20 coins gives +60.
        for (int i = 0; i < price.Length; i++)
        {
            switch (price[i].Currency.CurrencyType)
            {
                case CurrencyTypes.Coins:
                    _parameters["resources_change_coins"] = (price[i].Amount * count);
                    break;
                case CurrencyTypes.Crystals:
                    _parameters["resources_change_crystals"] = (price[i].Amount * count);
                    break;
                case CurrencyTypes.Diamond:
                    _parameters["resources_change_rubies"] = (price[i].Amount * count);
                    break;
                case CurrencyTypes.Like:
                    _parameters["resources_change_likes"] = (price[i].Amount * count);
                    break;
                default:
                    break;
            }
        }


        amplitude.logEvent($"[{scope}] {eventName}", _parameters);

    }

    void IGameAnalytics.ReportCountLikes(int countLikes)
    {
        _countLikesTracing.Any(a => a == countLikes);
    }

    void IGameAnalytics.BossDefeatSoloReward(string bossName)
    {
    }

    void IGameAnalytics.OnCompleteQuest(string questName)
    {
    }

    /// <summary>
    /// Each SetUser*Property method sets one Amplitude user property and replaces its previous
    /// value.
    /// </summary>
    void IGameAnalytics.SetUserLevelProperty(int count)
    {
        Amplitude.Instance.setUserProperty("level", count);
    }

    void IGameAnalytics.SetUserMaxMissionIndexProperty(int count)
    {
        Amplitude.Instance.setUserProperty("max_mission_index", count);
    }

    void IGameAnalytics.SetUserAmountBuySkinProperty(int count)
    {
        Amplitude.Instance.setUserProperty("amount_buy_skin", count);
    }

    void IGameAnalytics.SetUserLocationLevelProperty(string name)
    {
        Amplitude.Instance.setUserProperty("location_level", name);
    }

    void IGameAnalytics.SetUserAmountBuyTransportProperty(int count)
    {
        Amplitude.Instance.setUserProperty("amount_buy_transport", count);
    }

    void IGameAnalytics.SetUserAmountInventorySlotsProperty(int count)
    {
        Amplitude.Instance.setUserProperty("amount_inventory_slots", count);
    }

    /// <summary>
    /// Looks the emoji manager up again if Init did not get one. This step needs Init to have
    /// stored the service locator, and the id has to be known to the manager, because the code
    /// reads emojiData without a null check.
    /// </summary>
    void IGameAnalytics.ContentReceiveEmoji(int id)
    {
        if (_emojiManager == null)
        {
            _emojiManager = _services.GetService<IEmojiManager>();
        }

        var emojiData = _emojiManager.GetEmoji(id);

        string scope = "content";
        string eventName = "smile_receive";
        Amplitude amplitude = Amplitude.Instance;

        // addUserProperty increments a numeric user property, so each call adds one received emoji
        // to the running total.
        amplitude.addUserProperty("count_receive_smile", 1);

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id", id },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        // Only the emoji's single ChangeHimCoin entry is read, and its amount is stored with its
        // sign unchanged.
        switch (emojiData.ChangeHimCoin.Currency.CurrencyType)
        {
            case CurrencyTypes.Coins:
                _parameters["resources_change_coins"] = (emojiData.ChangeHimCoin.Amount);
                break;
            case CurrencyTypes.Crystals:
                _parameters["resources_change_crystals"] = (emojiData.ChangeHimCoin.Amount);
                break;
            case CurrencyTypes.Diamond:
                _parameters["resources_change_rubies"] = (emojiData.ChangeHimCoin.Amount);
                break;
            case CurrencyTypes.Like:
                _parameters["resources_change_likes"] = (emojiData.ChangeHimCoin.Amount);
                break;
            default:
                break;
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);
    }

    /// <summary>
    /// Counts one sent emoji per call, whatever count is, and records the emoji's ChangeYouCoin
    /// amount without multiplying it by count.
    /// </summary>
    void IGameAnalytics.ContentSendEmoji(EmojiItem _emojiData, int count)
    {
        string scope = "content";
        string eventName = "smile_send";
        Amplitude amplitude = Amplitude.Instance;

        amplitude.addUserProperty("count_sent_smile", 1);

        Dictionary<string, object> _parameters = new Dictionary<string, object>()
        {
            { "id", _emojiData.Id },
            { "count", count },
            { "resources_change_coins", 0 },
            { "resources_change_crystals", 0 },
            { "resources_change_rubies", 0 },
            { "resources_change_likes", 0 },
        };

        switch (_emojiData.ChangeYouCoin.Currency.CurrencyType)
        {
            case CurrencyTypes.Coins:
                _parameters["resources_change_coins"] = (_emojiData.ChangeYouCoin.Amount);
                break;
            case CurrencyTypes.Crystals:
                _parameters["resources_change_crystals"] = (_emojiData.ChangeYouCoin.Amount);
                break;
            case CurrencyTypes.Diamond:
                _parameters["resources_change_rubies"] = (_emojiData.ChangeYouCoin.Amount);
                break;
            case CurrencyTypes.Like:
                _parameters["resources_change_likes"] = (_emojiData.ChangeYouCoin.Amount);
                break;
            default:
                break;
        }

        amplitude.logEvent($"[{scope}] {eventName}", _parameters);
    }

    private void OnDestroy()
    {

    }
}
