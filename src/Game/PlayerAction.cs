/*
 * Base for every player action kind. The kind is fixed at construction, and subclasses supply
 * equality, a long hash, an imprint array and a Count.
 */
namespace Game
{
    public abstract class PlayerAction
    {
        public readonly PlayerActionTypes PlayerActionType;
        
        public abstract bool Equal(PlayerAction playerAction);
        public abstract long GetHash();
        public bool DiscardReward { get; set; }

        protected PlayerAction(PlayerActionTypes playerActionType)
        {
            this.PlayerActionType = playerActionType;
        }

        public abstract int[] GetImprint();

        public abstract int Count { get; set; }
    }
}
