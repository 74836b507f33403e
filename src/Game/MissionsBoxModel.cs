/*
 * Backs the missions window with bindable properties kept through DictionaryModel's
 * GetProperty/SetProperty. It rebuilds lists of MissionItemModel whenever a tab flag is switched
 * on: setting IsShowTabQuest, IsShowTabBoss or one of the archive flags to true calls a builder.
 * Each builder reads collections from the missions manager, fills a fresh ListModel and reports a
 * screen name to analytics. Every builder turns a localized description into display text by
 * replacing numbered {[ACTIONn]} and {[TARGETn]} placeholders with coloured "current/required"
 * spans. The constructor locates the services, creates MainItem, switches on the campaign archive
 * tab and subscribes to the manager's update event so that an open quest tab gets refreshed.
 */
using I2.Loc;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using EVLAVIK;

namespace Game
{
    public class MissionsBoxModel : DictionaryModel
    {
        private float _maxwidthLevel;
        private IClientMissionsManager _clientMissionsManager;
        private IServices _services;

        /// <summary>
        /// Finds the scene's Services component and resolves the missions manager from it; every
        /// builder relies on _services and _clientMissionsManager being set here. MissionTabArchive
        /// is set after MainItem is created, so its setter runs OpenAchivesMission(0), which
        /// returns at once unless the missions view is already showing.
        /// </summary>
        public MissionsBoxModel()
        {
            var services = GameObject.FindObjectOfType<Services>();
            if (services != null)
            {
                _services = services.GetComponent<IServices>();
            }
            else
            {
                Debug.Log("MissionsBoxModel no finde Services");
            }

            _clientMissionsManager = _services.GetService<IClientMissionsManager>();
            MainItem = new MissionItemModel(new Vector2(1277, 704));
            MissionTabArchive = true;
            // The handler stays attached for the model's lifetime, because nothing in this class
            // removes it.
            _clientMissionsManager.OnUpdateMissionsData += UpdateMissionsDataMission;
        }

        /// <summary>
        /// Runs on each missions-data update from the manager. It rebuilds the quest list only when
        /// the missions view exists and is showing, and only when the model registered with
        /// ModelManager, not necessarily this instance, has its quest tab flag set.
        /// </summary>
        private void UpdateMissionsDataMission()
        {
            var view = Singleton<ViewManager>.Instance.GetView<MissionsBoxModel>();
            if (view != null && view.IsShowing())
            {
                if (Singleton<ModelManager>.Instance.GetModel<MissionsBoxModel>().IsShowTabQuest)
                {
                    OpenTabQuest();
                }
            }
        }
        /// <summary>
        /// Each property stores its value under a string key through DictionaryModel; the key
        /// string, not the property name, is what GetProperty and SetProperty match on.
        /// </summary>
        public bool LevelUp
        {
            get { return GetProperty<bool>("LevelUp"); }
            set { SetProperty("LevelUp",value); }
        }
        public int Level
        {
            get { return GetProperty<int>("Level"); }
            set { SetProperty("Level", value); }
        }
        public string ProggressLevelLable
        {
            get { return GetProperty<string>("ProggressLevelLable"); }
            set { SetProperty("ProggressLevelLable", value); }
        }
        public float ProggressLevel
        {
            get { return GetProperty<float>("ProggressLevel"); }
            set { SetProperty("ProggressLevel", value); }
        }
        public float ProggressMissions
        {
            get { return GetProperty<float>("ProggressMissions"); }
            set { SetProperty("ProggressMissions", value); }
        }
        public MissionItemModel MainItem
        {
            get { return GetProperty<MissionItemModel>("MainItem"); }
            set { SetProperty("MainItem", value); }
        }
        public int PercentProgressMissions
        {
            get { return GetProperty<int>("PercentProgressMissions"); }
            set { SetProperty("PercentProgressMissions", value); }
        }
        public bool Topical
        {
            get { return GetProperty<bool>("Topical"); }
            set { SetProperty("Topical", value); }
        }
        public bool IsShowTabMission
        {
            get { return GetProperty<bool>("IsShowTabMission"); }
            set { SetProperty("IsShowTabMission", value); }
        }
        public ListModel MissionItems
        {
            get { return GetProperty<ListModel>("MissionItems"); }
            set { SetProperty("MissionItems", value); }
        }
        /// <summary>
        /// Setting true stores the flag and then rebuilds QuestItems; setting false only stores it,
        /// so the last built list stays in place.
        /// </summary>
        public bool IsShowTabQuest
        {
            get { return GetProperty<bool>("IsShowTabQuest"); }
            set
            {
                SetProperty("IsShowTabQuest", value);
                 
                if (value)
                {
                    OpenTabQuest();
                }
            }
        }
        /// <summary>
        /// Builds QuestItems in two passes. The first pass covers missions waiting for a reward
        /// pickup, flagged WaitReward with no skip button; the second covers active quests with
        /// live progress. The old list is cleared before a new ListModel replaces it, so anything
        /// still holding the previous list sees it empty.
        /// </summary>
        void OpenTabQuest()
        {
            
            if (QuestItems != null)
            {
                QuestItems.Clear();
            }
            QuestItems = new ListModel();
            // A waiting mission has all its actions done, so each placeholder shows Count on both
            // sides: an action with Count 5 turns {[ACTION1]} into 5/5.
            foreach (var owq in _clientMissionsManager.WaitRewardQuestMissions)
            {
                var disc = LocalizationManager.GetTranslation(owq.Description.mTerm);
                int count = 1;
                MissionItemModel m;

                foreach (var action in owq.MissionPlayerActions)
                {
                    var s = string.Format(" <color=#9DFEFE>{0}/{1}</color>", action.Count, action.Count);
                    // Placeholders are numbered from 1 in the order of MissionPlayerActions. A
                    // placeholder with no matching action stays in the text unchanged, and an
                    // action with no placeholder changes nothing.
                    disc = disc.Replace("{[ACTION" + count + "]}", s);
                    count++;
                }
                m = new MissionItemModel();
                m.ImageAvatarCharacter = owq.IconCharacterItem;
                m.missionDescription = owq;
                m.WaitReward = true;
                m.Level = owq.Level;
                m.EnableSkipButton = false;
                m.Discription = disc;
                m.Reward = owq.CompleteReward;
                m.Name = owq.MissionName;
                m.Price = owq.SkipPrice;
                this.QuestItems.Add(m);
            }
            // Each active entry pairs the mission description (Item1) with its progress record
            // (Item2).
            foreach (var aqs in _clientMissionsManager.ActiveQuestMissions)
            {
                var q = new MissionItemModel();
                q.Name = aqs.Item1.MissionName;
                q.Reward = aqs.Item1.CompleteReward;
                q.Price = aqs.Item1.SkipPrice;
                // The skip button is offered only when SkipPrice has at least one element; an
                // empty price array disables it.
                q.EnableSkipButton = aqs.Item1.SkipPrice.Length == 0 ? false : true;
                q.missionDescription = aqs.Item1;
                q.ImageAvatarCharacter = aqs.Item1.IconCharacterItem;
                var discription = LocalizationManager.GetTranslation(aqs.Item1.Description.mTerm);

                string ss = string.Format(" <color=#9DFEFE>{0}/{1}</color>", 0, 0);

                int count = 1;
                // Progress entries fill {[ACTIONn]} in order; for example, CurrentCount 2 and
                // DesiredCount 7 give 2/7.
                foreach (var action in aqs.Item2.Progress)
                {
                    ss = string.Format(" <color=#9DFEFE>{0}/{1}</color>", action.CurrentCount, action.DesiredCount);
                    discription = discription.Replace("{[ACTION" + count + "]}", ss);
                    count++;
                }

                // The local player's profile, looked up by the player's NetId, supplies the
                // inventory counts for resource targets.
                var playerInventory = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;


                count = 1;
                foreach (var action in aqs.Item1.MissionTargetResources)
                {
                    // Each target pairs a resource identifier (x) with a required amount (y). An
                    // inventory count of -1 is shown as 0, so a target needing 10 of an absent
                    // resource reads 0/10.
                    int c = playerInventory.GetResourceCount(action.x);
                    if (c == -1) c = 0;
                    ss = string.Format(" <color=#9DFEFE>{0}/{1}</color>", c, action.y);
                    discription = discription.Replace("{[TARGET" + count + "]}", ss);
                    count++;
                }
                q.Discription = discription;


                this.QuestItems.Add(q);
            }

            _services.GetService<IGameAnalytics>().Screen("quest_task");
        }

        /// <summary>
        /// Builds BossItems from the active boss missions sorted ascending by SortIndex. It fills
        /// placeholders the same way as for active quests and also builds a row of emoji sprite
        /// tags. Like the quest builder, it clears the old list before replacing it.
        /// </summary>
        void OpenTabBoss()
        {
            if (BossItems != null)
            {
                BossItems.Clear();
            }
            BossItems = new ListModel();
            foreach (var aqs in _clientMissionsManager.ActiveBossMissions.OrderBy(o=>o.Item1.SortIndex).ToList())
            {
                var q = new MissionItemModel();
                q.Name = aqs.Item1.MissionName;
                q.Reward = aqs.Item1.CompleteReward;
                q.Price = aqs.Item1.SkipPrice;
                q.EnableSkipButton = aqs.Item1.SkipPrice.Length == 0 ? false : true;
                q.ImageAvatarCharacter = aqs.Item1.IconCharacterItem;
                q.missionDescription = aqs.Item1;


                string ss = "";

                // Appends one sprite tag per emoji in list order; with no emojis, EmojiBoss is an
                // empty string.
                foreach (EmojiItem emojiItem in aqs.Item1.MissionEmojies)
                {
                    ss += string.Format("<sprite=\"{0}\" index=0>", emojiItem.TextTagName);
                }
                q.EmojiBoss = ss;

                var discription = LocalizationManager.GetTranslation(aqs.Item1.Description.mTerm);

                ss = string.Format(" <color=#9DFEFE>{0}/{1}</color>", 0, 0);

                int count = 1;
                foreach (var action in aqs.Item2.Progress)
                {
                    ss = string.Format(" <color=#9DFEFE>{0}/{1}</color>", action.CurrentCount, action.DesiredCount);
                    discription = discription.Replace("{[ACTION" + count + "]}", ss);
                    count++;
                }

                var playerInventory = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;


                count = 1;
                foreach (var action in aqs.Item1.MissionTargetResources)
                {
                    int c = playerInventory.GetResourceCount(action.x);
                    if (c == -1) c = 0;
                    ss = string.Format(" <color=#9DFEFE>{0}/{1}</color>", c, action.y);
                    discription = discription.Replace("{[TARGET" + count + "]}", ss);
                    count++;
                }
                q.Discription = discription;


                this.BossItems.Add(q);
            }
            _services.GetService<IGameAnalytics>().Screen("quest_boss");
        }
        public ListModel QuestItems
        {
            get { return GetProperty<ListModel>("QuestItems"); }
            set { SetProperty("QuestItems", value); }
        }
        /// <summary>
        /// As with IsShowTabQuest, only a true value triggers a rebuild.
        /// </summary>
        public bool IsShowTabBoss
        {
            get { return GetProperty<bool>("IsShowTabBoss"); }
            set { SetProperty("IsShowTabBoss", value);
                if (value) OpenTabBoss();
            }
        }
        public ListModel BossItems
        {
            get { return GetProperty<ListModel>("BossItems"); }
            set { SetProperty("BossItems", value); }
        }
        /// <summary>
        /// Each of the three archive flags rebuilds ArchiveItems for its own type when set to true:
        /// 0 is campaign, 1 is quest and 2 is boss. OpenAchivesMission checks the matching flag
        /// again, so a call for a tab that is switched off changes nothing.
        /// </summary>
        public bool MissionTabArchive
        {
            get { return GetProperty<bool>("MissionTabArchive"); }
            set
            {
                SetProperty("MissionTabArchive", value);

                if (value) OpenAchivesMission(0);
            }
        }
        public bool QuestTabArchive
        {
            get { return GetProperty<bool>("QuestTabArchive"); }
            set
            {
                SetProperty("QuestTabArchive", value);

                if (value) OpenAchivesMission(1);
            }
        }
        public bool BossTabArchive
        {
            get { return GetProperty<bool>("BossTabArchive"); }
            set
            {
                SetProperty("BossTabArchive", value);

                if (value) OpenAchivesMission(2);
            }
        }

        /// <summary>
        /// Unlike the other tab flags, this setter calls OpenAchivesMission(0) on both true and
        /// false. The campaign archive is therefore rebuilt whenever MissionTabArchive is on.
        /// </summary>
        public bool IsShowTabArchive
        {
            get { return GetProperty<bool>("IsShowTabArchive"); }
            set
            {
                SetProperty("IsShowTabArchive", value);
                OpenAchivesMission(0);
            }
        }
        public ListModel ArchiveItems
        {
            get { return GetProperty<ListModel>("ArchiveItems"); }
            set { SetProperty("ArchiveItems", value); }
        }
        public bool ShowHide
        {
            get { return GetProperty<bool>("ShowHide"); }
            set { SetProperty("ShowHide", value); }
        }
        public RewardData RewardLevelUp
        {
            get { return GetProperty<RewardData>("RewardLevelUp"); }
            set { SetProperty("RewardLevelUp", value); }
        }
        public void HideLevelUpPopUp()
        {
            LevelUp = false;
        }
        /// <summary>
        /// Attaches OnHide to the view's onDisableEvent before hiding the view, and OnHide then
        /// detaches itself. LevelUp is cleared before the hide and ShowHide after it.
        /// </summary>
        public void Hide()
        {
            LevelUp = false;
            Singleton<ViewManager>.Instance.GetView<MissionsBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHide;

            Singleton<ViewManager>.Instance.HideView<MissionsBoxModel>();

            ShowHide = false;
        }
        /// <summary>
        /// Only removes itself from the event, so repeated Hide calls do not pile up subscriptions.
        /// </summary>
        public void OnHide()
        {
            Singleton<ViewManager>.Instance.GetView<MissionsBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHide;
        }
        /// <summary>
        /// Rebuilds ArchiveItems only while the missions view exists and is showing. Type 0 reads
        /// archived campaign missions, but only when a player missions profile is loaded; type 1
        /// reads archived quests and type 2 archived boss missions. Each type returns without
        /// changes when its tab flag is off. Any other type keeps the empty list and produces an
        /// empty ArchiveItems.
        /// </summary>
        public void OpenAchivesMission(int type)
        {
            if (Singleton<ViewManager>.Instance.GetView<MissionsBoxModel>() == null) return;
            if(Singleton<ViewManager>.Instance.GetView<MissionsBoxModel>().IsShowing()==false) return;
            Debug.Log("OpenAchivesMission");
            if (_clientMissionsManager.PlayerMissionsProfile != null)
            {
                Debug.Log(_clientMissionsManager.ArchivedCampaignMissions.Count + "  " + _clientMissionsManager.ArchivedQuestMissions.Count);
            }

            var missionDescriptions = new System.Collections.Generic.List<MissionDescription>();
            // The source list is picked before the flag check, but an early return leaves
            // ArchiveItems as it was.
            if (type == 0)
            {
                if (_clientMissionsManager.PlayerMissionsProfile != null)
                {
                    missionDescriptions = _clientMissionsManager.ArchivedCampaignMissions;
                }
                if (!MissionTabArchive)
                {
                    return;
                }
            }
            else if (type == 1)
            {
                missionDescriptions = _clientMissionsManager.ArchivedQuestMissions;
                if (!QuestTabArchive)
                {
                    return;
                }
            }
            else if (type == 2)
            {
                missionDescriptions = _clientMissionsManager.ArchivedBossMissions;
                if (!BossTabArchive)
                {
                    return;
                }
            }

            Debug.Log(type + "   " + QuestTabArchive.ToString());
            // Here a new list replaces the old one without clearing it first, unlike the quest and
            // boss builders.
            ArchiveItems = new ListModel();
            foreach (var amd in missionDescriptions)
            {
                var discription = LocalizationManager.GetTranslation(amd.Description.mTerm);

                int count = 1;
                // Archived missions are finished, so actions show Count/Count and targets show the
                // required amount on both sides; for example, a target with y 3 gives 3/3, and the
                // inventory is not consulted.
                foreach (var action in amd.MissionPlayerActions)
                {
                    var s = string.Format(" <color=#9DFEFE>{0}/{1}</color>", action.Count, action.Count);
                    discription = discription.Replace("{[ACTION" + count + "]}", s);
                    count++;
                }
                count = 1;
                foreach (var action in amd.MissionTargetResources)
                {
                    string s = string.Format(" <color=#9DFEFE>{0}/{1}</color>", action.y, action.y);
                    discription = discription.Replace("{[TARGET" + count + "]}", s);
                    count++;
                }

                var m = new MissionItemModel();
                m.ImageAvatarCharacter = amd.IconCharacterItem;

                var emoji = "";

                // Builds the same sprite tag row as boss items, for every archive type.
                foreach (EmojiItem emojiItem in amd.MissionEmojies)
                {
                    emoji += string.Format("<sprite=\"{0}\" index=0>", emojiItem.TextTagName);
                }
                m.EmojiBoss = emoji;


                m.missionDescription = amd;
                // Marked Archive with the skip button off. Level is copied here as for waiting
                // quests, while active quest and boss items leave it unset.
                m.Archive = true;
                m.Level = amd.Level;
                m.EnableSkipButton = false;
                m.Discription = discription;
                m.Reward = amd.CompleteReward;
                m.Name = amd.MissionName;
                m.Price = amd.SkipPrice;
                ArchiveItems.Add(m);
            }
            _services.GetService<IGameAnalytics>().Screen("quest_archive");
        }
    }
}
