using System.Collections;
using UnityEngine;

/**
 * helper class for run coroutines, does not need to manually inject to scene, class use only from code
 **/
public class CoroutineRunner : MonoBehaviour
{
    /// <summary>
    /// Creates its own object that survives scene loads and destroys itself once the given
    /// coroutine finishes.
    /// </summary>
    public static CoroutineRunner RunCoroutine(IEnumerator coroutine)
    {
        var gameObject = new GameObject("runner"); 
        DontDestroyOnLoad(gameObject);
        var coroutineComponent = gameObject.AddComponent<CoroutineRunner>();
        coroutineComponent.StartCoroutine(coroutineComponent.MonitorRunning(coroutine));
        return coroutineComponent;
    }

    private IEnumerator MonitorRunning(IEnumerator coroutine)
    {
        while (coroutine.MoveNext())
        {
            // Passing Current through lets Unity honour yield instructions such as waits inside
            // the wrapped coroutine.
            yield return coroutine.Current;
        }

        Destroy(this.gameObject);
    }
}
