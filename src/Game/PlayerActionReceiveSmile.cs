/*
 * Records that a player received a smile. Equality and the reward hash use only the action type
 * and SmileId, and the imprint carries SenderId. The net ids can be set only through the
 * two-argument constructor and are read-only afterwards.
 */
using Mirror;

namespace Game
{
    public class PlayerActionReceiveSmile : PlayerAction
    {
        public int SmileId;
        public int SenderId;

        private uint _senderNetId;
        private uint _receiverNetId;
        public uint SenderNetId => _senderNetId;
        public uint ReceiverNetId => _receiverNetId;

        public PlayerActionReceiveSmile() : base(PlayerActionTypes.ReceiveSmile)
        {
        }

        public PlayerActionReceiveSmile(uint sender, uint receiver) : base(PlayerActionTypes.ReceiveSmile)
        {
            _senderNetId = sender;
            _receiverNetId = receiver;
        }

        public override bool Equal(PlayerAction playerAction)
        {
            // Sender, receiver and Count are ignored, so any two receipts of the same smile
            // compare equal.
            return (playerAction.PlayerActionType == PlayerActionType) &&
                   ((PlayerActionReceiveSmile) playerAction).SmileId == SmileId;
        }

        public override long GetHash()
        {
            // Matches the ReceiveSmile entries that RewardActionSettings builds for each emoji.
            return MathExtension.Int32Combine((int) PlayerActionType, SmileId);
        }

        public override int[] GetImprint()
        {
            // SenderId is separate from the net ids, and the parameterless constructor leaves both
            // net ids at 0.
            return new[] {SenderId};
        }

        public override int Count { get; set; }
    }
}
