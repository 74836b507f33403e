namespace Game
{
    /// <summary>
    /// Resource kinds, sent over the wire as Int32. Сurrency is spelt with a Cyrillic С. Coin packs
    /// reach the server as CoinsResource and Store.Buy buys them in its Сurrency branch, so the two
    /// share one value.
    /// </summary>
    public enum GameResourceTypes
    {
        Сurrency,
        Equipment,
        Emoji,
        SlotInventory,
        SpinSlotMachine,
        None,
        CoinsResource = Сurrency
    }
}
