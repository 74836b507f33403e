/*
 * Additively loads the scene named in CollisionsScene and exposes its progress as 0 to 100 through
 * LoadingProgress. _services comes from the OnInitAllServices event while the component is
 * enabled, and it is needed after InitStart's three-second wait. After loading, analytics is
 * notified and every object in hideObjects is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadSceneAsync : MonoBehaviour {

    #region variables
    [SerializeField]
    private string CollisionsScene;

    private Game.IServices _services;

    private float _loadingProgress;
    public float LoadingProgress {
        get {
            return _loadingProgress;
        }
    }

    public GameObject[] hideObjects;
    private static LoadSceneAsync _instance;
    /// <summary>
    /// Caches the first instance found in the scene. If there is none, it creates a new GameObject
    /// carrying this component.
    /// </summary>
    public static LoadSceneAsync Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<LoadSceneAsync>();                
            }
            if (_instance == null) {
                GameObject obj = new GameObject("UpdateConfigServer");
                _instance = obj.AddComponent<LoadSceneAsync>();
            }
            return _instance;
        }
    }

    #endregion

    #region unity methods
    private void OnEnable () {
        Game.ClientNetworkManager.OnInitAllServices += OnInitAllServices;
    }

    private void OnDisable () {
        Game.ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
    }

    #endregion

    private void OnInitAllServices (Game.IServices services) {
        _services = services;
    }

    public void InitStart () {
        StartCoroutine(Init());
    }

    private IEnumerator Init () {
        yield return new WaitForSeconds(3);

        yield return StartCoroutine(LoadScene(CollisionsScene));

        _services.GetService<Game.IGameAnalytics>().Action("start_loading_content_level1");
        foreach(var obj in hideObjects) {
            obj.SetActive(false);
        }
    }

    private IEnumerator LoadScene (string sceneName) {

        var asyncScene = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        // Holding back activation makes Unity stop reporting progress at 0.9 until activation is
        // allowed, which is why the check below uses 0.9.
        asyncScene.allowSceneActivation = false;

        while (!asyncScene.isDone) {
            // Dividing by 0.9 rescales Unity's reported range. For example, progress 0.45 shows as
            // 50 and 0.9 shows as 100.
            _loadingProgress = Mathf.Clamp01(asyncScene.progress / 0.9f) * 100;

            if (asyncScene.progress >= 0.9f) {
                asyncScene.allowSceneActivation = true;
                _services.GetService<Game.IGameAnalytics>().Action("end_loading_content_level1");
            }
            yield return null;
        }
    }
}
