// Stand-in for the ad network SDK (rewarded video), written for this project from its callers: Show puts an
// "Advertisement" object on screen, and after ShowSeconds of the frame loop the ad closes with Outcome (Finished
// unless a test sets another). Only one ad plays at a time; a Show while one plays answers Failed at once.
using System;
using System.Collections;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static float ShowSeconds = 1f;
        public static ShowResult Outcome = ShowResult.Finished;

        private static AdPlayback playing;

        public static bool isShowing
        {
            get { return playing != null; }
        }

        public static bool IsReady(string placementId)
        {
            return !isShowing;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (isShowing)
            {
                options.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            GameObject screen = new GameObject("Advertisement");
            Object.DontDestroyOnLoad(screen);
            playing = screen.AddComponent<AdPlayback>();
            playing.StartCoroutine(playing.Play(placementId, options));
        }

        private class AdPlayback : MonoBehaviour
        {
            public IEnumerator Play(string placementId, ShowOptions options)
            {
                Debug.Log("[ads] showing " + placementId);
                yield return new WaitForSeconds(ShowSeconds);
                playing = null;
                Destroy(gameObject);
                options.resultCallback?.Invoke(Outcome);
            }
        }
    }
}
