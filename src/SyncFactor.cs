public class SyncFactor
{
    /// <summary>
    /// Profile keys; 8 is ProfileKeys.BonusEvents.
    /// </summary>
    public enum Keys
    {
        BonusEventsPropertyKey = 8
    }
}
