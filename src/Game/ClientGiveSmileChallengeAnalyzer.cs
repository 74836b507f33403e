/*
 * Tracks which smile-to-object pairs of a give-smile challenge have been sent. Each target is a
 * Vector2Int of (smile id, target object unique id). ApplyData marks a matching pair and
 * recomputes the flags at once, and Analyze only returns a copy of them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
	public class ClientGiveSmileChallengeAnalyzer : ClientChallengeAnalyzer
	{
		private readonly HashSet<Vector2Int> _targetSet = new HashSet<Vector2Int>();

		private readonly HashSet<Vector2Int> _currentSet = new HashSet<Vector2Int>();

		private readonly List<bool> _flags = new List<bool>();

		public ClientGiveSmileChallengeAnalyzer(ClientChallengeAnalyzerDataTypes[] acceptableDataTypes)
			: base(acceptableDataTypes)
		{
		}

		public override void Prepare(IServices services, ChallengeDescription challengeDescription)
		{
			base.Prepare(services, challengeDescription);
			// SmileIds and TargetObjectsIds are paired by index, so both lists must have the same
			// length.
			Debug.Assert(challengeDescription.TargetObjectsIds.Count == challengeDescription.SmileIds.Count);
			_targetSet.Clear();
			_currentSet.Clear();
			_flags.Clear();
			for (int i = 0; i < challengeDescription.TargetObjectsIds.Count; i++)
			{
				_flags.Add(item: false);
				_targetSet.Add(new Vector2Int(challengeDescription.SmileIds[i].Id, challengeDescription.TargetObjectsIds[i].Result.GetUniqueId));
			}
		}

		public override void ApplyData(int[] data)
		{
			int num = data[0];
			int num2 = data[1];
			Vector2Int vector2Int = new Vector2Int(num, num2);
			// Pairs outside the challenge are ignored, and repeated pairs add nothing.
			if (_targetSet.Contains(vector2Int) && !_currentSet.Contains(vector2Int))
			{
				_currentSet.Add(vector2Int);
			}
			// For example, with targets enumerated as (3,10) then (5,12), sending smile 5 to
			// object 12 gives the flags false, true.
			for (int i = 0; i < _targetSet.Count; i++)
			{
				Vector2Int item = _targetSet.ElementAt(i);
				_flags[i] = _currentSet.Contains(item);
			}
		}

		public override object Analyze()
		{
			return _flags.ToArray();
		}
	}
}
