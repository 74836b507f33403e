/*
 * Init builds one pattern layout and gives it to a file appender and a Unity appender, adds both
 * to the root of this assembly's log4net repository, marks the repository configured and logs a
 * start line.
 */
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

/// <summary>
/// Sets up log4net: every message goes to the log file and on to Unity's log.
/// </summary>
public static class LoggerProxy
{
    public static void Init(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
        layout.ActivateOptions();
        // AppendToFile keeps the lines of earlier runs in the same file.
        var file = new FileAppender { File = path, AppendToFile = true, Layout = layout };
        file.ActivateOptions();
        var unity = new UnityAppender { Layout = layout };
        unity.ActivateOptions();

        var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(LoggerProxy).Assembly);
        hierarchy.Root.AddAppender(file);
        hierarchy.Root.AddAppender(unity);
        // Loggers of a repository not marked configured drop their messages.
        hierarchy.Configured = true;
        LogManager.GetLogger(typeof(LoggerProxy)).Info("Log started: " + path);
    }
}
