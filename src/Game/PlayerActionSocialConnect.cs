/*
 * Action for connecting a social account, keyed by the integer SocialName. Equality and the reward
 * hash combine the action type with that value, and the action leaves an empty imprint.
 */
namespace Game
{
    public class PlayerActionSocialConnect : PlayerAction
    {
        public int SocialName;

        public PlayerActionSocialConnect() : base(PlayerActionTypes.SocialConnnect)
        {
        }

        public override bool Equal(PlayerAction playerAction)
        {
            return (playerAction.PlayerActionType == PlayerActionType) &&
                   ((PlayerActionSocialConnect) playerAction).SocialName == SocialName;
        }

        public override long GetHash()
        {
            // RewardActionSettings builds the matching key from the configured SocialNames value
            // cast to int.
            return MathExtension.Int32Combine((int) PlayerActionType, SocialName);
        }

        public override int[] GetImprint()
        {
            return new int[] { };
        }

        public override int Count { get; set; }
    }
}
