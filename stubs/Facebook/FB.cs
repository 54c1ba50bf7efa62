// Stand-in for the Facebook SDK (Facebook.Unity; the sign-in/social service can't be had): nobody is signed in, so Graph API calls and app requests answer with an error and nothing is sent.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        private const string NotSignedIn = "Not signed in to Facebook";

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            callback?.Invoke(new ErrorResult(method + " " + query + ": " + NotSignedIn));
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            callback?.Invoke(new ErrorResult("App request: " + NotSignedIn));
        }

        /// <summary>Nobody is signed in, so there is nothing to sign out.</summary>
        public static void LogOut()
        {
        }

        private sealed class ErrorResult : IGraphResult, IAppRequestResult
        {
            public ErrorResult(string error)
            {
                Error = error;
                RawResult = JsonConvert.SerializeObject(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } });
            }

            public string Error { get; private set; }

            public string RawResult { get; private set; }
        }
    }
}
