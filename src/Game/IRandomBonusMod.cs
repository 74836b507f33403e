/*
 * Attempts to take a bonus or to give one for a player.
 */
namespace Game
{
    public interface IRandomBonusMod
    {
        void TryTakeBonus(IPlayer player);
        void TryGiveBonus(IPlayer player);
    }
}
