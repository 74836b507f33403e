/*
 * Adds two currencies of the same type into a new resource, e.g. 5 coins and 7 coins give 12 coins
 * and true; mixed types or non-currency input give false and a null sum.
 */
namespace Game
{
    public static class GameResourceUtil
    {
        public static bool CurrencySum(GameResource res1, GameResource res2, out GameResource sum)
        {
            CurrencyResource cur1 = res1 as CurrencyResource;
            CurrencyResource cur2 = res2 as CurrencyResource;

            if (cur1 != null && cur2 != null && cur1.CurrencyType == cur2.CurrencyType)
            {
                sum = new CurrencyResource(cur1.CurrencyType, cur1.Count + cur2.Count);
                return true;
            }

            sum = null;
            return false;
        }


    }
}
