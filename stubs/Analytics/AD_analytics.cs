// Stand-in for the ad analytics helper AD_analytics: records ad watches and clicks.
using System.Collections.Generic;

public static class AD_analytics
{
    public static readonly List<string> Calls = new List<string>();

    public static void VideoWatch(string adType, string placement) => ServiceStandIns.Record(Calls, $"AD_analytics.VideoWatch({adType}, {placement})");
    public static void VideoClick(string adType, string placement) => ServiceStandIns.Record(Calls, $"AD_analytics.VideoClick({adType}, {placement})");
}
