/*
 * Runs the speaker's emoji quests and gates the DJ quest on them. StartIceQuest begins the ice
 * quest. Completing it rewards the winner and starts the DJ quest, while running late switches to
 * the repair quest and marks the speaker broken until the repair completes and restarts the DJ
 * quest. Each accepted emoji also grants its sender an instant reward, and state goes to clients
 * as a DjQuest.DjDto.
 */
using MessagePack;
using UnityEngine;

namespace Game
{
	public class SpeakerQuest : QuestObject
	{
		#region private fields
		[SerializeField]
		private EmojiQuest _questIce;
		[SerializeField]
		private EmojiQuest _questRepair;
		[SerializeField]
		private DjQuest _djQuest;

		private IEmojiQuest _currentQuest;
		private IServerTransmitter _serverTransmitter;
		private IPlayerActionsManager _playerActionsManager;
		private IEmojiQuest _changeMusicQuest;
		private IGameAnalytics _gameAnalytics;

		private bool _broken;

		#endregion
		#region methods
		public override void Init(IServices services)
		{
			base.Init(services);
			OnSmile += SmileReceived;
			_serverTransmitter = services.GetService<IServerTransmitter>();
			_playerActionsManager = services.GetService<IPlayerActionsManager>();
			_gameAnalytics = services.GetService<IGameAnalytics>();
		}

		public void StartIceQuest()
		{
			_currentQuest = _questIce;
			_currentQuest.Init();
			_currentQuest.OnComplete += OnCompleteIceQuest;
			_currentQuest.OnLate += OnIceLate;
			SendData();
		}

		private void OnCompleteIceQuest()
		{
			EnrollRewards();
			_currentQuest.OnComplete -= OnCompleteIceQuest;
			_currentQuest.OnLate -= OnIceLate;
			SendData();
			_djQuest.StartDjQuest();
			_gameAnalytics.OnCompleteQuest("CoolTheSpeaker");
		}

		private void OnIceLate()
		{
			// Both ice handlers are removed before the switch, so the ice quest no longer drives
			// this object; only completion is watched on the repair quest.
			_currentQuest.OnComplete -= OnCompleteIceQuest;
			_currentQuest.OnLate -= OnIceLate;
			_currentQuest = _questRepair;
			_currentQuest.Init();
			_currentQuest.OnComplete += OnCompleteRepair;
			_broken = true;
			_djQuest.SetBroken(true);
			SendData();
		}

		private void OnCompleteRepair()
		{
			EnrollRewards();
			_currentQuest.OnComplete -= OnCompleteRepair;
			_djQuest.StartDjQuest();
			_broken = false;
			_djQuest.SetBroken(false);
			// SendData follows the flag reset, so clients receive the current track instead of -1.
			SendData();
			_gameAnalytics.OnCompleteQuest("RepairTheSpeaker");
		}

		private void EnrollRewards()
		{
			// A null key means no winning player, so nothing is enrolled or recorded as a quest
			// win.
			var playerReward = _currentQuest.GetFinishReward();
			if (playerReward.Key != null)
			{
				_playerActionsManager.EnrolReward(playerReward.Key, playerReward.Value);
				var action = new PlayerActionQuestWin() {QuestId = this.Id};
				_playerActionsManager.AddPlayerAction(action, playerReward.Key);
			}
		}

		private void SmileReceived(int smileId, INetworkObject sender)
		{
			// Smiles that arrive before StartIceQuest are ignored.
			if (_currentQuest == null)
				return;
			var player = sender as IPlayer;
			Debug.Assert(player != null);
			if (_currentQuest.TryAddEmoji(smileId, player))
			{
				SendData();
				_playerActionsManager.EnrolReward(player, _currentQuest.GetInstantReward());
			}
		}

		private void SendData()
		{
			if (_currentQuest == null)
				return;
			// CurrentQuest is 0 once the current quest reports completed, otherwise 1 for ice and
			// 2 for repair; NextTrack is -1 while broken.
			var data = new DjQuest.DjDto()
			{
				Count = _currentQuest.CountRemain,
				CurrentQuest = _currentQuest.IsCompleted ? 0 : _currentQuest == _questIce ? 1 : 2,
				RemainingTime = _currentQuest.RemainingTime,
				NextTrack = _broken ? -1 : _djQuest.GetCurrentTrack(),
				EmojiNeedId = _currentQuest.EmojiId
			};
			
			var data1 = MessagePackSerializer.Serialize(data);
			_serverTransmitter.SendActionObject(Id, data1);
		}

		public override void RequestData()
		{
			SendData();
		}
		#endregion
	}
}
