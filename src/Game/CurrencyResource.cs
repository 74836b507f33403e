/*
 * Holds an amount of one currency as a game resource, built either from a currency type directly
 * or from a fixed integer id that the second constructor turns into a type. Its hash comes from
 * GameResource's currency hashing, so it depends only on the currency type and never on the count.
 */
namespace Game
{
    public class CurrencyResource : GameResource
    {
        public readonly CurrencyTypes CurrencyType;
        private int _count;

        public CurrencyResource(CurrencyTypes currencyType, int count) : base(GameResourceTypes.Сurrency)
        {
            CurrencyType = currencyType;
            _count = count;
        }

        public CurrencyResource(int id, int count) : base(GameResourceTypes.Сurrency)
        {
            // An id not matched below leaves CurrencyType at the enum's default value, with no
            // error.
            switch (id)
            {
                case -1632838126:
                    CurrencyType = CurrencyTypes.Crystals;
                    break;
                case -694665686:
                    CurrencyType = CurrencyTypes.Coins;
                    break;
                case 1556473327:
                    CurrencyType = CurrencyTypes.Like;
                    break;
                case -285293784:
                    CurrencyType = CurrencyTypes.Diamond;
                    break;
                case -296887569:
                    CurrencyType = CurrencyTypes.Dollar;
                    break;
            }

            _count = count;
        }


        public int Count
        {
            get => _count;
            set => _count = value;
        }

        public override int GetHash() => GetResourceHash(CurrencyType);
    }
}
