/*
 * Starts every third-party SDK in the game when this component's Start runs, and maps AppsFlyer
 * conversion data onto Amplitude user properties. Init calls each wrapper singleton's Init in
 * turn, which creates their persistent GameObjects, and then sets up AppsFlyer in debug mode. The
 * conversion callback receives a JSON string, parses it into ConversionData and copies each field
 * to a user property with an af_ prefix. A coroutine also scrapes a web search page for a currency
 * conversion and passes a scaled figure to a callback.
 */
using System;
using System.Collections;
using Game;
using UnityEngine;
using UnityEngine.Networking;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;

public class SDKManager : MonoBehaviour, ISDKManager
{
    private IServices _services;
    #region init

    private void Start()
    {
        Init();
    }
    private void OnEnable()
    {

    }

    /// <summary>
    /// Searches for a fixed RUB amount in USD and pulls the first decimal number from the result
    /// page with one of two patterns. The figure is divided by 1.18 and multiplied by 0.7, so a
    /// scraped 11.80 gives about 7.0, and -1 is passed when neither pattern matches. On a network
    /// or HTTP error the callback is never called.
    /// </summary>
    IEnumerator ConvertCurrencyToUSD(Action<double> callBack = null)
    {
        var value = 597;
        var origin = "RUB";
        var target = "USD";

        var url = string.Format("https://www.google.com/search?q={0}+{1}+to+{2}&hl=en", value, origin, target);
        Debug.Log(url);

        UnityWebRequest wr = UnityWebRequest.Get(url);
        wr.SetRequestHeader("User-Agent", "Mozilla/5.0 (X11; Linux x86_64; rv:55.0) Gecko/20100101 Firefox/55.0");

        yield return wr.SendWebRequest();

        if (!wr.isNetworkError && !wr.isHttpError)
        {
            // value = \d+\.\d+
            var pattern1 = "id=['\"]?knowledge-currency__tgt-input['\"]?[^>]*value=['\"]?(\\d+\\.\\d+)['\"]?";
            var pattern2 = "id=['\"]?exchange_rate['\"]?[^>]*value=['\"]?(\\d+\\.\\d+)['\"]?";
            var options = RegexOptions.IgnoreCase;
            var res = "" + Regex.Match(wr.downloadHandler.text, pattern1, options).Groups[1];
            if (res == "")
            {
                res = "" + Regex.Match(wr.downloadHandler.text, pattern2, options).Groups[1];
            }
            var result = -1d;
            if (!string.IsNullOrEmpty(res))
            {
                result = (double.Parse(res, CultureInfo.InvariantCulture) / 1.1800000f * 0.7f);
            }
            else
            {
                Debug.Log("ERROR VALUE");
            }

            Debug.Log(result);
            if (callBack != null)
            {
                callBack(result);
            }
        }
    }
    public void Init()
    {
        SDKAmplitude.Instance.Init();
        Debug.Log("SDKINIT");
        SDKFacebook.Instance.Init();
        SDKAppodeal.Instance.Init();
        SDKOneSignal.Instance.Init();
        SDKMRGService.Instance.Init();
        SDKMyTracker.Instance.Init();

        AppsFlyer.setIsDebug(true);
        AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        // Passes the dev key from SDKConstant along with the name SDKManager.
        AppsFlyer.init(SDKConstant.APPSFLYER_ANDROID, "SDKManager");
    }

    [System.Serializable]
    public struct ConversionData
    {
        public string af_status;
        public string adset;
        public string adset_id;
        public string campaign;
        public string campaign_id;
        public string is_first_launch;
    }
    public void didReceiveConversionData(string conversionData)
    {
        MonoBehaviour.print("AppsFlyerTrackerCallbacks:: got conversion data = " + conversionData);
        ConversionData data = JsonUtility.FromJson<ConversionData>(conversionData);
        Amplitude.Instance.setUserProperty("af_status", data.af_status);
        Amplitude.Instance.setUserProperty("af_adset", data.adset);
        Amplitude.Instance.setUserProperty("af_adset_id", data.adset_id);
        Amplitude.Instance.setUserProperty("af_campaign", data.campaign);
        Amplitude.Instance.setUserProperty("af_campaign_id", data.campaign_id);
        Amplitude.Instance.setUserProperty("af_is_first_launch", data.is_first_launch);
    }

    public void didReceiveConversionDataWithError(string error)
    {
        MonoBehaviour.print("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
    }

    /// <summary>
    /// The interface version of Init does nothing; the SDKs start from the public Init that Start
    /// calls.
    /// </summary>
    void ISDKManager.Init(IServices services)
    {
    }
    #endregion
}
