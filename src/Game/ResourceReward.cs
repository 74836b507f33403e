/*
 * Reward carrying an array of game resources, kept by reference exactly as passed.
 */
namespace Game
{
	public class ResourceReward : Reward
	{
		public GameResource[] RewardResources;
		public ResourceReward(GameResource[] rewardResources) : base(RewardTypes.ResourceReward)
		{
			RewardResources = rewardResources;
		}
	}
}
