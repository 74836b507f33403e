// Stand-in for CUDLR (the in-game web console): a Server component that, while enabled, serves the
// static [Route] handlers of the loaded assemblies over HTTP on 127.0.0.1 at its Port, and runs the
// static [Command]s through the route /console/run?command=<command and arguments>, answering with
// what the command wrote with Console.Log; /console/out answers with all the console has written,
// including what came later (answers to a command's requests). Handlers marked runOnMainThread run
// on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

namespace CUDLR
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        /// <summary>
        /// The help text is dropped in this stub, while CUDLR keeps it for the list that its
        /// built-in help command prints.
        /// </summary>
        public CommandAttribute(string cmd, string help, bool runOnMainThread = true)
        {
            Command = cmd;
            RunOnMainThread = runOnMainThread;
        }

        public string Command { get; }

        public bool RunOnMainThread { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string route, string methods = "(GET|HEAD)", bool runOnMainThread = true)
        {
            Route = new Regex(route, RegexOptions.IgnoreCase);
            Methods = new Regex(methods);
            RunOnMainThread = runOnMainThread;
        }

        public Regex Route { get; }

        public Regex Methods { get; }

        public bool RunOnMainThread { get; }
    }

    public class RequestContext
    {
        public RequestContext(HttpListenerContext context) => Context = context;

        public HttpListenerContext Context { get; }

        public HttpListenerRequest Request => Context.Request;

        public HttpListenerResponse Response => Context.Response;
    }

    public static class ResponseExtension
    {
        public static void WriteString(this HttpListenerResponse response, string input, string type = "text/plain")
        {
            byte[] bytes = Encoding.UTF8.GetBytes(input ?? "");
            response.StatusCode = 200;
            response.ContentType = type;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }

    public static class Console
    {
        private static readonly object _lock = new object();
        private static readonly object _runLock = new object();
        private static readonly StringBuilder _output = new StringBuilder();
        private static readonly StringBuilder _all = new StringBuilder();

        public static void Log(string str)
        {
            lock (_lock)
            {
                _output.AppendLine(str);
                _all.AppendLine(str);
            }
        }

        internal static string Output()
        {
            lock (_lock)
                return _all.ToString();
        }

        /// <summary>Runs the command whose name starts the line, with the words after it as its arguments; returns what it logged.</summary>
        internal static string Run(string line, IEnumerable<(CommandAttribute attribute, MethodInfo method)> commands)
        {
            line = (line ?? "").Trim();
            (CommandAttribute attribute, MethodInfo method) = commands
                .Where(c => line == c.attribute.Command || line.StartsWith(c.attribute.Command + " "))
                .OrderByDescending(c => c.attribute.Command.Length)
                .FirstOrDefault();
            if (method == null)
                return "Unknown command: " + line + "\n";
            string[] args = line.Substring(attribute.Command.Length).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            lock (_runLock)
            {
                lock (_lock)
                    _output.Clear();
                Server.Invoke(attribute.RunOnMainThread, () => method.Invoke(null, method.GetParameters().Length == 0 ? null : new object[] { args }));
                lock (_lock)
                    return _output.ToString();
            }
        }
    }

    public class Server : MonoBehaviour
    {
        /// <summary>The port served on 127.0.0.1.</summary>
        public int Port = 55055;

        private HttpListener _listener;
        private List<(RouteAttribute attribute, MethodInfo method)> _routes;
        private List<(CommandAttribute attribute, MethodInfo method)> _commands;

        /// <summary>
        /// Unlike CUDLR, whose server also copies Unity's own log messages into the console output,
        /// this stub's console holds only what Console.Log receives.
        /// </summary>
        private void OnEnable()
        {
            string self = typeof(Server).Assembly.GetName().Name;
            List<MethodInfo> methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == self))
                .SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                .ToList();
            _routes = methods.SelectMany(m => m.GetCustomAttributes<RouteAttribute>().Select(a => (a, m))).ToList();
            _commands = methods.SelectMany(m => m.GetCustomAttributes<CommandAttribute>().Select(a => (a, m))).ToList();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            HttpListener listener = _listener;
            new Thread(() => Listen(listener)) { IsBackground = true }.Start();
            Debug.Log("CUDLR serving on http://127.0.0.1:" + Port + "/");
        }

        private void OnDisable()
        {
            _listener?.Close();
            _listener = null;
        }

        private void Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (path == "/console/run")
                {
                    context.Response.WriteString(Console.Run(context.Request.QueryString["command"], _commands));
                    return;
                }
                if (path == "/console/out")
                {
                    context.Response.WriteString(Console.Output());
                    return;
                }
                (RouteAttribute attribute, MethodInfo method) = _routes.FirstOrDefault(r => r.attribute.Route.IsMatch(path) && r.attribute.Methods.IsMatch(context.Request.HttpMethod));
                if (method == null)
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                Invoke(attribute.RunOnMainThread, () => method.Invoke(null, new object[] { new RequestContext(context) }));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        /// <summary>Runs the action here or on the frame loop, waiting for it either way; its exception is passed on.</summary>
        internal static void Invoke(bool onMainThread, Action action)
        {
            if (!onMainThread)
            {
                action();
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            EngineLoop.Post(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            done.Wait();
            if (error != null)
                throw error;
        }
    }
}
