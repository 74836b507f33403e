/*
 * Holds the state of one shared error dialog and drives it. ShowDialog fetches the model from
 * ModelManager, picks a localized title and text by error code, logs an analytics event, sets the
 * button flags and callbacks, then asks ViewManager to show the view. CloseAction, ConfirmAction
 * and RefreshAction run the stored callbacks, and only CloseAction clears all three and hides the
 * view. Because the model is shared, callbacks from an earlier dialog stay until CloseAction
 * clears them, and ShowDialog checks for them before attaching new ones.
 */
using System;
using System.Collections.Generic;
using Game;
using I2.Loc;
using EVLAVIK;

public class ErrorDialogBoxModel : DictionaryModel
{
    /// <summary>
    /// Static, so it keeps the last code set by ShowDialog across dialogs; codes that match no case
    /// leave it unchanged.
    /// </summary>
    public static int currentCodeError;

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

    public string btnConfirmLable
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public bool closeButton
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public bool refreshButton
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public bool confirmButton
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public bool showHide
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public event System.Action closeAction;
    public event System.Action refreshmAction;
    public event System.Action confirmAction;

    /// <summary>
    /// Bit flags combined with |; for example Close | Confirm is 3, which ShowDialog maps to
    /// closeButton and confirmButton true and refreshButton false.
    /// </summary>
    [Flags]
    public enum Buttons
    {
        Close = (1 << 0),
        Confirm = (1 << 1),
        Refresh = (1 << 2),
        None = 0,
        All = (Close | Confirm | Refresh),
    }

    /// <summary>
    /// Runs the close callback once, then drops the close, refresh and confirm callbacks so the
    /// next dialog starts without them.
    /// </summary>
    public void CloseAction()
    {
        if (closeAction != null)
        {
            closeAction();
        }
        closeAction = null;
        refreshmAction = null;
        confirmAction = null;
        // Marks the model hidden as well as hiding the view, so showHide matches the view's state.
        this.showHide = false;
        ViewManager.Instance.HideView<ErrorDialogBoxModel>();
    }

    /// <summary>
    /// Leaves the refresh callback attached, so each refresh runs it again until CloseAction clears
    /// it.
    /// </summary>
    public void RefreshAction()
    {
        if (refreshmAction != null)
        {
            refreshmAction();
        }
    }

    /// <summary>
    /// Runs the confirm callback at most once; a second press finds it null and does nothing.
    /// </summary>
    public void ConfirmAction()
    {
        if (confirmAction != null)
            confirmAction();
        confirmAction = null;        
    }

    public static void ShowDialog(int errorCode, string content, Buttons buttons, Action closeAction = null, Action confirmAction = null, Action refreshAction = null)
    {
        var dialogModel = ModelManager.Instance.GetModel<ErrorDialogBoxModel>();
        dialogModel.btnConfirmLable = "Confirm";
        // Codes that match no case keep these empty, which gives an empty title and text and an
        // event named "[error] ".
        string title = "";
        string text = "";
        string category = "error";
        string action = "";
        switch (errorCode)
        {
            case 5:
                title = LocalizationManager.GetTranslation("ErrorBox/connection_closed_header");
                text = LocalizationManager.GetTranslation("ErrorBox/connection_closed").Replace("{[ERROR_CODE]}", errorCode.ToString());
                currentCodeError = 5;
                action = "connection_closed";
                break;
            case 4:
                title = LocalizationManager.GetTranslation("ErrorBox/connection_header");
                text = LocalizationManager.GetTranslation("ErrorBox/connection_master");
                currentCodeError = 3;
                action = "connection _to_master";
                break;
            case 503:
                title = LocalizationManager.GetTranslation("ErrorBox/no_internet_header");
                text = LocalizationManager.GetTranslation("ErrorBox/no_internet");
                action = "error_no_internet";
                currentCodeError = 503;
                break;
            case 3:
                title = LocalizationManager.GetTranslation("ErrorBox/unknown_header");
                text = LocalizationManager.GetTranslation("ErrorBox/unknown").Replace("{[ERROR_CODE]}", errorCode.ToString());
                currentCodeError = 3;
                action = "no _init_purchaser";
                break;
            case 2:
                title = LocalizationManager.GetTranslation("ErrorBox/server_unavailable_header");
                text = LocalizationManager.GetTranslation("ErrorBox/server_unavailable").Replace("{[TIMER]}", "{0}");
                // The timer token becomes a "{0}" placeholder and is not filled in here.
                currentCodeError = 2;
                action = "server_unavailable";

                break;
            case 1:
                title = LocalizationManager.GetTranslation("ErrorBox/update_header");
                text = LocalizationManager.GetTranslation("ErrorBox/update");
                // Only the update case changes the confirm label from the default set above.
                dialogModel.btnConfirmLable = LocalizationManager.GetTranslation("Other/update");
                currentCodeError = 1;
                action = "update";
                break;
            case 0: 
                title = LocalizationManager.GetTranslation("ErrorBox/unknown_header");
                text = LocalizationManager.GetTranslation("ErrorBox/unknown").Replace("{[ERROR_CODE]}", errorCode.ToString());
                currentCodeError = 0;
                action = "unknown";
                break;
        }

        // The event name joins category and action, so code 5 logs "[error] connection_closed";
        // the caller's content goes in as info, while the dialog shows the localized text instead.
        Amplitude.Instance.logEvent(string.Format("[{0}] {1}", category, action), new Dictionary<string, object>()
        {
            {"info", content}
        });
            
        dialogModel.title = title;
        dialogModel.showHide = true;
        dialogModel.content = text;
        dialogModel.confirmButton = (buttons & Buttons.Confirm) != 0;
        dialogModel.closeButton = (buttons & Buttons.Close) != 0;
        dialogModel.refreshButton = (buttons & Buttons.Refresh) != 0;

        // Confirm and refresh callbacks are attached only when none is pending, so a second
        // ShowDialog before ConfirmAction or CloseAction keeps the first callback and drops the
        // new one.
        if (confirmAction != null && dialogModel.confirmAction == null)
            dialogModel.confirmAction += confirmAction;

        // Close callbacks always add on, so several ShowDialog calls before CloseAction make it
        // run each of them in order.
        if (closeAction != null)
            dialogModel.closeAction += closeAction;

        if (refreshAction != null && dialogModel.refreshmAction == null)
            dialogModel.refreshmAction += refreshAction;

        ViewManager.Instance.ShowView<ErrorDialogBoxModel>();
    }
}
