/*
 * On Awake, creates the file log handler and keeps this object across scene loads.
 */
using UnityEngine;
using UnityEngine.Events;

public class LogInit : MonoBehaviour
{
    FileLogHandler myFileLogHandler;
    public string nameTag;

    void Awake()
    {
        myFileLogHandler = new FileLogHandler();
        DontDestroyOnLoad(this);
    }
}
