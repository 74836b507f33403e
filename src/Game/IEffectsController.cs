/*
 * Init, plus ApplyEffect, which takes the effect id and state, a local-player flag, and target and
 * sender ids.
 */
namespace Game
{
    public interface IEffectsController : IInitalizable
    {
        void ApplyEffect(int effectId, int effectState, bool isLocalPlayer, uint target, uint sender);
    }
}
