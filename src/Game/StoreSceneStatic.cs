/*
 * A store placed in a scene that registers itself once the network layer reports its services are
 * ready, using the server or client manager depending on isServer. On the client it also
 * initializes an optional smile receiver. It waits until a player service exists before
 * initializing its child store view.
 */
using System.Collections;
using Mirror;
using UnityEngine;

namespace Game
{
    public class StoreSceneStatic : Store
    {
        [SerializeField] private GameObject _smileReceiver;
        /// <summary>
        /// Must be set before the object is enabled, because OnEnable and OnDisable choose which
        /// static event to use from it.
        /// </summary>
        public bool isServer;

        public override void Init(IServices services)
        {
            base.Init(services);
        }

        private void OnEnable()
        {
            if (isServer)
            {
                // Subscribes to the server or the client event, never both. OnDisable removes the
                // same handler from the same event.
                ServerNetworkManager.OnInitAllServices += OnInitAllServices;
                return;
            }
            ClientNetworkManager.OnInitAllServices += OnInitAllServices;
        }

        private void OnDisable()
        {
            if (isServer)
            {
                ServerNetworkManager.OnInitAllServices -= OnInitAllServices;
                return;
            }
            ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
        }

        private void OnInitAllServices(IServices services)
        {
            if (isServer)
            {
                // The server path runs Init with the event's locator first, so the managers used
                // by Buy and Sell are fetched from it. It then replaces the stored locator with
                // the one held by the network singleton.
                Init(services);
                _services = services;

                _services = ((ServerNetworkManager) NetworkManager.singleton).GetServices();
                _services.GetService<IStoreManager>().AddStore(this);
            }
            else
            {
                // The client path does not call Init. It takes the client manager's services and
                // registers this store with the store manager from them.
                _services = ((ClientNetworkManager) NetworkManager.singleton).GetServices();
                _services.GetService<IStoreManager>().AddStore(this);
                
                StartCoroutine(SetupClientView());
                if (_smileReceiver != null)
                {
                    // The receiver object is expected to carry an INonPlayerSmileReceiver
                    // component.
                    _smileReceiver.GetComponent<INonPlayerSmileReceiver>().Init(_services);                    
                }
                
            }
        }

        /// <summary>
        /// Waits five seconds on the server or half a second on the client, then ends without
        /// further effect.
        /// </summary>
        private IEnumerator Start()
        {
            if (isServer)
            {
                yield return new WaitForSeconds(5f);
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }

        private IEnumerator SetupServerView()
        {
            yield break;
        }

        private IEnumerator SetupClientView()
        {
            // Polls once per frame until an IPlayer service is registered, so the view is
            // initialized only after the local player exists.
            while (!_services.HasService<IPlayer>())
            {
                yield return new WaitForEndOfFrame();
            }

            // Finds the first IStoreView in this object or its children. Without one, a warning is
            // logged and nothing is initialized.
            var view = GetComponentInChildren<IStoreView>();
            if (view != null)
            {
                view.Init(_services, this);
            }
            else
            {
                Debug.LogWarning("StoreSceneStatic no find IStoreView");
            }
            
            yield return null;
        }
    }
}
