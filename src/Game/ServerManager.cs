/*
 * Central server-side registry and clock. Init creates the lookup tables. OnServerStart, which
 * needs Init first, fetches the challenge, player-action, mission and bonus-event managers, starts
 * the challenge manager, and adds the bonus-event manager to the per-frame update list. Adding or
 * removing a player keeps the players, network objects, characters and connections tables in step
 * and notifies the managers; the tables are exposed directly to other code. It also offers
 * coroutine helpers and UTC time values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
	public class ServerManager : MonoBehaviour, IServerManager
    {
	    [SerializeField] private ServerSettings _settings;
	    
	    private IServices _services;
	    
		private Dictionary<uint, ICharacter> _characters;
		private Dictionary<uint, IPlayer> _players;
		private Dictionary<uint, IPlayerProfile> _playerProfiles;
		private Dictionary<uint, Vector2> _movedNetObjects;
		private Dictionary<int, IPlayer> _playerConnections;
		private Dictionary<int, IActionObject> _actionObjects;
		private Dictionary<uint, INetworkObject> _netObjects;
		
		private IChallengeManager _challengeManager;
		private IPlayerActionsManager _playerActionsManager;
		private IMissionsManager _missionsManager;
		private IBonusEventsManager _bonusEventsManager;
		private bool _isInitialized;
		
		ServerSettings IServerManager.GetServerSettings => _settings;

		void IServerManager.Init(IServices services)
		{
			_services = services;
			_actionObjects = new Dictionary<int, IActionObject>();
			_netObjects = new Dictionary<uint, INetworkObject>();
			_characters = new Dictionary<uint, ICharacter>();
			_players = new Dictionary<uint, IPlayer>();
			_playerProfiles = new Dictionary<uint, IPlayerProfile>();
			_movedNetObjects = new Dictionary<uint, Vector2>();
			_playerConnections = new Dictionary<int, IPlayer>();
			
		}

		/// <summary>
		/// True as soon as Init has stored services, even before OnServerStart has run.
		/// </summary>
		bool IServerManager.IsInitialized => _services != null;

		private float _deltaTime;
		float IServerManager.DeltaTime => _deltaTime;
		private float _currentTime;
		float IServerManager.CurrentTime => _currentTime;
		
		void IServerManager.OnServerStart()
		{
			Debug.Assert(_services != null);
			_challengeManager = _services.GetService<IChallengeManager>();
			
			_challengeManager.Init(_services);
			_challengeManager.StartManager();

			_playerActionsManager = _services.GetService<IPlayerActionsManager>();
			_missionsManager = _services.GetService<IMissionsManager>();
			_bonusEventsManager = _services.GetService<IBonusEventsManager>();
			
			_playerActionsManager.Init(_services);
			// The cast throws InvalidCastException if the bonus-event service does not implement
			// IUpdatable.
			_updatables.Add((IUpdatable)_bonusEventsManager);
			
		}

		Dictionary<uint, IPlayer> IServerManager.Players => _players;
		Dictionary<uint, Vector2> IServerManager.MovedNetObjects => _movedNetObjects;
		
		Dictionary<uint, INetworkObject>  IServerManager.NetObjects => _netObjects;
		Dictionary<uint, ICharacter>  IServerManager.Characters => _characters;
		Dictionary<int, IActionObject> IServerManager.ActionObjects => _actionObjects;

		Dictionary<int, IPlayer> IServerManager.PlayerConnections => _playerConnections;

		/// <summary>
		/// Dictionary.Add throws ArgumentException if the netId or connection id is already
		/// present, so a netId may be registered only once until it is removed.
		/// </summary>
		void IServerManager.AddPlayer(uint netId, IPlayer player)
		{
			_players.Add(netId, player);
			_netObjects.Add(netId, player);
			_characters.Add(netId, player);
			
			_playerActionsManager.AddPlayer(player);
			_missionsManager.AddPlayer(player);
			_bonusEventsManager.AddPlayer(player);

			_playerConnections.Add(player.GetNetworkBehaviour.connectionToClient.connectionId, player);

			// The level id is the hash of the lowercased scene name up to its first underscore;
			// "Forest_Night" hashes "forest", while a name that starts with an underscore or has
			// none is hashed whole.
			var sceneName = SceneManager.GetActiveScene().name.ToLower();
                    var separatorIdx = sceneName.IndexOf('_');
                    var levelId = separatorIdx > 0 ? sceneName.Substring(0, separatorIdx).GetHashCode() : sceneName.GetHashCode();
			var enterLevelEvent =new PlayerActionEnterLevel(){LevelId = levelId};
			_playerActionsManager.AddPlayerAction(enterLevelEvent, player);
		}

		void IServerManager.RemovePlayer(uint netId)
		{
			// The indexer throws KeyNotFoundException for an unknown netId, before any table is
			// changed.
			var player = _players[netId];
			_playerActionsManager.RemovePlayer(player);
			_missionsManager.RemovePlayer(player);
			_players.Remove(netId);
			_netObjects.Remove(netId);
			_characters.Remove(netId);
			_playerConnections.Remove(player.GetNetworkBehaviour.connectionToClient.connectionId);
			// Removing a missing profile returns false without throwing, so players with no linked
			// profile are handled.
			_playerProfiles.Remove(netId);
			_bonusEventsManager.RemovePlayer(player);
		}

		void IServerManager.LinkPlayerProfile(uint player, IPlayerProfile profile)
		{
			_playerProfiles.Add(player, profile);
		}

		IPlayerProfile IServerManager.GetPlayerProfile(uint player)
		{
			// Returns null when no profile was linked.
			_playerProfiles.TryGetValue(player, out var profile);
			return profile;
		}


		void IServerManager.BotDataRequest(uint playerNetId, uint botNetId)
		{
			_netObjects.TryGetValue(botNetId, out var @object);
			// The requesting player must be registered or the indexer throws; a missing bot is
			// only logged.
			var connection = _players[playerNetId].GetNetworkBehaviour.connectionToClient.connectionId;
			if (@object != null)
			{
				var bot = @object as INewBot;
				_services.GetService<IServerTransmitter>().SendBotData(connection, botNetId, bot.GetMessageData);
			}
			else
			{
				Debug.LogError($"Bot not finded with netId::{botNetId}:: for player::{playerNetId}");
			}
		}
		
		void IServerManager.InvokeWithDelay(float delay, Action action)
		{
			StartCoroutine(InvokeWithDelay(delay, action));
		}
        
		private void Update()
		{
			_deltaTime = Time.deltaTime;
			_currentTime = Time.time;
			// Ticks every registered updatable once per frame, after caching the frame's delta and
			// time for the DeltaTime and CurrentTime properties.
			for (int i = 0; i < _updatables.Count; i++)
			{
				_updatables[i].Update();
			}
		}
		
		private readonly List<IUpdatable> _updatables = new List<IUpdatable>();

		private IEnumerator InvokeWithDelay(float delay, Action action)
		{
			yield return new WaitForSeconds(delay);
			action.Invoke();
		}

		UnityEngine.Coroutine IServerManager.CoroutineStart(IEnumerator coroutine) => StartCoroutine(coroutine);

		double IServerManager.CurrentTimeSeconds
		{
			get
			{
				// Seconds elapsed since the start of DateTime's calendar, year 1, measured in UTC.
				return TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds;
			}
		}

		int IServerManager.MidnightTimeMinutes
		{
			get
			{
				// Today's UTC midnight, expressed as whole minutes since the start of year 1 in
				// DateTime's calendar.
				DateTime midnight = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month,  DateTime.UtcNow.Day, 0, 0, 0);
				return (int) TimeSpan.FromTicks(midnight.Ticks).TotalMinutes;
			}
		}

		double IServerManager.UntilMidnightTimeSeconds
		{
			get
			{
				// Seconds remaining until the next UTC midnight.
				DateTime now = DateTime.UtcNow;
				TimeSpan length = now.Date.AddDays(1) - now;
				// The cast drops the fraction, so 29.7 seconds remaining returns 29.
				return (int)length.TotalSeconds;
			}
		}
	}
}
