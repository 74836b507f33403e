using UnityEngine;

namespace Game
{
    /// <summary>
    /// Base of the scene objects the level objects manager starts (DJ, smoker, speaker, quest
    /// board): its id comes from the unique asset, and it takes the services it was started with.
    /// </summary>
    public class DefaultLevelObject : MonoBehaviour, ILevelObject
    {
        /// <summary>
        /// The asset must implement IUnique, or Init throws on the cast.
        /// </summary>
        [SerializeField] private ScriptableObject _uniqueIdAsset;
        [SerializeField] private Transform _smilePivot;
        [SerializeField] private GameObject _smileReceiverHolder;
        [SerializeField] private AudioSource _audio;
        [SerializeField] private bool _isUpdatable;

        protected IServices Services { get; private set; }

        protected IClientTransmitter ClientTransmitter { get; private set; }

        protected GameObject SmileReceiverHolder => _smileReceiverHolder;

        protected AudioSource Audio => _audio;

        public int GetUniqueId { get; private set; }

        public Transform GetSmilePivot => _smilePivot;

        public bool IsUpdatable => _isUpdatable;

        public virtual void Init(IServices services)
        {
            Services = services;
            ClientTransmitter = services.GetService<IClientTransmitter>();
            GetUniqueId = (_uniqueIdAsset as IUnique).GetUniqueId;
            // Its spot takes dropped emoji for it.
            if (_smileReceiverHolder != null)
            {
                _smileReceiverHolder.GetComponent<INonPlayerSmileReceiver>().Init(services);
            }
        }

        /// <summary>
        /// The server answers a smile with the object's new state, so nothing changes here.
        /// </summary>
        public virtual void ReceiveSmile(int smileId)
        {
        }

        public virtual void Update()
        {
        }
    }
}
