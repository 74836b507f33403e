/*
 * Maps each effector type to a delegate that scales a currency resource's Count by 2, 3 or one
 * half. It also maps each type to the resource hash that type targets.
 */
using System;

namespace Game
{
    public class ResourceRewardEffectorActions
    {
        public static Action<GameResource> GetAction(ResourceRewardEffectorTypes effectorType)
        {
            switch (effectorType)
            {
                case ResourceRewardEffectorTypes.Double:
                    return EffectoDouble;
                case ResourceRewardEffectorTypes.Triple:
                    return EffectoTriple;
                case ResourceRewardEffectorTypes.Half:
                    return EffectorHalf;
                default:
                    throw new ArgumentOutOfRangeException(nameof(effectorType), effectorType, null);
            }
        }

        /// <summary>
        /// Every supported type returns the MetaCoins hash. Unknown types throw, as in GetAction.
        /// </summary>
        public static int GetAffectedResourceId(ResourceRewardEffectorTypes effectorType)
        {
            switch (effectorType)
            {
                case ResourceRewardEffectorTypes.Double:
                    return GameResource.GetResourceHash(CurrencyTypes.MetaCoins);
                case ResourceRewardEffectorTypes.Triple:
                    return GameResource.GetResourceHash(CurrencyTypes.MetaCoins);
                case ResourceRewardEffectorTypes.Half:
                    return GameResource.GetResourceHash(CurrencyTypes.MetaCoins);
                default:
                    throw new ArgumentOutOfRangeException(nameof(effectorType), effectorType, null);
            }
        }

        /// <summary>
        /// Resources that are not a CurrencyResource pass through unchanged in all three effects.
        /// </summary>
        private static void EffectoDouble(GameResource gameResource)
        {
            if (gameResource is CurrencyResource currencyResource)
            {
                currencyResource.Count *= 2;
            }
        }

        private static void EffectoTriple(GameResource gameResource)
        {
            if (gameResource is CurrencyResource currencyResource)
            {
                currencyResource.Count *= 3;
            }
        }

        private static void EffectorHalf(GameResource gameResource)
        {
            if (gameResource is CurrencyResource currencyResource)
            {
                // Multiplying by 0.5f and casting back truncates toward zero: a Count of 7 becomes
                // 3.5 and then 3, and -7 becomes -3.
                currencyResource.Count = (int) (currencyResource.Count * 0.5f);
            }
        }
    }
}
