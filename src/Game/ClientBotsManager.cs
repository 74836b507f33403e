/*
 * Tracks client-side bots by network id and fills them in from server data. Init gathers services
 * and the path components, then LateInit waits until an IPlayer service exists. From then on, once
 * per second, it asks the server for data on every bot that was added but has had no answer yet.
 * ApplyBotData takes a bot off that waiting list, passes the data to it and, while the bot is not
 * yet prepared, sets it up from pooled settings. The remaining lookups map a network id to a
 * settings UniqueId and back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
	public class ClientBotsManager : MonoBehaviour, IClientBotsManager, IInitalizable
	{
		[SerializeField]
		private List<GameObject> _pathHolders;

		private IServices _services;

		private IClientTransmitter _clientTransmitter;

		private IPlayer _player;

		private IBotSettingsPool _botSettingsPool;

		private Dictionary<uint, INewBot> _bots;

		private Queue<uint> _addQueue;

		private List<IPath> _pathes;

		/// <summary>
		/// Network ids of bots still waiting for their first BotData. AddBot fills this list,
		/// ApplyBotData drains it, and LateInit re-requests every entry each second.
		/// </summary>
		private readonly List<uint> _botsWaitingData = new List<uint>();

		private const float BotWaitingDataTimeout = 1f;

		void IInitalizable.Init(IServices services)
		{
			_services = services;
			_bots = new Dictionary<uint, INewBot>();
			_addQueue = new Queue<uint>();
			_pathes = new List<IPath>();
			_clientTransmitter = _services.GetService<IClientTransmitter>();
			_botSettingsPool = _services.GetService<IBotSettingsPool>();
			_pathes = (from x in _pathHolders select x.GetComponent<IPath>()).ToList();
			StartCoroutine(LateInit());
		}

		private IEnumerator LateInit()
		{
			// Polls once per frame because the player service may be registered after this
			// manager, and its NetId is needed for every data request.
			while (_player == null)
			{
				yield return new WaitForEndOfFrame();
				if (_services.HasService<IPlayer>())
				{
					_player = _services.GetService<IPlayer>();
				}
			}
			WaitForSeconds waitingDelay = new WaitForSeconds(1f);
			while (true)
			{
				for (int i = 0; i < _botsWaitingData.Count; i++)
				{
					_clientTransmitter.BotDataRequest(_player.NetId, _botsWaitingData[i]);
				}
				yield return waitingDelay;
			}
		}

		void IClientBotsManager.AddBot(INewBot bot, uint netId)
		{
			_bots.Add(netId, bot);
			_botsWaitingData.Add(netId);
		}

		void IClientBotsManager.RemoveBot(uint netId)
		{
			_bots.Remove(netId);
		}

		void IClientBotsManager.ApplyBotData(uint botNetId, BotDataMessage.BotData data)
		{
			if (_botsWaitingData.Contains(botNetId))
			{
				_botsWaitingData.Remove(botNetId);
			}
			_bots.TryGetValue(botNetId, out var value);
			if (value != null)
			{
				value.ApplyData(data);
				// Data is applied on every message, but settings are looked up and Setup is called
				// only while the bot is not yet prepared.
				if (value.IsPrepared)
				{
					return;
				}
				BotSettings botSettingsById = _botSettingsPool.GetBotSettingsById(data.SettingsId);
				value.Setup(botSettingsById, false);
			}
			else
			{
				Debug.LogError($"Bot not found with netId::{botNetId}");
			}
		}

		IPath IClientBotsManager.GetPath(int pathId)
		{
			// Wraps ids around the path list, so with 3 paths a pathId of 7 gives 7 % 3 = 1. It
			// needs at least one path and a non-negative id, because C# % keeps the sign.
			return _pathes[pathId % _pathes.Count];
		}

		int IClientBotsManager.TryGetBotId(uint netId)
		{
			if (_bots.TryGetValue(netId, out var value) && value.GetBotSettings != null)
			{
				return value.GetBotSettings.UniqueId;
			}
			// 0 means no bot with that netId, or no settings for it yet.
			return 0;
		}

		INewBot IClientBotsManager.TryGetBot(int uniqueId)
		{
			// A linear scan that returns the first bot whose settings carry this UniqueId. It
			// returns null when nothing matches or when no bot has settings yet.
			for (int i = 0; i < _bots.Count; i++)
			{
				BotSettings botSettings = _bots.ElementAt(i).Value.GetBotSettings;
				if (botSettings != null && botSettings.UniqueId == uniqueId)
				{
					return _bots.ElementAt(i).Value;
				}
			}
			return null;
		}
	}
}
