/*
 * Keeps one running total per currency type and lets callers add to it, read it, or drain it one
 * type at a time. Init first fills the dictionary with a zero entry keyed by each cast index from
 * zero up to the enum's value count, so later adds and reads index it directly. The array
 * constructor then folds each supplied resource into those entries, skipping nulls.
 */
using System.Collections.Generic;

namespace Game
{
    public class CurrencySet : ICurrencySet
    {
        private Dictionary<CurrencyTypes, CurrencyResource> _set;

        public CurrencySet()
        {
            Init();
        }

        public CurrencySet(CurrencyResource[] currencyResources)
        {
            Init();

            int length = currencyResources.Length;
            // Walks the array from its last element to its first; the order does not change the
            // totals because counts are summed.
            while (--length > -1)
            {
                AddCurrencyRecource(currencyResources[length]);
            }
        }

        private void Init()
        {
            _set = new Dictionary<CurrencyTypes, CurrencyResource>();

            int currencyTypesCount = System.Enum.GetValues(typeof(CurrencyTypes)).Length;
            for (int index = 0; index < currencyTypesCount; index++)
            {
                CurrencyTypes currencyType = (CurrencyTypes)index;
                _set.Add(currencyType, new CurrencyResource(currencyType, 0));
            }
        }

        private void AddCurrencyRecource(CurrencyResource resource)
        {
            if (resource == null)
            {
                return;
            }

            // Adds to the stored count rather than replacing it, so resources of counts 3 and 5 of
            // one type total 8.
            _set[resource.CurrencyType].Count += resource.Count;
        }

        void ICurrencySet.AddCurrency(CurrencyResource resource)
        {
            AddCurrencyRecource(resource);
        }

        void ICurrencySet.AddCurrency(CurrencyTypes currencyType, int count)
        {
            _set[currencyType].Count += count;
        }

        CurrencyResource ICurrencySet.GetCurrency(CurrencyTypes currencyType)
        {
            // Returns a new object, so changes to it leave the stored count untouched.
            return new CurrencyResource(currencyType, _set[currencyType].Count);
        }

        int ICurrencySet.GetCurrencyCount(CurrencyTypes currencyType)
        {
            return _set[currencyType].Count;
        }

        /// <summary>
        /// Takes the first entry whose count is nonzero, negative included, returns its total and
        /// zeroes it; repeated calls drain each such type, then yield false and null.
        /// </summary>
        bool ICurrencySet.TryExtractCurrencyResource(out CurrencyResource currencyResource)
        {
            foreach (KeyValuePair<CurrencyTypes, CurrencyResource> keyValue in _set)
            {
                if (keyValue.Value.Count != 0)
                {
                    CurrencyResource resource = new CurrencyResource(keyValue.Key, keyValue.Value.Count);
                    keyValue.Value.Count = 0;
                    currencyResource = resource;
                    return true;
                }
            }

            currencyResource = null;
            return false;
        }
    }
}
