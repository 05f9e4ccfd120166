// Stand-in for the native ads/attribution bridge NativeApi and its AdsPlacement enum: rewarded video plays at once.
using System;
using System.Collections.Generic;

public enum AdsPlacement
{
    Chest
}

public static class NativeApi
{
    public static readonly List<string> Calls = new List<string>();

    // Raised when the video closes: (placement, rewarded). The stand-in always rewards.
    public static event Action<AdsPlacement, bool> onRewardVideoFinished;

    internal static void ResetStandIn()
    {
        Calls.Clear();
        onRewardVideoFinished = null;
    }

    public static void LogAF(string eventName, ASObject values) => ServiceStandIns.Record(Calls, $"NativeApi.LogAF({eventName}, {values})");
}
