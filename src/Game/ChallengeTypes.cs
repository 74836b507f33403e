namespace Game
{
    /// <summary>
    /// None comes first: ChallengeManager picks a random type past index 0.
    /// </summary>
    public enum ChallengeTypes
    {
        None,
        CheckinSeries,
        GiveSmile,
        RewardActivity
    }
}
