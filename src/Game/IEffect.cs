/*
 * An effect with id, duration, type, owner and sender network ids, an expiry flag and a Refresh
 * call.
 */
namespace Game
{
    public interface IEffect
    {
        int Id { get; }
        float Duration { get; }
        EffectTypes EffectType { get; }
        uint Owner { get; }
        uint Sender { get; }

        bool IsExpierd { get; }

        void Refresh();
    }
}
