// Stand-ins of the Facebook SDK (Facebook.Unity: sign-in), the share sheet plug-in (AndroidSocialGate)
// and the TextureScale script, with the members the scripts use. Sign-in always succeeds as the user
// set by FB_USER_ID and FB_FIRST_NAME; the share sheet is recorded. Not the plug-ins.
using System;
using System.Collections.Generic;
using EngineHost;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult { }

    class Result : IGraphResult
    {
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
    }

    public static class FB
    {
        static string Setting(string name, string fallback) { return Environment.GetEnvironmentVariable(name) ?? fallback; }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
        {
            AccessToken.CurrentAccessToken = new AccessToken { UserId = Setting("FB_USER_ID", "100000000000001") };
            callback(new Result { ResultDictionary = new Dictionary<string, object>() });
        }

        /// <summary>
        /// query, method and formData are ignored: every call answers at once with only first_name,
        /// unlike the SDK, which sends the Graph request and answers with its response.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
        {
            callback(new Result { ResultDictionary = new Dictionary<string, object> { { "first_name", Setting("FB_FIRST_NAME", "Hoa") } } });
        }
    }
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, string subject)
    {
        Host.Record("Share " + message);
    }
}

public class TextureScale
{
    /// <summary>Nearest-neighbour scaling in place.</summary>
    public static void Point(Texture2D tex, int newWidth, int newHeight)
    {
        int width = tex.width, height = tex.height;
        var source = tex.GetPixels(0, 0, width, height);
        var scaled = new Color[newWidth * newHeight];
        for (int y = 0; y < newHeight; y++)
            for (int x = 0; x < newWidth; x++)
                scaled[y * newWidth + x] = source[y * height / newHeight * width + x * width / newWidth];
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(0, 0, newWidth, newHeight, scaled);
        tex.Apply();
    }
}
