/*
 * Shows a row of quest-mission buttons that opens when an object tagged Player enters its trigger.
 * Init subscribes to mission data updates. A change only marks the view dirty while it is closed
 * and refreshes it at once while it is open. UpdateView picks each button's sprite from the
 * missions manager's active, waiting-reward and archived lists, and makes exactly one button
 * clickable. Pressing that button shows the mission info, reports analytics and joins the player
 * to the quest. Entering and leaving fire the animator triggers and the configured sounds.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
	public class QuestMissionsView : DefaultLevelObject
	{
		[SerializeField]
		private List<SpriteButton> _buttons;

		[SerializeField]
		private Sprite _buttonSpriteActive;

		[SerializeField]
		private Sprite _buttonSpriteInprogress;

		[SerializeField]
		private Sprite _buttonSpriteLocked;

		[SerializeField]
		private Sprite _buttonSpriteCompleted;

		[SerializeField]
		private Animator _buttonsAnimator;

		[SerializeField]
		private Animator _baseAnimator;

		[SerializeField]
		private AudioSource _audio;

		[SerializeField]
		private List<MissionDescription> _missionDescriptions;

		[SerializeField]
		private Sounds _onEnterSound = Sounds.none;

		[SerializeField]
		private Sounds _onStaySound = Sounds.none;

		[SerializeField]
		private Sounds _onExitSound = Sounds.none;

		private ISoundManager _soundManager;

		private IClientMissionsManager _clientMissionsManager;

		private IUIGameplayController _uiGameplayController;

		private IGameAnalytics _gameAnalytics;

		private bool _isOpen;

		/// <summary>
		/// Set when mission data changes while the view is closed, so the next Enter refreshes the
		/// buttons.
		/// </summary>
		private bool _needUpdate;

		public override void Init(IServices services)
		{
			base.Init(services);
			_soundManager = services.GetService<ISoundManager>();
			_clientMissionsManager = services.GetService<IClientMissionsManager>();
			_uiGameplayController = services.GetService<IUIGameplayController>();
			_gameAnalytics = services.GetService<IGameAnalytics>();
			_clientMissionsManager.OnUpdateMissionsData += OnUpdateMissionsData;
			// UpdateView indexes buttons by mission index and missions by button index, so the two
			// lists must match in length.
			Debug.Assert(_missionDescriptions.Count == _buttons.Count);
			_needUpdate = true;
		}

		private void OnUpdateMissionsData()
		{
			_needUpdate = true;
			if (_isOpen)
			{
				UpdateView();
			}
		}

		private void UpdateView()
		{
			// num ends as the index of the only clickable button: the last in-progress mission
			// seen, or else the first mission that is neither in progress nor finished.
			int num = -1;
			bool flag = false;
			for (int i = 0; i < _missionDescriptions.Count; i++)
			{
				SpriteButton spriteButton = _buttons[i];
				spriteButton.Data = _missionDescriptions[i];
				int missionId = _missionDescriptions[i].uniqueId;
				// For example, with states completed, in progress, untaken, untaken, the sprites
				// become completed, in progress, locked, locked and num is 1. With untaken, in
				// progress, the sprites become active, in progress and num still ends at 1.
				if (_clientMissionsManager.ActiveQuestMissions.FindIndex((Tuple<MissionDescription, MissionState> x) => x.Item1.uniqueId == missionId) >= 0)
				{
					spriteButton.iconSpriteRenderer.sprite = _buttonSpriteInprogress;
					flag = true;
					num = i;
				}
				else if (_clientMissionsManager.WaitRewardQuestMissions.FindIndex((MissionDescription x) => x.uniqueId == missionId) >= 0 || _clientMissionsManager.ArchivedQuestMissions.FindIndex((MissionDescription x) => x.uniqueId == missionId) >= 0)
				{
					spriteButton.iconSpriteRenderer.sprite = _buttonSpriteCompleted;
				}
				else if (!flag)
				{
					spriteButton.iconSpriteRenderer.sprite = _buttonSpriteActive;
					num = i;
					flag = true;
				}
				else
				{
					spriteButton.iconSpriteRenderer.sprite = _buttonSpriteLocked;
				}
			}
			for (int j = 0; j < _buttons.Count; j++)
			{
				SpriteButton spriteButton2 = _buttons[j];
				spriteButton2.Data = _missionDescriptions[j];
				if (j == num)
				{
					// Removing the listener first keeps repeated updates from stacking the same
					// listener.
					spriteButton2.m_OnClick.RemoveListener(PressButton);
					spriteButton2.m_OnClick.AddListener(PressButton);
				}
				else
				{
					spriteButton2.m_OnClick.RemoveAllListeners();
				}
			}
			_needUpdate = false;
		}

		private void OnDisable()
		{
			if (_clientMissionsManager != null)
			{
				_clientMissionsManager.OnUpdateMissionsData -= OnUpdateMissionsData;
			}
		}

		private void PressButton(GameObject obj)
		{
			SpriteButton component = obj.GetComponent<SpriteButton>();
			MissionDescription missionDescription = component.Data as MissionDescription;
			if (missionDescription != null)
			{
				_uiGameplayController.ShowMissionMoreInfo(missionDescription);
				_gameAnalytics.Screen("getting_quest", new Dictionary<string, object>
				{
					{
						"id",
						missionDescription.uniqueId
					}
				});
				// Archived quests are not taken again. Any other quest is reported to analytics
				// and the player is added to it as a quest mission.
				if (_clientMissionsManager.ArchivedQuestMissions.FindIndex((MissionDescription x) => x.uniqueId == missionDescription.uniqueId) < 0)
				{
					_gameAnalytics.MissionQuestGetting(missionDescription.uniqueId, GetUniqueId);
					_clientMissionsManager.AddPlayerToMission(missionDescription.uniqueId, MissionTypes.Quest);
				}
				else
				{
					Debug.Log("quest already completed");
				}
			}
		}

		public override void Update()
		{
		}

		private bool IsLock()
		{
			return false;
		}

		private void Enter()
		{
			if (!IsLock() && !_isOpen)
			{
				_isOpen = true;
				if (_needUpdate)
				{
					UpdateView();
				}
				if (_buttonsAnimator != null)
				{
					_buttonsAnimator.SetTrigger("Enter");
				}
				if (_baseAnimator != null)
				{
					_baseAnimator.SetTrigger("Enter");
				}
				// Both sounds need the AudioSource. The stay sound plays through it, and the enter
				// sound plays at this object's position using the source's min and max distance as
				// its range.
				if (_audio != null)
				{
					if (_onStaySound != Sounds.none)
					{
						_soundManager.Play2DSound(_audio, _onStaySound, true, 1f);
					}
					if (_onEnterSound != Sounds.none)
					{
						_soundManager.Play2DSound((Vector2)base.transform.position, _onEnterSound, new Vector2(_audio.minDistance, _audio.maxDistance), 0f, 1f);
					}
				}
			}
		}

		private void Exit()
		{
			if (_isOpen)
			{
				_isOpen = false;
				if (_buttonsAnimator != null)
				{
					_buttonsAnimator.SetTrigger("Exit");
				}
				if (_baseAnimator != null)
				{
					_baseAnimator.SetTrigger("Exit");
				}
				if (_audio != null && _onExitSound != Sounds.none)
				{
					_soundManager.Play2DSound(_audio, _onExitSound, false, 1f);
				}
			}
		}

		public void OnTriggerEnter2D(Collider2D other)
		{
			// Only colliders whose object is tagged Player open or close the view.
			if (other.gameObject.tag.Equals("Player"))
			{
				Enter();
			}
		}

		private void OnTriggerExit2D(Collider2D other)
		{
			if (other.gameObject.tag.Equals("Player"))
			{
				Exit();
			}
		}
	}
}
