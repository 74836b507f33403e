/*
 * Action for a rewarded video, keyed by PlacementId. Equality and the reward hash combine the
 * action type with that id, and the action leaves an empty imprint.
 */
namespace Game
{
    public class PlayerActionVideoReward : PlayerAction
    {
        public int PlacementId;

        public PlayerActionVideoReward() : base(PlayerActionTypes.RewardVideo)
        {
        }

        public override bool Equal(PlayerAction playerAction)
        {
            return (playerAction.PlayerActionType == PlayerActionType) &&
                   ((PlayerActionVideoReward) playerAction).PlacementId == PlacementId;
        }

        public override long GetHash()
        {
            // RewardActionSettings builds the matching key from RewardVideoDescription.Id, so each
            // placement can carry its own reward.
            return MathExtension.Int32Combine((int) PlayerActionType, PlacementId);
        }

        public override int[] GetImprint()
        {
            return new int[] { };
        }

        public override int Count { get; set; }
    }
}
