/*
 * On start, loads the scene named by CollisionsScene alongside the current one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ServerSceneManager : MonoBehaviour
{
   [SerializeField]
   private string CollisionsScene;
   
   IEnumerator Start()
   {
      // Additive mode keeps the current scene loaded.
      SceneManager.LoadScene(CollisionsScene, LoadSceneMode.Additive);
      yield break;
   }
}
