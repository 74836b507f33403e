namespace Game
{
    /// <summary>
    /// Checkin is 0, the default element of a new array.
    /// </summary>
    public enum ClientChallengeAnalyzerDataTypes
    {
        Checkin,
        SmileAndObject
    }
}
