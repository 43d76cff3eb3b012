// Stand-in for the Facebook SDK for Unity (Facebook.Unity) as the game calls it. There is no Facebook here: the
// SDK initialises, and a login is answered as cancelled, leaving nobody logged in. Only a test may sign a user in,
// by setting FB.TestUser (the Graph answer for /me, which must hold "id") and FB.TestFriends (the friends list);
// Graph calls are then answered from these, and fail while nobody is logged in.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
    }

    public static class FB
    {
        public static Dictionary<string, object> TestUser;
        public static List<object> TestFriends = new List<object>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result = new Result { Cancelled = TestUser == null };
            if (TestUser != null) AccessToken.CurrentAccessToken = result.AccessToken = new AccessToken { UserId = (string)TestUser["id"] };
            if (callback != null) callback(result);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        public static void ActivateApp() { }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters) { }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result();
            if (!IsLoggedIn) result.Error = "No user is logged in";
            else if (query.StartsWith("/me?")) result.ResultDictionary = TestUser;
            else if (query.StartsWith("/me/friends")) result.ResultDictionary = new Dictionary<string, object> { { "data", TestFriends } };
            else result.Error = "Unknown query: " + query;
            if (callback != null) callback(result);
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
