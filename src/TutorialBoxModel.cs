/*
 * Tracks which tutorial page is on screen and exposes one animation flag per page. Setting Screen
 * recomputes the flags so that the current page's flag is false and the other five are true.
 */
using Game;
using UnityEngine;
using EVLAVIK;

/// <summary>
/// Tutorial box model.
/// </summary>
public class TutorialBoxModel : DictionaryModel
{
    private IServices _services;
    public bool ShowHideButons
    {
        get { return GetProperty<bool>("ShowHideButons"); }
        set { SetProperty("ShowHideButons", value); }
    }
    /// <summary>
    /// Sets Page1 false and the rest true, then Screen = 0 produces the same state again through
    /// SelectionChangeEndEvent. Services is found in the scene, and only a log line marks its
    /// absence.
    /// </summary>
    public TutorialBoxModel()
    {
        Page1Anim = false;
        Page2Anim = true;
        Page3Anim = true;
        Page4Anim = true;
        Page5Anim = true;
        Page6Anim = true;
        Screen = 0;

        var serv = Object.FindObjectOfType<Services>();
        if (serv != null)
        {
            _services = serv.GetComponent<IServices>();            
        }
        else
        {
            UnityEngine.Debug.Log("TutorialBoxModel no finde Services");
        }

    }


    /// <summary>
    /// Every assignment, even of the same value, reruns SelectionChangeEndEvent after the value is
    /// stored.
    /// </summary>
    public int Screen
    {
        get { return GetProperty<int>("Screen"); }
        set { SetProperty("Screen", value);
            SelectionChangeEndEvent(value);
        }
    }

    public bool Page1Anim
    {
        get { return GetProperty<bool>("Page1Anim"); }
        set { SetProperty("Page1Anim", value); }
    }
    public bool Page2Anim
    {
        get { return GetProperty<bool>("Page2Anim"); }
        set { SetProperty("Page2Anim", value); }
    }

    public bool Page3Anim
    {
        get { return GetProperty<bool>("Page3Anim"); }
        set { SetProperty("Page3Anim", value); }
    }
    public bool Page4Anim
    {
        get { return GetProperty<bool>("Page4Anim"); }
        set { SetProperty("Page4Anim", value); }
    }
    public bool Page5Anim
    {
        get { return GetProperty<bool>("Page5Anim"); }
        set { SetProperty("Page5Anim", value); }
    }
    public bool Page6Anim
    {
        get { return GetProperty<bool>("Page6Anim"); }
        set { SetProperty("Page6Anim", value); }
    }

    public bool ShowHide
    {
        get { return GetProperty<bool>("ShowHide"); }
        set { SetProperty("ShowHide", value); }
    }

    public void Hide()
    {
        ShowHide = false;
        ViewManager.Instance.HideView<TutorialBoxModel>();
    }
    /// <summary>
    /// Sets all six flags true, then clears the one for the given index; value 2 leaves Page3Anim
    /// false and the rest true. Values outside 0 to 5 leave every flag true.
    /// </summary>
    public void SelectionChangeEndEvent(int value)
    {
        Page1Anim = true;
        Page2Anim = true;
        Page3Anim = true;
        Page4Anim = true;
        Page5Anim = true;
        Page6Anim = true;
        switch (value)
        {
            case 0:
                Page1Anim = false;
                break;
            case 1:
                Page2Anim = false;
                break;
            case 2:
                Page3Anim = false;
                break;
            case 3:
                Page4Anim = false;
                break;
            case 4:
                Page5Anim = false;
                break;
            case 5:
                Page6Anim = false;
                break;
        }
    }

}
