// Stand-in for the native ads/attribution bridge NativeApi and its AdsPlacement enum: records the attribution events.
using System.Collections.Generic;

public enum AdsPlacement
{
    Chest
}

public static class NativeApi
{
    public static readonly List<string> Calls = new List<string>();

    public static void LogAF(string eventName, ASObject values) => ServiceStandIns.Record(Calls, $"NativeApi.LogAF({eventName}, {values})");
}
