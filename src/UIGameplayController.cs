using System.Collections;
using System.Linq;
using Barebones.MasterServer;
using EVLAVIK;
using Game;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// The hall's screen: starts the boxes' models with the client's services, shows the hall, and
/// opens each box with its data when a manager or a model asks for it.
/// </summary>
public class UIGameplayController : MonoBehaviour, IUIGameplayController
{
    /// <summary>
    /// The canvas of the hall's screen; its world camera is the camera that follows the player.
    /// </summary>
    public static Canvas Canvas { get; private set; }

    [SerializeField] private GameObject _fpsHolder;

    private IServices _services;
    private IClientBonusEventsManager _bonusEvents;
    private IClientMissionsManager _missions;
    private (MissionDescription mission, MissionTypes type, bool newLevel)? _completed;
    private ResetUserEndTutorial _reset;
    private Coroutine _challengeTimer;

    public bool IsSkipMission { get; set; }

    public bool ShowFPS
    {
        get => _fpsHolder.activeSelf;
        set => _fpsHolder.SetActive(value);
    }

    private void Awake()
    {
        Canvas = GetComponent<Canvas>();
    }

    public void Init(IServices services)
    {
        _services = services;
        _bonusEvents = services.GetService<IClientBonusEventsManager>();
        var models = ModelManager.Instance;
        models.GetModel<HallModel>().Init(services);
        models.GetModel<ChatBoxModel>().Init(services);
        models.GetModel<StoreUIModel>().Init(services);
        models.GetModel<LogoutBoxModel>().Init(services);
        models.GetModel<RateMeBoxModel>().Init(services);
        models.GetModel<DailyRewardsModel>().Init(services);
        models.GetModel<QuarterBonusBoxModel>().Init(services);
        models.GetModel<SlotMachineBoxModel>().Init(services);
        models.GetModel<OptionsBoxModel>().Init(services);
        // The id the options box copies: the player's account on the master, as the zone knows it.
        models.GetModel<OptionsBoxModel>().IdUser = Msf.Client.Auth.AccountInfo?.Username;

        // The slot machine's window carries its wheel.
        var slotMachineView = ViewManager.Instance.GetView<SlotMachineBoxModel>();
        if (slotMachineView.GetComponent<UIWindowsSpinDayBonus>() == null)
        {
            slotMachineView.gameObject.AddComponent<UIWindowsSpinDayBonus>().InfiniteScroll =
                slotMachineView.gameObject.AddComponent<UI_InfiniteScroll>();
        }

        services.GetService<IClientReceiver>().OnSyncInventory += ShowInventory;
        _bonusEvents.OnProfileReceived += OnBonusProfileReceived;
        _missions = services.GetService<IClientMissionsManager>();
        _missions.OnLevelUp += OnLevelUp;
        _missions.OnCampaignMissionCompleted += (id, newLevel) => ShowMissionComplete(id, MissionTypes.Campaign, newLevel);
        _missions.OnOtherMissionCompleted += (id, type) => ShowMissionComplete(id, type, false);
        _missions.OnUpdateMissionsData += ShowMissionCompleteBox;
        // After the tutorial the player arrives in the hall with the start hints still to show.
        if (ResetUserEndTutorial.ShowStartHint)
        {
            _bonusEvents.OnProfileReceived += ShowStartHint;
        }
        ViewManager.Instance.ShowView<HallModel>();
    }

    /// <summary>
    /// The hall's coins and the inventory panel: one item per slot of the local player's
    /// inventory, in slot order.
    /// </summary>
    private void ShowInventory(IPlayer player)
    {
        if (player.NetId != _services.GetService<IClientManager>().LocalPlayerNetId)
        {
            return;
        }
        var inventory = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId).Inventory;
        var hall = ModelManager.Instance.GetModel<HallModel>();
        hall.CurrencyGold = inventory.GetCurrencyCount((int)CurrencyTypes.Coins);
        hall.CurrencyCrystals = inventory.GetCurrencyCount((int)CurrencyTypes.Crystals);
        hall.CurrencyRubins = inventory.GetCurrencyCount((int)CurrencyTypes.Diamond);
        var emojiManager = _services.GetService<IEmojiManager>();
        var items = new ListModel();
        var inventoryModel = ModelManager.Instance.GetModel<InventoryModel>();
        inventoryModel.Items = items;
        foreach (var slot in inventory.GetResources<SlotInventoryResource>().OrderBy(s => s.Order))
        {
            var emoji = slot.Emoji == null ? null : emojiManager.GetEmoji(slot.Emoji.ItemId);
            items.Add(new InventoryItemModel(_services)
            {
                SlotOrder = slot.Order, Id = emoji?.Id ?? 0, IsEmpty = emoji == null, Icon = emoji?.Image, Name = emoji?.Name,
                Count = slot.Emoji?.Count ?? 0, IsInfinity = emoji != null && emoji.CountDefault == 0, Interactable = true,
                // A sync in edit mode keeps the panel in edit mode (InventoryModel.StartEditMode).
                IsEdit = inventoryModel.IsEditMode, IsShowButtonInfo = inventoryModel.IsEditMode && emoji != null
            });
        }
    }

    public void ShowStartHint()
    {
        _bonusEvents.OnProfileReceived -= ShowStartHint;
        ResetUserEndTutorial.ShowStartHint = false;
        ShowBonus(FindObjectOfType<ResetUserEndTutorial>());
    }

    /// <summary>
    /// Opens the daily bonus if its card can be taken now, else the hourly one. With a reset, its
    /// hint chain follows when the box is closed.
    /// </summary>
    public void ShowBonus(ResetUserEndTutorial reset = null)
    {
        _reset = reset;
        var daily = GetTimeBonus(TimeBonusTypes.Daily);
        if (daily != null && !daily.CollectedBonuses[daily.Position] && _bonusEvents.TimeToTakeBonus(TimeBonusTypes.Daily) == 0)
        {
            ShowDailyBonusBox();
        }
        else
        {
            ShowQuarterBonusBox();
        }
    }

    /// <summary>
    /// Closing a bonus box leads here.
    /// </summary>
    public void ShowStartRobotInfo()
    {
        if (_reset != null)
        {
            var reset = _reset;
            _reset = null;
            reset.OnHideView2();
        }
    }

    public void ShowQuarterBonusBox()
    {
        var box = ModelManager.Instance.GetModel<QuarterBonusBoxModel>();
        var wait = _bonusEvents.TimeToTakeBonus(TimeBonusTypes.Hour);
        FillBonusCards(TimeBonusTypes.Hour, box.Items, (index, current) =>
        {
            var card = new UIQuarterRewardItemModel(_services);
            card.ShowButtonPick = current && wait == 0;
            card.ShowWait = current && wait > 0;
            if (current)
            {
                card.SetTimer(wait);
            }
            return card;
        });
        ViewManager.Instance.ShowView<QuarterBonusBoxModel>();
    }

    public void ShowDailyBonusBox()
    {
        var box = ModelManager.Instance.GetModel<DailyRewardsModel>();
        FillBonusCards(TimeBonusTypes.Daily, box.Items, (index, current) => new UIDailyRewardItemModel(_services) { index = index });
        box.StartIndex = GetTimeBonus(TimeBonusTypes.Daily).Position;
        box.UpdateTimer(_bonusEvents.TimeToTakeBonus(TimeBonusTypes.Daily));
        ViewManager.Instance.ShowView<DailyRewardsModel>();
    }

    /// <summary>
    /// One card per link of the player's chain: the links taken are complete, the current one can
    /// be taken, and the next one offers a spin of the slot machine to change its reward when the
    /// chain allows it.
    /// </summary>
    private void FillBonusCards(TimeBonusTypes type, ListModel items, System.Func<int, bool, DictionaryModel> newCard)
    {
        items.Clear();
        var timeBonus = GetTimeBonus(type);
        var patterns = _services.GetService<IClientManager>().GetClientSettings.BonusEventsSettings.RandomBonusCollection.Descriptions;
        var canChange = timeBonus.Position + 1 < timeBonus.Bonuses.Count && _bonusEvents.GetNextBonusSlotMachineId(type) != 0;
        for (int i = 0; i < timeBonus.Bonuses.Count; i++)
        {
            var bonus = timeBonus.Bonuses[i];
            var reward = patterns[bonus.BonusPatternId].RewardResourceWeights[bonus.BonusIndex];
            var card = newCard(i, i == timeBonus.Position && !timeBonus.CollectedBonuses[i]);
            card.SetProperty("NameDay", (i + 1).ToString());
            card.SetProperty("ContentPathPrefabs", reward.PathPrefabsContent);
            card.SetProperty("ImagePathBg", reward.PathImageBg);
            card.SetProperty("Complate2", timeBonus.CollectedBonuses[i]);
            card.SetProperty("CurrentDay", i == timeBonus.Position);
            card.SetProperty("ShowSpinButton", canChange && i == timeBonus.Position + 1);
            if (card is UIQuarterRewardItemModel quarterCard)
            {
                quarterCard.randomBonus = bonus;
                quarterCard.timeBonusType = type;
            }
            else if (card is UIDailyRewardItemModel dailyCard)
            {
                dailyCard.randomBonus = bonus;
                dailyCard.timeBonusType = type;
            }
            items.Add(card);
        }
    }

    private TimeBonus GetTimeBonus(TimeBonusTypes type)
    {
        return _bonusEvents.GetPlayerBonusEventsProfile.TimeBonuses.Find(x => x.BonusType == (int)type);
    }

    /// <summary>
    /// An open bonus box shows the new state of its chain.
    /// </summary>
    private void OnBonusProfileReceived()
    {
        if (ViewManager.Instance.GetView<QuarterBonusBoxModel>().IsShowing())
        {
            ShowQuarterBonusBox();
        }
        if (ViewManager.Instance.GetView<DailyRewardsModel>().IsShowing())
        {
            ShowDailyBonusBox();
        }
    }

    /// <summary>
    /// A new level: the missions box shows its level-up popup with the level's reward until it is closed.
    /// </summary>
    private void OnLevelUp(int level)
    {
        var reward = LevelReward(level);
        var box = ModelManager.Instance.GetModel<MissionsBoxModel>();
        box.Level = level;
        box.RewardLevelUp = reward;
        box.LevelUp = true;
        _services.GetService<IGameAnalytics>().MissionLevelUp(reward, level);
    }

    /// <summary>
    /// The reward for the level left, as the server grants it (LevelRewards by the old level).
    /// </summary>
    private RewardData LevelReward(int level)
    {
        return _missions.CampaignDescription.LevelRewards[level - 1].LevelReward;
    }

    /// <summary>
    /// A mission done (or skipped) is reported; its box opens once the missions data is updated.
    /// </summary>
    private void ShowMissionComplete(int missionId, MissionTypes type, bool newLevel)
    {
        if (!_missions.MissionsCollection.Descriptions.TryGetValue(missionId, out var mission))
        {
            return;
        }
        var analytics = _services.GetService<IGameAnalytics>();
        switch (type)
        {
            case MissionTypes.Quest:
                analytics.MissionQuestTaskComplete(mission, IsSkipMission);
                break;
            case MissionTypes.Bosses:
                analytics.MissionQuestBossComplete(mission, IsSkipMission);
                break;
            default:
                analytics.MissionCampaignComplete(mission, mission.Level, IsSkipMission,
                    _missions.CampaignDescription.Nodes.FindIndex(n => n.MissionId == missionId));
                break;
        }
        IsSkipMission = false;
        _completed = (mission, type, newLevel);
    }

    /// <summary>
    /// The mission-complete box offers the reward, with the level-up when the mission brought a new level.
    /// </summary>
    private void ShowMissionCompleteBox()
    {
        if (_completed == null)
        {
            return;
        }
        var (mission, type, newLevel) = _completed.Value;
        _completed = null;
        var box = ModelManager.Instance.GetModel<MissionsCompleteBoxModel>();
        var level = _missions.PlayerMissionsProfile.Level;
        box.idMission = mission.uniqueId;
        box.Name = mission.MissionName;
        box.Reward = mission.CompleteReward;
        box.IsQuest = type == MissionTypes.Quest;
        box.IsBoss = type == MissionTypes.Bosses;
        box.Level = level;
        box.ProggressLevel = _missions.LevelProgress;
        box.ProggressLevelLable = $"{_missions.CompletedOnLevelCount}/{_missions.LevelMissions(level).Count}";
        box.LevelUp = newLevel;
        box.RewardLevelUp = newLevel ? LevelReward(level) : null;
        box.ShowHide = true;
        ViewManager.Instance.ShowView<MissionsCompleteBoxModel>();
    }

    public void ShowRateMe()
    {
        ViewManager.Instance.ShowView<RateMeBoxModel>();
    }

    public void ShowMissionMoreInfo(MissionDescription missionDescription)
    {
        new MissionItemModel { missionDescription = missionDescription }.OnShowMoreInfo();
    }

    public void ShowLevelInfoRobot(int level)
    {
        var box = ModelManager.Instance.GetModel<RobotInfoBoxModel>();
        box.Discription = LocalizationManager.GetTranslation("RobotInfo/Level" + level);
        box.ShowHide = true;
        ViewManager.Instance.ShowView<RobotInfoBoxModel>();
    }

    public void ShowTutorialBox(int screen, bool showAllButton)
    {
        var box = ModelManager.Instance.GetModel<TutorialBoxModel>();
        box.Screen = screen;
        box.ShowHideButons = showAllButton;
        box.ShowHide = true;
        ViewManager.Instance.ShowView<TutorialBoxModel>();
    }

    public void ShowRewardVideoBox(RewardData rewardData, RewardVideoDescription data)
    {
        var box = ModelManager.Instance.GetModel<RewardVideoBoxModel>();
        box.data = data;
        box.Reward = string.Concat(rewardData.Coins.Select(c => $"{c.count}<sprite=\"{c.coins.TextTagName}\" index=0>")
            .Concat(rewardData.Emojis.Select(e => $"{e.count}<sprite=\"{e.emoji.TextTagName}\" index=0>")));
        box.ShowHide = true;
        ViewManager.Instance.ShowView<RewardVideoBoxModel>();
    }

    public void ShowChallengeWindow(bool _active)
    {
        var hall = ModelManager.Instance.GetModel<HallModel>();
        if (_active)
        {
            hall.ShowChallenge();
        }
        else
        {
            hall.HideChallenge();
        }
    }

    /// <summary>
    /// State 0 starts a challenge: its window opens with nothing done yet and its time counts
    /// down. Any other state ends it.
    /// </summary>
    public void ChallengeInfo(int state, int challengeId, uint completedPlayerId)
    {
        var hall = ModelManager.Instance.GetModel<HallModel>();
        if (_challengeTimer != null)
        {
            StopCoroutine(_challengeTimer);
            _challengeTimer = null;
        }
        if (state == 0)
        {
            var description = _services.GetService<IChallengesPool>().GetDescriptionById(challengeId);
            UpdateChallengeWindow(description, new bool[TargetIcons(description).Length]);
            _challengeTimer = StartCoroutine(ChallengeTimer(hall, description.Duration));
            return;
        }
        hall.HideChallenge();
        hall.ShowHideButonChallenge = false;
    }

    private IEnumerator ChallengeTimer(HallModel hall, float duration)
    {
        for (var time = duration; time > 0; time--)
        {
            hall.UpdateTimer(time);
            yield return new WaitForSeconds(1f);
        }
        hall.UpdateTimer(0);
    }

    /// <summary>
    /// data is the challenge analyzer's result: one done flag per target.
    /// </summary>
    public void UpdateChallengeWindow(ChallengeDescription challengeDescription, object data)
    {
        var done = (bool[])data;
        var hall = ModelManager.Instance.GetModel<HallModel>();
        var term = LocalizationManager.GetTranslation(challengeDescription.ChallengeInfo.mTerm);
        var coins = challengeDescription.ChallengeReward.Coins.FirstOrDefault();
        var currency = coins?.coins;
        var count = coins?.count ?? 0;
        var icons = TargetIcons(challengeDescription);
        switch (challengeDescription.ChallengeType)
        {
            case ChallengeTypes.GiveSmile:
                hall.ShowChallengeGiveSmile(term, challengeDescription.PlayersCount, count, currency?.TextTagName, currency?.TextColor.ColorToHex(),
                    icons, challengeDescription.TargetObjectsIds.Select(t => (t.Result as Object)?.name).ToArray(), done);
                break;
            case ChallengeTypes.CheckinSeries:
                hall.ShowChallengeCheckin(term, challengeDescription.PlayersCount, count, currency?.TextTagName, currency?.TextColor.ColorToHex(), icons, done);
                break;
            default:
                hall.ShowChallengeMinute(term, count, currency, icons);
                break;
        }
    }

    private static string[] TargetIcons(ChallengeDescription challengeDescription)
    {
        return challengeDescription.ChallengeType == ChallengeTypes.CheckinSeries
            ? challengeDescription.CheckinDescriptions.Select(c => c.IconUI).ToArray()
            : challengeDescription.SmileIds.Select(e => e.Image).ToArray();
    }

    public void BlockSpriteButtons(bool active)
    {
        foreach (var button in FindObjectsOfType<SpriteButton>())
        {
            button.enabled = !active;
        }
    }
}
