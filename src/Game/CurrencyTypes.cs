namespace Game
{
    /// <summary>
    /// Values run from 0 with no gaps and fit in a byte: CurrencySet and AddResourceController
    /// walk them by index.
    /// </summary>
    public enum CurrencyTypes
    {
        Crystals,
        Coins,
        Diamond,
        Like,
        Dollar,
        Gold,
        MetaCoins
    }
}
