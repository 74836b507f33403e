// Stand-in for the Facebook SDK (Facebook.Unity): it initializes, but sign-in is not rebuilt: a login
// answers with an error in its result (and in the device log) and no access token, and Graph API calls
// answer with an error.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public class AccessToken
    {
        private AccessToken()
        {
        }

        /// <summary>The signed-in user's token: none, as sign-in is not rebuilt.</summary>
        public static AccessToken CurrentAccessToken => null;

        public string UserId { get; }

        public string TokenString { get; }

        public IEnumerable<string> Permissions { get; }
    }

    public static class FB
    {
        private sealed class ErrorResult : ILoginResult, IGraphResult
        {
            public ErrorResult(string error)
            {
                Error = error;
                RawResult = "{\"error\":\"" + error + "\"}";
            }

            public string Error { get; }

            public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();

            public string RawResult { get; }
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            // Called at once, inside Init. The SDK finishes initializing asynchronously before
            // calling it. onHideUnity and authResponse are ignored here.
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => DeviceLog.Write("Facebook", "app activated");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var refusal = new ErrorResult("Facebook sign-in is not available");
            DeviceLog.Write("Facebook", "login failed: " + refusal.Error);
            callback?.Invoke(refusal);
        }

        /// <summary>
        /// The body is empty here, whereas the SDK ends the session and clears the token. No token
        /// is ever set in this stub, so nothing changes.
        /// </summary>
        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
            => callback?.Invoke(new ErrorResult("Not signed in to Facebook"));
    }
}
