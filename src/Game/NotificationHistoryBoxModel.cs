/*
 * Holds a notification history list and a visibility flag. Hide clears the flag, attaches
 * OnHideView to the view's onDisableEvent and hides the view, after which OnHideView detaches
 * itself again.
 */
using EVLAVIK;

namespace Game
{
    public class NotificationHistoryBoxModel : DictionaryModel
    {
        public ListModel Items
        {
            get { return GetProperty<ListModel>("Items"); }
            set { SetProperty("Items", value); }
        }
        public bool ShowHide
        {
            get { return GetProperty<bool>("ShowHide"); }
            set { SetProperty("ShowHide", value); }
        }
        /// <summary>
        /// The handler is subscribed before HideView, so it is attached while the view is being
        /// disabled.
        /// </summary>
        public void Hide()
        {
            ShowHide = false; Singleton<ViewManager>.Instance.GetView<NotificationHistoryBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHideView;

            Singleton<ViewManager>.Instance.HideView<NotificationHistoryBoxModel>();
        }
        public void OnHideView()
        {
            Singleton<ViewManager>.Instance.GetView<NotificationHistoryBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHideView;
        }
    }
}
