/*
 * AddPlayer and RemovePlayer for an IPlayer, inherited by IMissionsManager and
 * ITimeBonusManagerMod.
 */
namespace Game
{
    public interface IPlayersHandler
    {
        void AddPlayer(IPlayer player);
        void RemovePlayer(IPlayer player);
    }
}
