/*
 * Holds a reward video prompt. The constructor locates the scene's Services object, and ShowVideo
 * passes the stored description to the rewarded-video call, hides the box and then clears the
 * description.
 */
using EVLAVIK;
using Game;
using UnityEngine;

public class RewardVideoBoxModel : DictionaryModel
{
    private IServices _services;

    public RewardVideoDescription data;

    public RewardVideoBoxModel()
    {
        Services _srv = UnityEngine.Object.FindObjectOfType<Services>();
        if (_srv != null)
        {
            _services = _srv.GetComponent<IServices>();
        }
        else
        {
            Debug.Log("RewardVideoBoxModel no finde Services");
        }
    }

    public string Reward
    {
        get { return GetProperty<string>("Reward"); }
        set { SetProperty("Reward", value); }
    }

    public bool ShowHide
    {
        get { return GetProperty<bool>("ShowHide"); }
        set { SetProperty("ShowHide", value); }
    }

    public void Hide()
    {
        ShowHide = false;
        ViewManager.Instance.HideView<RewardVideoBoxModel>();
    }

    public void ShowVideo()
    {
        SDKAppodeal.Instance.showRewardedVideo(data);
        Hide();
        // Because data is cleared here, it must be assigned again before the next ShowVideo.
        data = null;
    }
}
