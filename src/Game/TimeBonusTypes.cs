/*
 * Kinds of timed bonus: hourly, daily or random.
 */
namespace Game
{
    public enum TimeBonusTypes
    {
        Hour,
        Daily,
        Random
    }
}
