/*
 * Action for selling an emoji, keyed by SmileId. Equality and the reward hash combine the action
 * type with that id, and the action leaves an empty imprint.
 */
namespace Game
{
    public class PlayerActionSellEmoji : PlayerAction
    {
        public int SmileId;

        public PlayerActionSellEmoji() : base(PlayerActionTypes.SellEmoji)
        {
        }

        public override bool Equal(PlayerAction playerAction)
        {
            return (playerAction.PlayerActionType == PlayerActionType) &&
                   ((PlayerActionSellEmoji) playerAction).SmileId == SmileId;
        }

        public override long GetHash()
        {
            // The type is part of the hash, so selling and sending the same SmileId produce
            // different keys.
            return MathExtension.Int32Combine((int) PlayerActionType, SmileId);
        }

        public override int[] GetImprint()
        {
            return new int[] {};
        }

        public override int Count { get; set; }
    }
}
