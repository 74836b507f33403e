/*
 * Checks currency rewards on their own. A Double reward effector changes a reward's first resource
 * only when that resource's hash equals the id the effector targets. A currency set merges added
 * resources of the same kind, answers counts per kind, and hands the stacks back one kind per call
 * until it is empty.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    /// <summary>Currency rewards, their effectors and the stacked currency set, as the first commit computes them.</summary>
    public class RewardsTests
    {
        [Fact]
        public void DoubleEffectorChangesOnlyTheCurrencyItTargets()
        {
            // The cast expects the Double type to yield a ResourceRewardEffector; any other type
            // would throw InvalidCastException and fail the test.
            var effector = (ResourceRewardEffector)RewordEffectorCreator.CreatRewardEffector(ResourceRewardEffectorTypes.Double, 10f);
            int target = ResourceRewardEffectorActions.GetAffectedResourceId(effector.EffectorType);
            var rewards = new[]
            {
                (ResourceReward)new CurrencyReward { RewardCurrency = CurrencyTypes.MetaCoins, Count = 5 }.GetReward,
                (ResourceReward)new CurrencyReward { RewardCurrency = CurrencyTypes.Coins, Count = 5 }.GetReward
            };
            var counts = new List<int>();
            foreach (var reward in rewards)
            {
                var resource = (CurrencyResource)reward.RewardResources[0];
                Assert.Equal(GameResourceTypes.Сurrency, resource.ResourceType);
                // Worked: MetaCoins 5 is doubled to 10 and Coins 5 stays 5, which is the order the
                // final assert checks.
                if (resource.GetHash() == target)
                    effector.Effect(resource);
                counts.Add(resource.Count);
            }
            Assert.Equal(new[] { 10, 5 }, counts.ToArray());
        }

        [Fact]
        public void CurrencySetStacksPerKindAndGivesOneKindPerCall()
        {
            ICurrencySet set = new CurrencySet(new[] { new CurrencyResource(CurrencyTypes.Coins, 3), new CurrencyResource(-1632838126, 2) });
            // Coins 4 joins the existing Coins 3 as one stack of 7 rather than a second entry.
            set.AddCurrency(new CurrencyResource(CurrencyTypes.Coins, 4));
            set.AddCurrency(CurrencyTypes.Dollar, 1);
            Assert.Equal(7, set.GetCurrencyCount(CurrencyTypes.Coins));
            Assert.Equal(2, set.GetCurrencyCount(CurrencyTypes.Crystals));
            var taken = new Dictionary<CurrencyTypes, int>();
            // Each extraction removes one whole kind; Dictionary.Add throws on a repeated key, so
            // the loop also proves no kind comes out twice.
            while (set.TryExtractCurrencyResource(out var resource))
                taken.Add(resource.CurrencyType, resource.Count);
            Assert.Equal(new Dictionary<CurrencyTypes, int> { [CurrencyTypes.Coins] = 7, [CurrencyTypes.Crystals] = 2, [CurrencyTypes.Dollar] = 1 }, taken);
            // Extraction empties the set, so a kind it held before now reads 0.
            Assert.Equal(0, set.GetCurrencyCount(CurrencyTypes.Coins));
        }
    }
}
