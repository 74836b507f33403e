/*
 * Drives one shared modal dialog. ShowDialog fetches the single DialogBoxModel from the model
 * manager, fills the title, content and button visibility from the Buttons flags, adds the given
 * callbacks and shows the view. The view's buttons call CloseAction, ConfirmAction or
 * CancelAction, each of which runs its own event, clears every callback and hides the view.
 * Callbacks added by several ShowDialog calls before any click pile up and all run on the next
 * click of their button.
 */
using System;
using UnityEngine;

public class DialogBoxModel : EVLAVIK.DictionaryModel
{
    /// <summary>
    /// Flags are combined with |. Custom is 5, which shares bits with Close (1) and Cancel (4), so
    /// passing it alone turns on both of those buttons. All is 7, which sets every standard button.
    /// </summary>
    public enum Buttons
    {
        Close = 1,
        Confirm = 2,
        Cancel = 4,
        Custom = 5,
        All = 7,
        // Callers pass the OK / Yes handler as confirmAction: OK is the confirm button, Cancel / No the cancel button.
        OK = Confirm,
        Ok = Confirm,
        OkCancel = Confirm | Cancel,
        YesNo = Confirm | Cancel,
        YES_NO = Confirm | Cancel
    }

    public event Action closeAction;

    public event Action confirmAction;

    public event Action cancelAction;

    public event Action customAction;

    public string title
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public string content
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public string TitleButtonCustom
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public bool closeButton
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public bool confirmButton
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public bool cancelButton
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    public bool CustomButton
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    public bool showHide
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    public void CloseAction()
    {

        if (closeAction != null)
            closeAction();
        // All callbacks are cleared after a click, so a handler added by one ShowDialog call
        // does not fire again on the next dialog.
        closeAction = null;
        confirmAction = null;
        cancelAction = null;
        customAction = null;
        showHide = false;
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.HideView<DialogBoxModel>();
    }

    public void ConfirmAction()
    {
        if (confirmAction != null)
            confirmAction();
        closeAction = null;
        confirmAction = null;
        cancelAction = null;
        customAction = null;
        showHide = false;
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.HideView<DialogBoxModel>();
    }

    public void CancelAction()
    {
        if (cancelAction != null)
            cancelAction();
        closeAction = null;
        confirmAction = null;
        cancelAction = null;
        customAction = null;
        showHide = false;
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.HideView<DialogBoxModel>();
    }

    public static void ShowDialog(string title, string content, string titleCustomButton, Buttons buttons, Action closeAction = null, Action confirmAction = null, Action cancelAction = null, Action customAction = null)
    {
        DialogBoxModel model = EVLAVIK.Singleton<EVLAVIK.ModelManager>.Instance.GetModel<DialogBoxModel>();
        model.title = title;
        model.TitleButtonCustom = titleCustomButton;
        model.showHide = true;
        model.content = content;
        // Each button's visibility comes from its own bit. For example, Close | Confirm (3) shows
        // the close and confirm buttons and hides cancel.
        model.closeButton = (buttons & Buttons.Close) != 0;
        model.confirmButton = (buttons & Buttons.Confirm) != 0;
        model.cancelButton = (buttons & Buttons.Cancel) != 0;
        // The custom button is shown only when it has a title, whatever the Buttons flags say.
        if (titleCustomButton != "")
        {
            model.CustomButton = true;
        }
        else { model.CustomButton = false; }
        // Handlers are added with +=, not assigned, so they join any that are still registered
        // from an earlier dialog that was never answered.
        if (closeAction != null)
            model.closeAction += closeAction;
        if (confirmAction != null)
            model.confirmAction += confirmAction;
        if (cancelAction != null)
            model.cancelAction += cancelAction;
        if (customAction != null)
            model.customAction += customAction;
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.ShowView<DialogBoxModel>();
    }
}
