/*
 * Backs a robot info box with a description text and a visibility flag; Hide clears the flag
 * before asking ViewManager to hide the view.
 */
using EVLAVIK;


public class RobotInfoBoxModel : DictionaryModel
{
    public string Discription
    {
        get { return GetProperty<string>("Discription"); }
        set { SetProperty("Discription", value); }
    }

    public bool ShowHide
    {
        get { return GetProperty<bool>("ShowHide"); }
        set { SetProperty("ShowHide", value); }
    }

    
    public void Hide()
    {
        ShowHide = false;
        ViewManager.Instance.HideView<RobotInfoBoxModel>();
    }
}
