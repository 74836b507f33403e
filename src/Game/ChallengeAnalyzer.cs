/*
 * Base class for challenge analyzers. It holds the players still taking part, the players who have
 * completed, both managers, and the Time.time at which Init ran, and it hands these to subclasses
 * through protected getters. Init must be called before Analyze, and each subclass implements
 * Analyze to move players from the challenge list to CompletePlayers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public interface IChallengeAnalyzer
	{
		void Init(IChallengeManager challengeManager, IPlayerActionsManager playerActionsManager, ChallengeTypes challengeType, ChallengeData data);

		bool IsFull { get; }
		List<IPlayer> CompletePlayers { get; }

		void Analyze();

		void AddPlayer(IPlayer player);
		
		void AddPlayers(IPlayer[] players);

		void RemovePlayer(IPlayer player);
	}

	public abstract class ChallengeAnalyzer : IChallengeAnalyzer
	{
		private readonly List<IPlayer> _challengePlayers = new List<IPlayer>();
		private readonly List<IPlayer> _completePlayers = new List<IPlayer>();
		
		private IChallengeManager _challengeManager;
		private IPlayerActionsManager _getPlayerActionsManager;

		private float _time;
		
		private ChallengeData _data;
		
		private bool _isFull;

		public abstract void Analyze();
		
		public virtual void Init(IChallengeManager challengeManager, IPlayerActionsManager playerActionsManager, ChallengeTypes challengeType, ChallengeData data)
		{
			_challengeManager = challengeManager;
			_getPlayerActionsManager = playerActionsManager;
			// Subclasses pass this start time as the lower bound to GetPlayerActions, so only
			// actions taken since Init count.
			_time = Time.time;
			_data = data;
		}

		bool IChallengeAnalyzer.IsFull
		{
			get
			{
				// A PlayersCount of zero or less means there is no cap, so IsFull stays false;
				// with PlayersCount 3, IsFull becomes true once three players have completed.
				return _data.PlayersCount > 0 && _completePlayers.Count >= _data.PlayersCount;
			}
		}

		void IChallengeAnalyzer.AddPlayer(IPlayer player)
		{
			_challengePlayers.Add(player);
		}

		void IChallengeAnalyzer.AddPlayers(IPlayer[] players)
		{
			_challengePlayers.AddRange(players);
		}

		void IChallengeAnalyzer.RemovePlayer(IPlayer player)
		{
			_challengePlayers.Remove(player);
		}
		
		public List<IPlayer> CompletePlayers => _completePlayers;
		
		protected IPlayerActionsManager GetPlayerActionsManager => _getPlayerActionsManager;
		
		protected IChallengeManager GetChallengeManager => _challengeManager;
		
		protected float GetTime => _time;
		
		protected List<IPlayer> GetChallengePlayers => _challengePlayers;
	}
}
