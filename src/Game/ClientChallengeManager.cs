/*
 * Drives the client side of timed challenges from server state messages. State 0 looks up the
 * description and begins: it subscribes to checkin and smile events, picks and prepares the
 * analyzer for the challenge type, plays a sound, schedules the window to hide and fades the music
 * in. While the challenge runs, each event is fed to the analyzer, and a result whose hash has
 * changed updates the challenge window and schedules a short-delay hide. States 1 and 2 stop the
 * challenge, and state 2 also plays a win sound at the winner's position. Init has to run before
 * any state message arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Game
{
	public class ClientChallengeManager : MonoBehaviour, IClientChallengeManager
	{
		[SerializeField]
		private AudioSource _challengeMusic;

		private IServices _services;

		private IChallengesPool _challengesPool;

		private IUIGameplayController _uiGameplayController;

		private IClientManager _clientManager;

		private ICheckinsController _checkinsController;

		private ISoundManager _soundManager;

		private ILevelObjectsManager _levelObjectsManager;

		private IClientChallengeAnalyzer _currentAnalyzer;

		private ITutorialManager _tutorialManager;

		private ChallengeDescription _currentChallengeDescription;

		private Tweener _challengeMusicTween;

		private bool _onChallenge;

		/// <summary>
		/// The setter acts only on a change, so handlers are attached once when a challenge begins
		/// and detached once when it ends.
		/// </summary>
		private bool OnChallenge
		{
			get
			{
				return _onChallenge;
			}
			set
			{
				if (_onChallenge != value)
				{
					_onChallenge = value;
					if (_onChallenge)
					{
						Subscribe();
					}
					else
					{
						Unsubscribe();
					}
				}
			}
		}

		private int _lastDataHash = 0;

		private Dictionary<ChallengeTypes, IClientChallengeAnalyzer> _analyzers;

		private void Subscribe()
		{
			_checkinsController.OnCheckin += Checkin;
			_levelObjectsManager.OnReceiveSmile += ReceiveSmile;
		}

		private void Unsubscribe()
		{
			// The null checks let OnDisable run before Init has fetched these services.
			if (_checkinsController != null)
			{
				_checkinsController.OnCheckin -= Checkin;
			}
			if (_levelObjectsManager != null)
			{
				_levelObjectsManager.OnReceiveSmile -= ReceiveSmile;
			}
		}

		private void OnDisable()
		{
			Unsubscribe();
		}

		void IClientChallengeManager.Init(IServices services)
		{
			_services = services;
			_challengesPool = _services.GetService<IChallengesPool>();
			_uiGameplayController = _services.GetService<IUIGameplayController>();
			_clientManager = _services.GetService<IClientManager>();
			_soundManager = _services.GetService<ISoundManager>();
			_checkinsController = _services.GetService<ICheckinsController>();
			_levelObjectsManager = _services.GetService<ILevelObjectsManager>();
			_analyzers = new Dictionary<ChallengeTypes, IClientChallengeAnalyzer>
			{
				{
					ChallengeTypes.GiveSmile,
					new ClientGiveSmileChallengeAnalyzer(new ClientChallengeAnalyzerDataTypes[1] { ClientChallengeAnalyzerDataTypes.SmileAndObject })
				},
				{
					ChallengeTypes.CheckinSeries,
					new ClientCheckinChallengeAnalyzer(new ClientChallengeAnalyzerDataTypes[1])
				}
			};
		}

		private void BeginChallenge()
		{
			OnChallenge = true;
			if (_analyzers.TryGetValue(_currentChallengeDescription.ChallengeType, out var value))
			{
				// An analyzer must have been released by the previous StopChallenge before it is
				// prepared again.
				Debug.Assert(!value.IsReady);
				_currentAnalyzer = value;
				_currentAnalyzer.Prepare(_services, _currentChallengeDescription);
			}
			_soundManager.PlaySfxSound(Sounds.challenge_begin, 1f);
			// Hides the window after the configured delay. StopChallenge cancels this through
			// StopAllCoroutines.
			StartCoroutine(ChallengeWindowHide(_clientManager.GetClientSettings.ChallengeWindowDelay));
			SwitchChallengeMusic(play: true);
		}

		private void StopChallenge()
		{
			// A stop message with no challenge running does nothing, so no end sound plays and the
			// music does not fade.
			if (!OnChallenge)
			{
				return;
			}
			OnChallenge = false;
			if (_currentAnalyzer != null)
			{
				if (_currentAnalyzer.IsReady)
				{
					_currentAnalyzer.Release();
				}
				_currentAnalyzer = null;
			}
			_currentChallengeDescription = null;
			// Cancels any pending window-hide coroutines started during this challenge.
			StopAllCoroutines();
			_soundManager.PlaySfxSound(Sounds.challenge_end, 1f);
			SwitchChallengeMusic(play: false);
		}

		private bool ApplyAnalyzerData(ClientChallengeAnalyzerDataTypes dataType, int[] data, out object result)
		{
			result = null;
			if (_currentAnalyzer != null && _currentAnalyzer.IsAcceptDataType(dataType))
			{
				_currentAnalyzer.ApplyData(data);
				object obj = _currentAnalyzer.Analyze();
				// A result is reported only when its hash differs from the last one reported, and
				// _lastDataHash carries over between challenges. The method returns true only when
				// the window was updated.
				int hashCode = obj.GetHashCode();
				if (hashCode != _lastDataHash)
				{
					result = obj;
					_lastDataHash = hashCode;
					_uiGameplayController.UpdateChallengeWindow(_currentChallengeDescription, result);
				}
			}
			return result != null;
		}

		private void ReceiveSmile(int smileId, int objectId)
		{
			if (ApplyAnalyzerData(ClientChallengeAnalyzerDataTypes.SmileAndObject, new int[2] { smileId, objectId }, out var _))
			{
				StartCoroutine(ChallengeWindowHide(_clientManager.GetClientSettings.ChallengeWindowShortDelay));
			}
		}

		private void Checkin(int checkinType)
		{
			if (ApplyAnalyzerData(ClientChallengeAnalyzerDataTypes.Checkin, new int[1] { checkinType }, out var _))
			{
				StartCoroutine(ChallengeWindowHide(_clientManager.GetClientSettings.ChallengeWindowShortDelay));
			}
		}

		void IClientChallengeManager.OnChallenge(int challengeId, int challengeState, uint playerCompleted)
		{
			// State 0 starts a challenge, 1 ends it, and 2 ends it with a winner whose netId is
			// playerCompleted. Any other value throws.
			switch (challengeState)
			{
			case 0:
				// The info popup is skipped while character customization is open, but the
				// challenge still starts.
				if (!CharacterCustomizeUIController.isEnter)
				{
					_uiGameplayController.ChallengeInfo(challengeState, challengeId, playerCompleted);
				}
				_currentChallengeDescription = _challengesPool.GetDescriptionById(challengeId);
				BeginChallenge();
				break;
			case 1:
				_uiGameplayController.ChallengeInfo(challengeState, challengeId, playerCompleted);
				StopChallenge();
				break;
			case 2:
				_uiGameplayController.ChallengeInfo(challengeState, challengeId, playerCompleted);
				StopChallenge();
				// The win sound plays only when the client manager knows the winning character.
				if (_clientManager.Characters.TryGetValue(playerCompleted, out var value))
				{
					_soundManager.Play2DSound((Vector2)value.CharacterTransform.position, Sounds.challenge_win, _clientManager.GetClientSettings.ClientChallengeManagerAudioRange, 0f, 1f);
				}
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		private void SwitchChallengeMusic(bool play)
		{
			// Unity's bool conversion is false for an AudioSource that is unassigned or destroyed.
			if ((bool)_challengeMusic)
			{
				float endValue = (play ? 1f : 0f);
				// Killing the running fade keeps two tweens from driving the volume at once. Each
				// fade takes one second to reach full or zero volume.
				_challengeMusicTween?.Kill();
				_challengeMusicTween = _challengeMusic.DOFade(endValue, 1f);
			}
		}

		private IEnumerator ChallengeWindowHide(float delay)
		{
			yield return new WaitForSeconds(delay);
			_uiGameplayController.ShowChallengeWindow(_active: false);
		}
	}
}
