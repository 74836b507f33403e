/*
 * One check-in point in the level. A tap on its cast receiver asks the owning controller to flag
 * its id, and the controller calls back FlagCheckin or UnflagCheckin to swap the active and ready
 * sprites and record the flag.
 */
using UnityEngine;

namespace Game
{
    public class CheckinCtrl : MonoBehaviour, ICheckinCtrl
    {
        [SerializeField] private CheckinDescription _checkinDescription;
        [SerializeField] private GameObject _spriteActive;
        [SerializeField] private GameObject _spriteReady;

        private ICastReceiver _castReceiver;
        private ICheckinsController _checkinsController;
        private bool _isFlag = false;

        /// <summary>
        /// Init must receive the controller before any tap, because the tap handler calls it.
        /// </summary>
        void ICheckinCtrl.Init(ICheckinsController checkinsController)
        {
            _castReceiver = GetComponent<ICastReceiver>();
            _castReceiver.Init();
            _castReceiver.OnTap += CastReceiverOnTap;
            _checkinsController = checkinsController;
        }

        /// <summary>
        /// The description asset's unique id, used as the controller's lookup key.
        /// </summary>
        int ICheckinCtrl.CheckinType => _checkinDescription.Id;
        bool ICheckinCtrl.isFlag => _isFlag;

        void ICheckinCtrl.FlagCheckin()
        {
            _spriteActive.SetActive(true);
            _spriteReady.SetActive(false);
            _isFlag = true;
        }

        void ICheckinCtrl.UnflagCheckin()
        {
            _spriteActive.SetActive(false);
            _spriteReady.SetActive(true);
            _isFlag = false;
        }

        private void CastReceiverOnTap(ICastData castData)
        {
            _checkinsController.FlagCheckin(_checkinDescription.Id);
        }
    }
}
