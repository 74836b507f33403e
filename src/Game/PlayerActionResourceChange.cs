/*
 * Action for a resource change, keyed by ResourceId. Equality and the reward hash combine the
 * action type with that id, and the action leaves an empty imprint.
 */
namespace Game
{
    public class PlayerActionResourceChange : PlayerAction
    {
        public int ResourceId;

        public PlayerActionResourceChange() : base(PlayerActionTypes.ResourceChange)
        {
        }

        public override bool Equal(PlayerAction playerAction)
        {
            return (playerAction.PlayerActionType == PlayerActionType) &&
                   ((PlayerActionResourceChange) playerAction).ResourceId == ResourceId;
        }

        public override long GetHash()
        {
            // Two changes with the same ResourceId share a hash, so they map to the same reward
            // and effector entries.
            return MathExtension.Int32Combine((int) PlayerActionType, ResourceId);
        }

        public override int[] GetImprint()
        {
            return new int[] { };
        }

        public override int Count { get; set; }
    }
}
