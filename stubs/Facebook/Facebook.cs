// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a plain sign-in stand-in. Login succeeds
// only when a user id was set through the non-Unity FB.SetSignedInUser, otherwise it answers
// Cancelled; ShareLink succeeds only while logged in; callbacks run at once.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }
    }

    public static class Utilities
    {
        public static string ToCommaSeparateList(IEnumerable<string> list)
        {
            return list == null ? string.Empty : string.Join(",", list);
        }
    }

    internal class FBResult : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        private static string s_SignedInUser;
        private static int s_PostCount;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        // Non-Unity (tests, host command): the user a login signs in as; null makes logins cancel.
        public static void SetSignedInUser(string userId)
        {
            s_SignedInUser = userId;
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// This is empty here, whereas the SDK's ActivateApp logs an app activation event for
        /// Facebook's app analytics.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        /// <summary>
        /// Read and publish logins share this path here, and nothing checks IsInitialized. The SDK
        /// asks for the two kinds of permission separately and throws when login is called before
        /// Init.
        /// </summary>
        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            FBResult result = new FBResult();
            if (string.IsNullOrEmpty(s_SignedInUser))
            {
                result.Cancelled = true;
                result.RawResult = "{\"cancelled\":true}";
            }
            else
            {
                List<string> granted = new List<string>();
                if (AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.UserId == s_SignedInUser)
                {
                    granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
                }
                if (permissions != null)
                {
                    foreach (string permission in permissions)
                    {
                        if (!granted.Contains(permission))
                        {
                            granted.Add(permission);
                        }
                    }
                }
                string token = "token-" + s_SignedInUser;
                AccessToken.CurrentAccessToken = new AccessToken(token, s_SignedInUser, granted);
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.RawResult = "{\"user_id\":\"" + s_SignedInUser + "\",\"access_token\":\"" + token + "\"}";
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// This sends nothing and always answers an empty JSON object, whatever the query and
        /// method. The SDK sends the request to the Graph API and passes its reply back.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            FBResult result = new FBResult();
            result.RawResult = "{}";
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            FBResult result = new FBResult();
            if (IsLoggedIn)
            {
                s_PostCount++;
                result.RawResult = "{\"id\":\"" + AccessToken.CurrentAccessToken.UserId + "_" + s_PostCount + "\"}";
            }
            else
            {
                result.Cancelled = true;
                result.RawResult = "{\"cancelled\":true}";
            }
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
