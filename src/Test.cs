/*
 * On Start, requests SilverCoins.asset from the streaming assets folder with the legacy WWW class
 * and waits for it to finish. It logs any error and stops there; otherwise it assigns a new
 * Currency instance to someInstance.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Test : MonoBehaviour
{

    public ItemBodyPartHead item;
    public Currency someInstance;

	// Use this for initialization
	void Start () {
        StartCoroutine(LoadStreamingAsset(""));

    }
	
	// Update is called once per frame
	void Update () {
		
	}


    #region test

    public IEnumerator LoadStreamingAsset(string path)
    {
        WWW www = new WWW("file://" + System.IO.Path.Combine(Application.streamingAssetsPath, "SilverCoins.asset")); 

            // Yields one frame at a time until the request completes.
            while (!www.isDone)
                yield return null;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);

                yield break;
            }
            someInstance = ScriptableObject.CreateInstance("Currency") as Currency;
        yield return 0;
    }
    #endregion
}
