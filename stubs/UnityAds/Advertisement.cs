// Stand-in for the Unity Ads service (UnityEngine.Advertisements): initialising works, an ad is
// ready once initialised, and Show reports the result (Finished) through the callback after the
// ad's length in real time. Nothing is shown and nothing is sent anywhere.
using System;
using System.Collections;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>How long the stand-in's ad runs, in real seconds.</summary>
        public const float AdLength = 1f;

        static bool s_initialized;
        static bool s_showing;

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get { return s_initialized; } }
        public static bool isShowing { get { return s_showing; } }

        public static void Initialize(string gameId, bool testMode)
        {
            s_initialized = true;
            Debug.Log("[ads] initialised for game id " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady() { return s_initialized && !s_showing; }

        public static void Show() { Show(null, null); }

        public static void Show(string placementId, ShowOptions options)
        {
            if (!IsReady())
            {
                Debug.Log("[ads] no ad is ready");
                if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
                return;
            }
            s_showing = true;
            Debug.Log("[ads] showing an ad" + (placementId != null ? " for " + placementId : ""));
            GameObject runner = new GameObject("AdPlayback");
            Object.DontDestroyOnLoad(runner);
            runner.AddComponent<AdRunner>().Begin(options);
        }

        class AdRunner : MonoBehaviour
        {
            public void Begin(ShowOptions options) { StartCoroutine(Play(options)); }

            IEnumerator Play(ShowOptions options)
            {
                float end = Time.realtimeSinceStartup + AdLength;
                while (Time.realtimeSinceStartup < end) yield return null;
                s_showing = false;
                Debug.Log("[ads] ad finished");
                if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
                Destroy(gameObject);
            }
        }

        internal static void Reset() { s_initialized = false; s_showing = false; }
    }
}
