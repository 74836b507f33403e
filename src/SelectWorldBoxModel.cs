/*
 * Backs the world selection box, holding its list of item models and a visibility flag.
 */
using Game;
using UnityEngine;
using EVLAVIK;

public class SelectWorldBoxModel : DictionaryModel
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


    public void Hide()
    {
        ShowHide = false;

        // OnHideView is hooked to the view's disable event before hiding and removes itself when
        // it runs, so handlers do not pile up as long as that event fires. GetComponent returns
        // null when the view lacks MonoBehaviourEvent, and this line then throws.
        ViewManager.Instance.GetView<SelectWorldBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHideView;
        ViewManager.Instance.HideView<SelectWorldBoxModel>();

    }

    public void OnHideView()
    {
        ViewManager.Instance.GetView<SelectWorldBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHideView;
    }
}
