/*
 * Action for starting a mission, keyed by MissionId. Equality and the reward hash combine the
 * action type with that id, and the action leaves an empty imprint.
 */
namespace Game
{
    public class PlayerActionStartMission : PlayerAction
    {
        public int MissionId;

        public PlayerActionStartMission() : base(PlayerActionTypes.StartMission)
        {
        }

        public override bool Equal(PlayerAction playerAction)
        {
            return (playerAction.PlayerActionType == PlayerActionType) &&
                   (playerAction as PlayerActionStartMission)?.MissionId == MissionId;
        }

        public override long GetHash()
        {
            return MathExtension.Int32Combine((int) PlayerActionType, MissionId);
        }

        public override int[] GetImprint()
        {
            return new int[] { };
        }

        public override int Count { get; set; }
    }
}
