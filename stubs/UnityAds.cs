// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): a video ad is ready and is watched to
// the end, unless a test sets Ready or Result otherwise. It prints what it shows.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool Ready = true;
        public static ShowResult Result = ShowResult.Finished;

        public static bool IsReady()
        {
            return Ready;
        }

        public static void Show(ShowOptions options)
        {
            Console.WriteLine("[ad] video: " + Result);
            options.resultCallback(Result);
        }
    }
}
