/*
 * Backs the mission-complete popup, with bindable properties for the mission's name, reward, level
 * progress and quest/boss flags. It also provides the actions that close the popup and collect the
 * reward. The constructor resolves the gameplay UI controller and the missions manager from the
 * scene's Services. The caller must set idMission before OnPickUpReward, which hides the popup and
 * asks the manager for that mission's reward.
 */
using Barebones.MasterServer;
using Mirror;
using UnityEngine;
using EVLAVIK;

namespace Game
{
    public class MissionsCompleteBoxModel : DictionaryModel
    {
        private IClientMissionsManager _clientMissionsManager;
        private IUIGameplayController _uiGameplayController;

        private IServices _services;
        /// <summary>
        /// Identifier passed to TryGetReward. It is a plain field, not a DictionaryModel property,
        /// so changing it sends no property update.
        /// </summary>
        public int idMission;
        public MissionsCompleteBoxModel()
        {
            var services = GameObject.FindObjectOfType<Services>();
            if (services != null)
            {
                _services = services.GetComponent<IServices>();
            }
            else
            {
                Debug.Log("MissionsCompleteBoxModel no finde Services");
            }
            _uiGameplayController = _services.GetService<IUIGameplayController>();
            _clientMissionsManager = _services.GetService<IClientMissionsManager>();
        }
        public string Name
        {
            get { return GetProperty<string>("Name"); }
            set { SetProperty("Name", value); }
        }
        public string MTermLableType
        {
            get { return GetProperty<string>("MTermLableType"); }
            set { SetProperty("MTermLableType", value); }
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
        /// <summary>
        /// Subscribes OnHideView to the view's onDisableEvent and then hides the view. OnHideView
        /// removes that subscription, so repeated hides do not stack handlers.
        /// </summary>
        public void Hide()
        {
            ShowHide = false;
            Singleton<ViewManager>.Instance.GetView<MissionsCompleteBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHideView;

            Singleton<ViewManager>.Instance.HideView<MissionsCompleteBoxModel>();
        }
        public void OnHideView()
        {
            Singleton<ViewManager>.Instance.GetView<MissionsCompleteBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHideView;
        }
        public bool IsDone
        {
            get { return GetProperty<bool>("IsDone"); }
            set { SetProperty("IsDone", value); }
        }
        
        public RewardData Reward
        {
            get { return GetProperty<RewardData>("Reward"); }
            set { SetProperty("Reward", value); }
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
        public bool LevelUp
        {
            get { return GetProperty<bool>("LevelUp"); }
            set { SetProperty("LevelUp", value); }
        }
        public bool IsQuest
        {
            get { return GetProperty<bool>("IsQuest"); }
            set { SetProperty("IsQuest", value); }
        }
        public bool IsBoss
        {
            get { return GetProperty<bool>("IsBoss"); }
            set { SetProperty("IsBoss", value); }
        }
        /// <summary>
        /// Hides the popup first and then requests the reward; nothing here waits for the request
        /// to finish.
        /// </summary>
        public void OnPickUpReward()
        {
            Hide();
            _clientMissionsManager.TryGetReward(idMission);
        }
        
    }
}
