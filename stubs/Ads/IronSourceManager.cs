// Stand-in for the ironSource ads wrapper IronSourceManager: Invoke(placement) plays a rewarded video at once.
using System;
using System.Collections.Generic;

public class IronSourceManager
{
    public static readonly List<string> Calls = new List<string>();
    private static IronSourceManager instance;
    public static IronSourceManager Instance => instance ??= new IronSourceManager();

    // Raised when the video closes: (placement, rewarded). The stand-in always rewards.
    public event Action<string, bool> onRewardedVideoFinished;

    internal static void ResetStandIn()
    {
        Calls.Clear();
        instance = null;
    }

    public void Invoke(string placement)
    {
        ServiceStandIns.Record(Calls, $"IronSourceManager.Invoke({placement})");
        ServiceStandIns.Later(() => onRewardedVideoFinished?.Invoke(placement, true));
    }
}
