// Stand-in for the Hyperspace publisher SDK's debug log: records the lines.
using System.Collections.Generic;

public static class Hyperspace
{
    public static readonly List<string> Calls = new List<string>();

    public static void DebugLog(string message) => ServiceStandIns.Record(Calls, $"Hyperspace.DebugLog({message})");
}
