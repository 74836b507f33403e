/*
 * Wraps one currency amount as a ResourceReward holding a single CurrencyResource, built fresh on
 * each read.
 */
using System;

namespace Game
{
	[Serializable]
	public struct CurrencyReward
	{
		public CurrencyTypes RewardCurrency;
		public int Count;

		public Reward GetReward
		{
			get
			{
				var currency = (GameResource) new CurrencyResource(RewardCurrency, Count);
				return new ResourceReward(new[]{currency});
			}
		}
	}
}
