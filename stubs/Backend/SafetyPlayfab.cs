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

    // The server accepts every collection: a completed task with true.
    public Task<bool> CollectTreasure(int count, bool keys)
    {
        ServiceStandIns.Record(Calls, $"SafetyPlayfab.CollectTreasure({count}, {keys})");
        return Task.FromResult(true);
    }

    public static void ChestEvent(string eventName, ASObject values) => ServiceStandIns.Record(Calls, $"SafetyPlayfab.ChestEvent({eventName}, {values})");
}
