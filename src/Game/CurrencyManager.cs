using UnityEngine;

namespace Game
{
    /// <summary>
    /// Holds the currency database in the scene, where services are found with GetComponent;
    /// every member is the database's own.
    /// </summary>
    public class CurrencyManager : MonoBehaviour, ICurrencyManager
    {
        [SerializeField] private CurrencyDatabase _currencyDatabase;

        private ICurrencyManager Database => _currencyDatabase;

        void ICurrencyManager.Init(IServices services) => Database.Init(services);
        bool ICurrencyManager.IsInitialized => Database.IsInitialized;
        Currency ICurrencyManager.GetCurrency(string name) => Database.GetCurrency(name);
        Currency ICurrencyManager.GetCurrency(CurrencyTypes type) => Database.GetCurrency(type);
        int ICurrencyManager.GetCurrencyTypes(int id) => Database.GetCurrencyTypes(id);
    }
}
