/*
 * Copies each formatted Unity log message into a text file under the persistent data path, then
 * passes it on to whatever handler was active before.
 */
using UnityEngine;
using System.IO;
using System;
public class FileLogHandler : ILogHandler
{
    private FileStream m_FileStream;
    private StreamWriter m_StreamWriter;
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the earlier handler before
    /// the constructor installs this one; forwarding to it does not loop back here.
    /// </summary>
    private ILogHandler m_DefaultLogHandler = Debug.unityLogger.logHandler;
    public string nameTag;
    /// <summary>
    /// Init FileLogHandler for ProLog
    /// </summary>
    public FileLogHandler()
    {
        string filepath = Application.persistentDataPath + "/MyLogs.txt";
        m_FileStream = new FileStream(filepath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        m_StreamWriter = new StreamWriter(m_FileStream);
        Debug.unityLogger.logHandler = this;
    }

    /// <summary>
    /// Handle and save logs to File
    /// </summary>
    public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
    {
        m_StreamWriter.WriteLine(string.Format(nameTag + format, args));
        m_StreamWriter.Flush();
        m_DefaultLogHandler.LogFormat(logType, context, format, args);
    }

    /// <summary>
    /// Handle Exception
    /// </summary>
    public void LogException(Exception exception, UnityEngine.Object context)
    {
        // Exceptions go only to the earlier handler, not to the file.
        m_DefaultLogHandler.LogException(exception, context);
    }
}
