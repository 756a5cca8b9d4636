// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service: supported and ready once initialised;
// an ad shows for a few seconds of game time, then its result callback gets Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;
        static float showingUntil;
        static ShowOptions showing;

        public static bool allowPrecache;

        public static bool isSupported { get { return true; } }

        public static bool isShowing
        {
            get
            {
                if (showing != null && Time.time >= showingUntil)
                {
                    ShowOptions finished = showing;
                    showing = null;
                    finished.resultCallback?.Invoke(ShowResult.Finished);
                }
                return showing != null;
            }
        }

        public static void Initialize(string appId, bool testMode)
        {
            initialized = true;
        }

        public static bool isReady()
        {
            return initialized;
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("Advertisement: showing an ad");
            showing = options;
            showingUntil = Time.time + 3;
        }
    }
}
