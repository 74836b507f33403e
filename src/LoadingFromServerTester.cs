/*
 * Polls a fixed data file with an HTTP HEAD request every three seconds and logs its Last-Modified
 * header or the network error. GetText downloads the same file and overwrites TestObject's fields
 * from the JSON. Two context-menu commands print TestObject as JSON and compare two hard-coded
 * HTTP dates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LoadingFromServerTester : MonoBehaviour {
    public string FileName;
    public ScriptableObject TestObject;
    public GameObject LoadableAssetsManagerHolder;
    public GameObject ServerManagerHolder;

    public int _testInt;

	private void Start () {
        StartCoroutine(CheckModified());
	}

    private IEnumerator CheckModified () {

        var delay3Sec = new WaitForSeconds(3f);

        // The loop has no exit condition, so it runs until the coroutine is stopped or the object
        // is destroyed. Each HEAD request completes before the next three-second wait begins.
        while (true) {

            yield return delay3Sec;

            yield return GetHead();
                       
        }
    }

    private IEnumerator GetHead(){
        var url = "http://data-host.example/data/ScheduleData.json";
        using (UnityWebRequest www = UnityWebRequest.Head(url)) {
            yield return www.SendWebRequest();
            if (www.isNetworkError) {
                Debug.Log(www.error);
            }
            else {
                var lastModified = www.GetResponseHeader("Last-Modified");
                Debug.Log(lastModified);
            }
        }
    }

    private IEnumerator GetText () {

        var url = "http://data-host.example/data/ScheduleData.json";
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
        }
        else {

            var dataText = www.downloadHandler.text;
            Debug.Log(dataText);
            // FromJsonOverwrite writes only the fields present in the JSON onto the existing asset
            // and leaves the other fields unchanged.
            JsonUtility.FromJsonOverwrite(dataText, TestObject);

        }
    }

    [ContextMenu("TestObject JSON")]
    private void TestObjJson () {
        Debug.Log(JsonUtility.ToJson(TestObject));
    }


    [ContextMenu ("Test")]
    private void Test () {

        var saved = "Thu, 02 Aug 2018 20:00:13 GMT";
        var remote = "Thu, 02 Aug 2018 20:01:55 GMT";

        var savedDate = System.DateTime.Parse(saved);
        var remoteDate = System.DateTime.Parse(remote);

        // Comparing Ticks orders the two parsed times. Only a strictly later remote time logs that
        // an update is needed.
        if (remoteDate.Ticks > savedDate.Ticks) {
            Debug.Log("need update");
        }

    }
}
