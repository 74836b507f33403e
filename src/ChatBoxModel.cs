/*
 * Chat panel model: Init stores the services, and Close brings back the hall's chat button before
 * hiding the panel through ShowHide.
 */
using Game;
using UnityEngine;
using EVLAVIK;

public class ChatBoxModel : DictionaryModel {
    

    public bool ShowHide { get { return GetProperty<bool>("ShowHide");  } set { SetProperty("ShowHide", value); } }
    private IServices _services;
    public void Init(IServices services)
    {
        _services = services;
    }

    public void Close()
    {
        Singleton<ModelManager>.Instance.GetModel<HallModel>().ShowButtonChat = true;
        ShowHide = false;
    }


}
