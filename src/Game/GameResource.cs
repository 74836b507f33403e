/*
 * Abstract base for typed game resources, holding the resource kind plus static helpers that
 * filter lists by class, compute hashes and clone resources.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public abstract class GameResource
    {
        public readonly GameResourceTypes ResourceType;

        public abstract int GetHash();

        protected GameResource(GameResourceTypes resourceType) => ResourceType = resourceType;

        /// <summary>
        /// Equipment hashes start here, e.g. enum value 3 gives 1003; currency hashes are cast to
        /// byte and lie in 0 to 255, so the ranges stay apart while equipment values are not
        /// negative.
        /// </summary>
        private const int maxItemsInType = 1000;

        /// <summary>
        /// Returns null when the instance is not a T.
        /// </summary>
        public T Extract<T>() where T : GameResource => this as T;

        public Type GetDerivedType()
        {
            switch (ResourceType)
            {
                case GameResourceTypes.Сurrency:
                    return typeof(CurrencyResource);
                case GameResourceTypes.Equipment:
                    return typeof(EquipmentResource);
                default:
                    // Emoji and slot inventory resources end up here as well.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static List<T> GetResources<T>(List<GameResource> gameResources) where T : class
        {
            var systemsResult = new List<T>();
            // Keeps each entry that is a T, subclasses included; null entries are skipped and an
            // empty list gives an empty result.
            for (var i = 0; i < gameResources.Count; i++)
                if (gameResources[i] as T != null)
                    systemsResult.Add(gameResources[i] as T);

            return systemsResult;
        }

        public static int GetResourceHash(CurrencyTypes currencyType) => (byte) currencyType + 0;
        public static int GetResourceHash(EquipmentTypes equipmentType) => maxItemsInType + (int) equipmentType;

        public static GameResource GetClone(GameResource source)
        {
            GameResourceTypes type = source.ResourceType;
            switch (type)
            {
                case GameResourceTypes.Сurrency:
                    CurrencyResource curr = source as CurrencyResource;
                    return new CurrencyResource(curr.CurrencyType, curr.Count);

                case GameResourceTypes.Equipment:
                // Only currency is cloned; equipment and every other kind return null.
                default:
                    return null;

            }
        }
    }
}
