// Stand-in for the Adjust attribution wrapper (Adjust, AdjustEvents tokens): records events, sends nothing.
using System.Collections.Generic;

public static class AdjustEvents
{
    public const string SPEND_VIRTUAL_RUBIES = "spend_virtual_rubies";
    public const string OUTGO_AD_SKIN = "outgo_ad_skin";
    public const string REWARD_UNLOCK_SKINS = "reward_unlock_skins";
}

public static class Adjust
{
    public static readonly List<string> Calls = new List<string>();

    public static void SendEvent(string token) => ServiceStandIns.Record(Calls, $"Adjust.SendEvent({token})");

    public static void SendEventWithValue(string token, (string key, string value) parameter)
    {
        ServiceStandIns.Record(Calls, $"Adjust.SendEventWithValue({token}, {parameter.key}={parameter.value})");
    }
}
