/*
 * Tracks players and updates each tick, with TryTakeBonus for a player and DevAddTime taking an
 * int amount.
 */
namespace Game
{
    public interface ITimeBonusManagerMod : IPlayersHandler, IUpdatable
    {
        void TryTakeBonus(IPlayer player);
        void DevAddTime(int amount);
    }
}
