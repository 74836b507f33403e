/*
 * Test component that, on Start, fetches url as text through a cacheable request with a
 * 262144-byte buffer and logs the status code and the body on success.
 */
using Mobcast.Coffee.AssetSystem;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TestDownloadTexture : MonoBehaviour
{
    public RawImage image;
    public string url;
    void Start()
    {
        StartCoroutine(CheckSharesFile(url));
    }

    void Update()
    {
        
    }

    IEnumerator CheckSharesFile(string url)
    {

        var wr = UnityWebRequest.Get(url);
        wr.SetCacheable(new CacheableDownloadHandlerText(wr, new byte[262144]));
        yield return wr.SendWebRequest();
        // On a network or HTTP error nothing is logged.
        if (!wr.isNetworkError && !wr.isHttpError)
        {
            Debug.Log(wr.responseCode);
            Debug.Log((wr.downloadHandler as CacheableDownloadHandlerText).text);
        }

 
    }
    /// <summary>
    /// Same request pattern with a texture handler; on success the downloaded texture is shown in
    /// image.
    /// </summary>
    IEnumerator DownloadImageCoroutine(string url)
    {


        var wr = UnityWebRequest.Get(url);
        wr.SetCacheable(new CacheableDownloadHandlerTexture(wr, new byte[262144]));
        yield return wr.SendWebRequest();
        if (!wr.isNetworkError && !wr.isHttpError)
        {
            Debug.Log(wr.responseCode);
            image.texture = (wr.downloadHandler as CacheableDownloadHandlerTexture).texture;
        }
    }
}
