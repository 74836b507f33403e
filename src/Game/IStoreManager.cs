/*
 * Stores are registered and fetched by int id after Init, and six getters each return an int.
 */
namespace Game
{
    /// <summary>Restors all available to purchase items data</summary>
    public interface IStoreManager
    {
        void Init(IServices services);
        bool IsInitialized { get; }
        /// <summary>
        /// Stores are added at run time through AddStore, so GetStore can only return what has been
        /// added before.
        /// </summary>
        void AddStore(IStore store);
        IStore GetStore(int id);
        int GetSlotStore();
        int GetNamesStore();
        int GetTabGoldStore();
        int GetTabCrystalStore();
        int GetTabRubinStore();
        int GetSpinSlotMachineStore();
    }
}
