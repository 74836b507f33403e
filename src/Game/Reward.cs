/*
 * Abstract reward base whose type tag each subclass fixes at construction.
 */
namespace Game
{
	public abstract class Reward
	{
		public readonly RewardTypes RewardType;

		protected Reward(RewardTypes rewardType)
		{
			RewardType = rewardType;
		}
	}
}
