/*
 * Base for challenge analyzers. Prepare stores the challenge description and marks the analyzer
 * ready, and Release clears both. Subclasses turn incoming int data into a progress result through
 * ApplyData and Analyze.
 */
using System.Collections.Generic;

namespace Game
{
	public abstract class ClientChallengeAnalyzer : IClientChallengeAnalyzer
	{
		private bool _isReady;

		protected ChallengeDescription CurrentChallengeDescription;

		private readonly HashSet<ClientChallengeAnalyzerDataTypes> _acceptableDataTypes;

		bool IClientChallengeAnalyzer.IsReady => _isReady;

		protected ClientChallengeAnalyzer(ClientChallengeAnalyzerDataTypes[] acceptableDataTypes)
		{
			// Duplicates in the given array collapse into one entry. IsAcceptDataType tells the
			// manager whether to route a kind of data to this analyzer.
			_acceptableDataTypes = new HashSet<ClientChallengeAnalyzerDataTypes>();
			_acceptableDataTypes.UnionWith(acceptableDataTypes);
		}

		public virtual void Prepare(IServices services, ChallengeDescription challengeDescription)
		{
			CurrentChallengeDescription = challengeDescription;
			_isReady = true;
		}

		public virtual void Release()
		{
			CurrentChallengeDescription = null;
			_isReady = false;
		}

		public abstract void ApplyData(int[] data);

		public abstract object Analyze();

		bool IClientChallengeAnalyzer.IsAcceptDataType(ClientChallengeAnalyzerDataTypes dataType)
		{
			return _acceptableDataTypes.Contains(dataType);
		}
	}
}
