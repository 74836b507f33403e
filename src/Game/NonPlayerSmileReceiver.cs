/*
 * Lets a level object that is not a player receive smiles. Init hooks the cast receiver's drop
 * event and reads an id from the assigned asset. Each dropped smile then starts the item cooldown,
 * is sent through the client transmitter, is applied locally through the level objects manager and
 * is raised as OnSmile.
 */
using System;
using UnityEngine;
using EVLAVIK;

namespace Game
{
    public class NonPlayerSmileReceiver : MonoBehaviour, INonPlayerSmileReceiver
    {
        public event Action<ICastDataSmile> OnSmile;
        [SerializeField] private ScriptableObject _uniqueIdAsset;
        
        private ICastReceiver _castReceiver;
        private IServices _services;
        private ILevelObjectsManager _levelObjectsManager;
        private int _uniqueId;

        void INonPlayerSmileReceiver.Init(IServices services)
        {
            // A second Init is ignored, so the drop handler is never subscribed twice.
            if (_services != null)
            {
                Debug.Log("Already initialized::" + name);
                return;
            }

            _castReceiver = GetComponent<ICastReceiver>();
            _castReceiver.Init();
            _castReceiver.OnDrop += OnSmileReceive;
            _services = services;
            _levelObjectsManager = _services.GetService<ILevelObjectsManager>();
            // The assigned asset must implement IUnique; this id tags every smile sent from here.
            _uniqueId = (_uniqueIdAsset as IUnique).GetUniqueId;
        }

        private void OnSmileReceive(ICastData castData)
        {
            if (castData == null)
            {
                return;
            }

            // Drops of any other cast type are ignored.
            if (castData.CastDataType != CastDataTypes.Smile)
            {
                return;
            }

            var smileData = castData as ICastDataSmile;
            Debug.Assert(smileData != null);

            Singleton<ModelManager>.Instance.GetModel<InventoryModel>().StartCoolDownItem(smileData.SmileId);
            _services.GetService<IClientTransmitter>()
                .SendSmileNonPlayer(smileData.SmileId, _services.GetService<IPlayer>().NetId, _uniqueId);
            _levelObjectsManager.ReceiveSmile(smileData.SmileId, _uniqueId);
            OnSmile?.Invoke(smileData);
        }

        int INonPlayerSmileReceiver.GetUniqueId => _uniqueId;
    }
}
