/*
 * The health and death events of a bot that smiles can damage.
 */
using System;

namespace Game
{
    public interface IBotDamageMod
    {
        int Health { get; }
        event Action OnDie;
        event Action<int> OnHealthChanged;
        void ProcessSmile(int smileId, uint senderNetId);
    }
}
