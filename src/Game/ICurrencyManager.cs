/*
 * Currencies are looked up by name or by CurrencyTypes after Init, and IsInitialized reports
 * whether Init has run.
 */
namespace Game
{
    public interface ICurrencyManager
    {
        void Init(IServices services);
        bool IsInitialized { get; }
        Currency GetCurrency(string name);
        Currency GetCurrency(CurrencyTypes type);
        int GetCurrencyTypes(int id);
    }
}
