/*
 * Backs one row of a world list, holding its online text, full flag and name as dictionary
 * properties. Enter passes the row's idWorld, with false, to the main menu controller.
 */
using EVLAVIK;
using Game;
using I2.Loc;
using UnityEngine;

public class SelectWorlItemModel : DictionaryModel
{
    public string idWorld;

    public string Online
    {
        get { return GetProperty<string>("Online"); }
        set { SetProperty("Online", value); }
    }

    public bool IsFull
    {
        get { return GetProperty<bool>("IsFull"); }
        set { SetProperty("IsFull", value); }
    }

    public string Name
    {
        get { return GetProperty<string>("Name"); }
        set { SetProperty("Name", value); }
    }

    public void Enter()
    {
        UIMainMenuController.Instance.OnEnterWorldClick(idWorld, false);
    }
}
