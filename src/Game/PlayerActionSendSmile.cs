/*
 * Action for sending a smile, keyed by SmileId. Equality and the reward hash ignore ReceiverNetId
 * and ObjectId, and the imprint carries ObjectId.
 */
using Mirror;

namespace Game
{
    public class PlayerActionSendSmile : PlayerAction
    {
        public int SmileId;
        public uint ReceiverNetId;
        public int ObjectId;

        public PlayerActionSendSmile() : base(PlayerActionTypes.SendSmile)
        {
        }

        public override bool Equal(PlayerAction playerAction)
        {
            return (playerAction.PlayerActionType == PlayerActionType) &&
                   ((PlayerActionSendSmile) playerAction).SmileId == SmileId;
        }

        public override long GetHash()
        {
            // Matches the SendSmile entries that RewardActionSettings builds for each emoji, so
            // sending any emoji pays that emoji's sender reward.
            return MathExtension.Int32Combine((int) PlayerActionType, SmileId);
        }

        public override int[] GetImprint()
        {
            // The receiver net id is not part of the imprint.
            return new[] {ObjectId};
        }

        public override int Count { get; set; }
    }
}
