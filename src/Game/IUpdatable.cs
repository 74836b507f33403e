/*
 * A parameterless Update, extended by ILevelObject and ITimeBonusManagerMod.
 */
namespace Game
{
    public interface IUpdatable
    {
        void Update();
    }
}
