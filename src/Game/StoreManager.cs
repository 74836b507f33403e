/*
 * Holds the registry of stores keyed by their asset's uniqueId and exposes the ids of fixed store
 * assets set in the inspector. Init must run before AddStore, because it creates the dictionary.
 * Scene stores register themselves once services are ready, and callers look stores up by id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class StoreManager : MonoBehaviour, IStoreManager
    {
        private Dictionary<int, IStore> _stores;

        [SerializeField] private StoreDetails _itemSpinSlotMachineStore;
        [SerializeField] private StoreDetails _slotStore;
        [SerializeField] private StoreDetails _nameStore;
        [SerializeField] private StoreDetails _tabGoldStore;
        [SerializeField] private StoreDetails _tabCrystalStore;
        [SerializeField] private StoreDetails _tabRubinStore;
        [SerializeField] private StoreDetails[] _observationsStore;

        private IServices _services;
        /// <summary>
        /// The getters return the uniqueId of the matching serialized asset, for lookup with
        /// GetStore.
        /// </summary>
        int IStoreManager.GetSpinSlotMachineStore()
        {
            return _itemSpinSlotMachineStore.Id;
        }
        int IStoreManager.GetSlotStore()
        {
            return _slotStore.Id;
        }

        int IStoreManager.GetNamesStore()
        {
            return _nameStore.Id;
        }
        int IStoreManager.GetTabGoldStore()
        {
            return _tabGoldStore.Id;
        }
        int IStoreManager.GetTabCrystalStore()
        {
            return _tabCrystalStore.Id;
        }
        int IStoreManager.GetTabRubinStore()
        {
            return _tabRubinStore.Id;
        }

        void IStoreManager.Init(IServices services)
        {
            // Calling Init again replaces the dictionary and drops every registered store.
            _stores = new Dictionary<int, IStore>();
            _services = services;
        }

        /// <summary>
        /// Based only on whether Init has run with a non-null locator.
        /// </summary>
        bool IStoreManager.IsInitialized => _services != null;

        public void AddStore(IStore store)
        {
            // Stores whose asset id is 0 are silently skipped.
            if (store.GetData().uniqueId == 0)
            {
                return;
            }
            
            // Dictionary.Add throws if two stores share an id.
            _stores.Add(store.GetData().uniqueId,store);
        }

        public IStore GetStore(int id)
        {
            // An unregistered id throws KeyNotFoundException.
            return _stores[id];
        }
    }
}
