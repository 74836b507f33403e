/*
 * A set of currency amounts keyed by CurrencyTypes, filled by resource or by type and count, read
 * per type, with a Try method that returns a resource through an out parameter.
 */
namespace Game
{
    public interface ICurrencySet
    {
        void AddCurrency(CurrencyResource resource);
        void AddCurrency(CurrencyTypes currencyType, int count);
        CurrencyResource GetCurrency(CurrencyTypes currencyType);
        int GetCurrencyCount(CurrencyTypes currencyType);
        bool TryExtractCurrencyResource(out CurrencyResource currencyResource);
    }
}
