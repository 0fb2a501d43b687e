// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is shown. It is ready once initialized,
// and Show calls the result callback at once with a finished result.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool isInitialized;

        public static void Initialize(string gameId) {
            isInitialized = true;
        }

        public static bool IsReady(string placementId) {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions options) {
            options.resultCallback(ShowResult.Finished);
        }
    }
}
