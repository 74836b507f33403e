public class CurrencyDataMap
{
    /// <summary>
    /// Currency ids as slot prices carry them, the ids CurrencyResource maps to currency types
    /// (Ruby is Diamond).
    /// </summary>
    public enum Codes
    {
        Crystal = -1632838126,
        Coin = -694665686,
        Like = 1556473327,
        Ruby = -285293784
    }
}
