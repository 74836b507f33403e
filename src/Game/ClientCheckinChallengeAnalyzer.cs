/*
 * Tracks which checkins of a checkin-series challenge have been reached. Prepare loads the target
 * checkin ids, adds one false flag per description and unflags each checkin's controller.
 * ApplyData records a reached target once. Analyze returns a new bool array with one entry per
 * target, in the set's enumeration order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
	public class ClientCheckinChallengeAnalyzer : ClientChallengeAnalyzer
	{
		private readonly HashSet<int> _currentCheckins = new HashSet<int>();

		private readonly HashSet<int> _targetCheckins = new HashSet<int>();

		private readonly List<bool> _flags = new List<bool>();

		public ClientCheckinChallengeAnalyzer(ClientChallengeAnalyzerDataTypes[] acceptableDataTypes)
			: base(acceptableDataTypes)
		{
		}

		public override void Prepare(IServices services, ChallengeDescription challengeDescription)
		{
			base.Prepare(services, challengeDescription);
			int count = CurrentChallengeDescription.CheckinDescriptions.Count;
			ICheckinsController service = services.GetService<ICheckinsController>();
			_currentCheckins.Clear();
			_flags.Clear();
			_targetCheckins.Clear();
			for (int i = 0; i < count; i++)
			{
				int id = CurrentChallengeDescription.CheckinDescriptions[i].Id;
				_targetCheckins.Add(id);
				_flags.Add(item: false);
				// Checkins that have no controller are skipped.
				service.GetCheckinCtrl(id)?.UnflagCheckin();
			}
		}

		public override void ApplyData(int[] data)
		{
			int num = data[0];
			// data[0] is the checkin id. Ids outside the challenge are ignored, and repeated ids
			// add nothing.
			if (_targetCheckins.Contains(num) && !_currentCheckins.Contains(num))
			{
				_currentCheckins.Add(num);
			}
		}

		public override object Analyze()
		{
			for (int i = 0; i < CurrentChallengeDescription.CheckinDescriptions.Count; i++)
			{
				int item = _targetCheckins.ElementAt(i);
				_flags[i] = _currentCheckins.Contains(item);
			}
			return _flags.ToArray();
		}
	}
}
