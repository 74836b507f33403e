/*
 * Drives a five-star rating box. Each star handler lights stars one to n, records the rating and
 * turns on the pick-up button. The rate, pick-up and cancel handlers send the rating to the server
 * through the transmitter, then hide the box and the hall's rate-me button. Init must run before
 * any of these, since each of them uses the services and transmitter that Init stores. While show
 * is true, Init also hooks campaign mission completion, and the hall button appears only when
 * PlayerPrefs flags allow it and the completed mission matches the stored one.
 */
using UnityEngine;
using System.Collections.Generic;
using EVLAVIK;
using System;
using Game;

public class RateMeBoxModel : DictionaryModel 
{
    IServices _services;
   
    IClientMissionsManager _clientMissionsManager;
    IClientTransmitter _clientTransmitter;
    
    /// <summary>
    /// ShowMissionCompleted overwrites this from PlayerPrefs before comparing it, so the initial
    /// value only matters until the first event.
    /// </summary>
    public int idCampaignMissionCompleted = -2084274553;

    /// <summary>
    /// Stays 0 until a star is clicked and becomes -1 after cancel. The server and analytics
    /// receive this value.
    /// </summary>
    int _rateStar;
    /// <summary>
    /// Only Init reads this, so clearing it in the rate or cancel handlers affects later Init
    /// calls, not a subscription already made.
    /// </summary>
    public bool show = true;
    public void Init( IServices services)
    {
        _services = services;
        _clientTransmitter = _services.GetService<IClientTransmitter>();
        if (show)
        {
            _clientMissionsManager = _services.GetService<IClientMissionsManager>();
            _clientMissionsManager.OnCampaignMissionCompleted += ShowMissionCompleted;
        }

	}
    	 		
	public bool Star1 
	{
		get{ return GetProperty<bool>("Star1"); }
		set{ SetProperty("Star1", value); }
	}
    	 		
	public bool Star2 
	{
		get{ return GetProperty<bool>("Star2"); }
		set{ SetProperty("Star2", value); }
	}
    	 		
	public bool Star3 
	{
		get{ return GetProperty<bool>("Star3"); }
		set{ SetProperty("Star3", value); }
	}
    	 		
	public bool Star4 
	{
		get{ return GetProperty<bool>("Star4"); }
		set{ SetProperty("Star4", value); }
	}
    	 		
	public bool Star5 
	{
		get{ return GetProperty<bool>("Star5"); }
		set{ SetProperty("Star5", value); }
	}
    	 		
	public bool PickUpButton 
	{
		get{ return GetProperty<bool>("PickUpButton"); }
		set{ SetProperty("PickUpButton", value); }
	}


    /// <summary>
    /// Stars fill cumulatively: star 1 lights only Star1 and clears the other four, and every
    /// rating turns on PickUpButton.
    /// </summary>
    public void OnClickStar1(){
		_rateStar = 1;
	
		Star1 = true;
		Star2 = false;
		Star3 = false;
		Star4 = false;
		Star5 = false;
		PickUpButton = true;
	}
    	 		
	public void OnClickStar2(){
		_rateStar = 2;

		Star1 = true;
		Star2 = true;
		Star3 = false;
		Star4 = false;
		Star5 = false;
		PickUpButton = true;
    }
    	 		
	public void OnClickStar3(){
		_rateStar = 3;

		Star1 = true;
		Star2 = true;
		Star3 = true;
		Star4 = false;
		Star5 = false;
			
		PickUpButton = true;
    }
    	 		
	/// <summary>
	/// Every star handler sets _rateStar, and only a value of 4 or 5 makes
	/// GoToStore open the store.
	/// </summary>
	public void OnClickStar4(){

		Star1 = true;
		Star2 = true;
		Star3 = true;
		Star4 = true;
		Star5 = false;
		
		_rateStar = 4;
		PickUpButton = true;
    }

    public void OnClickStar5(){

		Star1 = true;
		Star2 = true;
		Star3 = true;
		Star4 = true;
		Star5 = true;
		
		_rateStar = 5;
		PickUpButton = true;
    }
    	 		
	public void Hide(){

		ViewManager.Instance.HideView<RateMeBoxModel>();
	}

    private void ShowMissionCompleted( int idMission, bool newLevel)
    {
        // Missing keys read as 0, so when nothing is stored the id check below returns early.
        idCampaignMissionCompleted = PlayerPrefs.GetInt("RATE_ME_ID_MISSION", 0);

        // The guards run in order: showing disabled, no stored mission, already rated (OnClickRate
        // sets RATE to 1). For example, with RATE_ME_SHOW 1, a stored id of 12 and RATE 0,
        // completing mission 12 shows the hall button and mission 11 does nothing.
        if (PlayerPrefs.GetInt("RATE_ME_SHOW", 0) == 0)
            return;

        if (idCampaignMissionCompleted == 0)
            return;

        if (PlayerPrefs.GetInt("RATE", 0) == 1)
            return;

        if (idMission == idCampaignMissionCompleted)
        {
            
            var model = ModelManager.Instance.GetModel<HallModel>();
            model.ShowButtonRateMe = true;
        }
    }

    private void GoToStore()
    {
        if (_rateStar == 4 || _rateStar == 5)
        {
            Application.OpenURL("market://details?id=com.cyrevio.likes");
        }
    }

    public void OnClickNoRate()
    {
        _rateStar = -1;

        Star1 = false;
        Star2 = false;
        Star3 = false;
        Star4 = false;
        Star5 = false;

        _clientTransmitter.OnRateMe(_services.GetService<IPlayer>().NetId, _rateStar);
        _services.GetService<IGameAnalytics>().Action("canceled_rating", null);
        Hide();
        var model = ModelManager.Instance.GetModel<HallModel>();
        model.ShowButtonRateMe = false;
        // This path never writes the RATE preference, so unlike OnClickRate it does not close the
        // already-rated guard.
        show = false;
    }


    public void OnClickRate()
    {
        // OnPickReward leaves _rateStar unchanged, so the analytics below log the same value. For
        // example, a rating of 3 opens no store, sends 3 and logs rate_value 3.
        GoToStore();
        PlayerPrefs.SetInt("RATE", 1);
        OnPickReward();

        var log = _services.GetService<IGameAnalytics>();
        string eventName = "take_reward";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("rate_value", _rateStar);
        log.Action(eventName, eventData);
    }

    /// <summary>
    /// Called directly, this sends _rateStar without setting the RATE preference.
    /// </summary>
    public void OnPickReward()
    {
        _clientTransmitter.OnRateMe(_services.GetService<IPlayer>().NetId, _rateStar);
        show = false;
        var model = ModelManager.Instance.GetModel<HallModel>();
        model.ShowButtonRateMe = false;
        Hide();
    }
}
