// Stand-in for the Facebook SDK (Facebook.Unity), written for this build: no network; app events
// are logged and a share is logged and reported as done.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    internal class ShareResult : IShareResult
    {
        public string Error { get { return null; } }
        public bool Cancelled { get { return false; } }
        public string PostId { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        internal static void Reset()
        {
            IsInitialized = false;
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            // Marks the SDK ready and calls onInitComplete before returning, with no app id
            // needed; the real FB.Init completes later, once the native SDK has started.
            IsInitialized = true;
            Debug.Log("FB: initialized");
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB: app activated");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB: app event " + logEvent);
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("FB: shared " + contentURL);
            if (callback != null)
                callback(new ShareResult { PostId = Guid.NewGuid().ToString("N") });
        }
    }
}
