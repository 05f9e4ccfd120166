// Stand-in for the PlayFab backend wrapper SafetyPlayfab: records requests, answers at once (no network).
using System.Collections.Generic;
using System.Threading.Tasks;

public class SafetyPlayfab
{
    public static readonly List<string> Calls = new List<string>();
    private static SafetyPlayfab instance;
    public static SafetyPlayfab Instance => instance ??= new SafetyPlayfab();

    internal static void ResetStandIn()
    {
        Calls.Clear();
        instance = null;
    }

    // The server grants a collection of something (count > 0) and refuses an empty one: a completed task.
    public Task<bool> CollectTreasure(int count, bool keys)
    {
        ServiceStandIns.Record(Calls, $"SafetyPlayfab.CollectTreasure({count}, {keys})");
        return Task.FromResult(count > 0);
    }

    public static void ChestEvent(string eventName, ASObject values) => ServiceStandIns.Record(Calls, $"SafetyPlayfab.ChestEvent({eventName}, {values})");
}
