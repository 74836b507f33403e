/*
 * Only those three types are mapped, each to a ResourceRewardEffector that stores the type and
 * expiry; any other value throws ArgumentOutOfRangeException naming the argument.
 */
using System;

namespace Game
{
    /// <summary>
    /// Factory for reward effectors; only the resource effector types are supported.
    /// </summary>
    public class RewordEffectorCreator
    {
        /// <summary>
        /// endTime is an absolute Time.time value; the actions manager drops the effector once
        /// Time.time passes it.
        /// </summary>
        public static RewardEffector CreatRewardEffector(ResourceRewardEffectorTypes resourceRewardEffectorType,
            float endTime)
        {
            switch (resourceRewardEffectorType)
            {
                case ResourceRewardEffectorTypes.Double:
                case ResourceRewardEffectorTypes.Triple:
                case ResourceRewardEffectorTypes.Half:
                    return new ResourceRewardEffector(resourceRewardEffectorType, endTime);
                default:
                    throw new ArgumentOutOfRangeException(nameof(resourceRewardEffectorType),
                        resourceRewardEffectorType, null);
            }
        }
    }
}
