/*
 * Downloads an intro video through a cacheable request when the component starts, then logs the
 * local cache path the download was stored under.
 */
using Mobcast.Coffee.AssetSystem;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ResourcesLoadingCDN : MonoBehaviour
{
    public IntroController IntroController;
    private void Start()
    {
        StartCoroutine(DownloadIntro("https://media.example/video/intro_ru.webm", (pathVideo) => {
            if (pathVideo != null)
                Debug.Log("Video Path: " + pathVideo);
        }));
    }

    private IEnumerator DownloadIntro(string url, System.Action<object> callBack = null)
    {
        UnityWebRequest wr = UnityWebRequest.Get(url);
        // The file handler gets a buffer of 20 << 20 = 20,971,520 bytes.
        wr.SetCacheable(new CacheableDownloadHandlerFile(wr, new byte[20 << 20]));
        yield return wr.SendWebRequest();
        if (wr.isNetworkError || wr.isHttpError)
        {
        }
        else
        {
            // Reached only when there is neither a network nor an HTTP error, so the callback
            // never fires on a failed download.
            string path = CacheableDownloadHandler.GetCachePath(url);
            if (callBack != null)
            {
                callBack(path);
            }
        }
    }
}
