// Stand-in for Unity Ads (namespace UnityEngine.Advertisements): no ad service is reached.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public static class Advertisement
    {
        public static void Initialize(string gameId) { }
    }
}
