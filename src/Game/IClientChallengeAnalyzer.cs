/*
 * A challenge analyzer is prepared with services and a challenge description, fed int arrays, and
 * returns an untyped object from Analyze.
 */
namespace Game
{
    public interface IClientChallengeAnalyzer
    {
        void Prepare(IServices services, ChallengeDescription challengeDescription);
        void Release();
        void ApplyData(int[] data);
        bool IsReady { get; }
        bool IsAcceptDataType(ClientChallengeAnalyzerDataTypes dataType);

        object Analyze();
    }
}
