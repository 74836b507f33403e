namespace Game
{
    public partial class PlayerProfile
    {
        /// <summary>
        /// Server profile keys that SyncInvetory writes, the numbers of ProfileKeys.
        /// </summary>
        public enum MsfPropertiesTypes
        {
            CurrencyCount = 2,
            EmojiCount = 3,
            EquipmentCount = 4,
            SlotCount = 5
        }
    }
}
