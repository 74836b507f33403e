/*
 * On Awake, points LoggerProxy at TestLog/log.txt under the persistent data path, then logs a
 * marker line.
 */
using UnityEngine;

public class LoggerInitialization : MonoBehaviour
{
    private void Awake()
    {
        LoggerProxy.Init(Application.persistentDataPath + @"/TestLog/" + "log.txt");
        Debug.Log("LoggerInitialization");
    }
}
