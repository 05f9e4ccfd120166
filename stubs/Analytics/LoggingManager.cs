// Stand-in for the analytics logger LoggingManager: records rewarded-video events.
using System.Collections.Generic;

public class LoggingManager
{
    public static readonly List<string> Calls = new List<string>();
    public static LoggingManager instance = new LoggingManager();

    internal static void ResetStandIn()
    {
        Calls.Clear();
        instance = new LoggingManager();
    }

    public void LogRewardVideoAd(string placement) => ServiceStandIns.Record(Calls, $"LoggingManager.LogRewardVideoAd({placement})");
}
