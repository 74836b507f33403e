/*
 * Runs an endless cycle of emoji quests on one action object. Each quest ends by completion or
 * lateness, and after a random pause the next one starts. Every _countToSleep-th quest is the last
 * array entry, and the others are picked by index. State changes are serialized and sent to
 * clients under this object's Id.
 */
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

namespace Game
{
	public class SmokerQuest : QuestObject
	{
		#region private fields
		[SerializeField] private EmojiQuest[] _giveQuests;
		[SerializeField] private int _countToSleep;
		[SerializeField] private Vector2 _questsInterval;
		private IEmojiQuest _currentQuest;
		private IServerTransmitter _serverTransmitter;
		private IPlayerActionsManager _playerActionsManager;
		private int _count;
		private	int _currentQuestIndex;
		private bool _waiting;
		#endregion
		#region methods
		public override void Init(IServices services)
		{
			base.Init(services);
			_serverTransmitter = services.GetService<IServerTransmitter>();
			_playerActionsManager = services.GetService<IPlayerActionsManager>();
			OnSmile += SmileReceived;
			GetRandomQuest();
		}

		private void GetRandomQuest()
		{
			// With _countToSleep 3 the order is random, random, last; the counter then resets to 0
			// and the cycle repeats.
			_count++;
			if (_currentQuest != null)
			{
				_currentQuest.OnComplete -= OnCompleteQuest;
				_currentQuest.OnLate -= OnLateQuest;
				// The previous quest's handlers are removed before its reset, so it no longer
				// drives this object.
				_currentQuest.Reset();
			}

			if (_count >= _countToSleep)
			{
				_currentQuest = _giveQuests[_giveQuests.Length - 1];
				_currentQuest.OnComplete += OnCompleteQuest;
				_currentQuest.OnLate += OnLateQuest;
				_currentQuest.Init();
				SendData();
				_count = 0;
			}
			else
			{
				_currentQuestIndex = MathExtension.AnotherRandom(_giveQuests.Length - 1, _currentQuestIndex);
				_currentQuest = _giveQuests[_currentQuestIndex];
				_currentQuest.OnComplete += OnCompleteQuest;
				_currentQuest.OnLate += OnLateQuest;
				_currentQuest.Init();
				SendData();
			}
		}

		private void OnLateQuest()
		{
			StartCoroutine(WaitAndRunNextQuest());
		}

		private void OnCompleteQuest()
		{
			EnrollRewards();
			StartCoroutine(WaitAndRunNextQuest());
		}

		private IEnumerator WaitAndRunNextQuest()
		{
			_waiting = true;
			SendData();
			// Random.Range on floats picks a pause between x and y seconds inclusive, and _waiting
			// stays true for that pause.
			var time = Random.Range(_questsInterval.x, _questsInterval.y);
			yield return new WaitForSeconds(time);
			_waiting = false;
			GetRandomQuest();
		}

		private void EnrollRewards()
		{
			var playerReward = _currentQuest.GetFinishReward();
			// A null key means no winning player, so nothing is enrolled or recorded.
			if (playerReward.Key != null)
			{
				_playerActionsManager.EnrolReward(playerReward.Key, playerReward.Value);
				var action = new PlayerActionQuestWin() {QuestId = this.Id};
				_playerActionsManager.AddPlayerAction(action, playerReward.Key);
			}

		}

		private void SmileReceived(int smileId, INetworkObject sender)
		{
			var player = sender as IPlayer;
			Debug.Assert(player != null);
			// Clients are updated only when the quest accepts the emoji.
			if (_currentQuest.TryAddEmoji(smileId, player))
			{
				SendData();
			}
		}

		private void SendData()
		{
			var data = new SmokerDTO()
			{
				CurrentState = _currentQuest == _giveQuests[_giveQuests.Length - 1] ? 1 : _waiting ? 2 : 0,
				RemainingTime = _currentQuest.RemainingTime,
				Count = _currentQuest.CountRemain,
				EmojiNeedId = _currentQuest.EmojiId
			};
			
			var data1 = MessagePackSerializer.Serialize(data);
			_serverTransmitter.SendActionObject(Id, data1);
		}

		public override void RequestData()
		{
			SendData();
		}

		/// <summary>
		/// MessagePack keys fix the field order on the wire, so clients must decode the same
		/// indices.
		/// </summary>
		[MessagePackObject]
		public class SmokerDTO
		{
			[Key(0)] public int CurrentState;
			[Key(1)] public float RemainingTime;
			[Key(2)] public int Count;
			[Key(3)] public int EmojiNeedId;
		}
		#endregion
	}
}
