/*
 * On Start, wires the send button to SendSmile, takes the object pool and the sender and receiver
 * character views from their holder objects, and initializes the pool.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

public class SendSmileTester : MonoBehaviour
{
    [SerializeField] private Button _sendButton;
    [SerializeField] private GameObject _objectsPoolHolder;
    [SerializeField] private GameObject _playerSenderHolder;
    [SerializeField] private GameObject _playerReceiverHolder;
    [SerializeField] private GameObject _addResourceUI;

    private IObjectsPool _objectsPool;
    private ICharacterView _senderView;
    private ICharacterView _receiverView;
    private void Start()
    {
        _sendButton.onClick.AddListener(SendSmile);

        // Each holder must carry the matching component, or GetComponent returns null and the Init
        // call below throws.
        _objectsPool = _objectsPoolHolder.GetComponent<IObjectsPool>();
        _senderView = _playerSenderHolder.GetComponent<ICharacterView>();
        _receiverView = _playerReceiverHolder.GetComponent<ICharacterView>();

        _objectsPool.Init();
    }

    private void SendSmile()
    {
    }

}
