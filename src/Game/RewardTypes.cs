/*
 * Reward kinds; the enum has one member, ResourceReward.
 */
namespace Game
{
    public enum RewardTypes
    {
        ResourceReward
    }
}
