namespace Game
{
    /// <summary>
    /// The challenge descriptions of the challenge set.
    /// </summary>
    public interface IChallengesPool
    {
        bool Init();
        bool IsInitialized { get; }
        ChallengeDescription GetDescriptionById(int id);
        ChallengeDescription GetNextDescription();
        ChallengeDescription GetRandomDescription();
        ChallengeDescription GetRandomDescriptionOfType(ChallengeTypes challengeType);
    }
}
