// Plumbing shared by the service stand-ins (ads, analytics, backend, store): call records, deferred callbacks, reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

internal static class ServiceStandIns
{
    // Callbacks wait here and run at the end of the EngineLoop frame (after LateUpdate); one queued
    // while they run waits for the next frame. A callback that throws is reported like a message.
    private static readonly Queue<Action> pending = new Queue<Action>();

#pragma warning disable CA2255
    [ModuleInitializer]
#pragma warning restore CA2255
    internal static void Hook()
    {
        EngineLoop.TweenStep += (scaled, unscaled) => Pump();
        EngineLoop.Resetting += Reset;
    }

    internal static void Later(Action callback)
    {
        pending.Enqueue(callback);
    }

    internal static void Record(List<string> record, string entry)
    {
        record.Add(entry);
        Debug.Log("[service stand-in] " + entry);
    }

    internal static string Format(IDictionary<string, object> values)
    {
        return values == null ? "null" : "{" + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)) + "}";
    }

    private static void Pump()
    {
        for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
        {
            try
            {
                pending.Dequeue()();
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
        }
    }

    private static void Reset()
    {
        pending.Clear();
        MaxSdk.ResetStandIn();
        MaxSdkCallbacks.ResetStandIn();
        AudienceNetwork.AudienceNetworkAds.Calls.Clear();
        IronSourceManager.ResetStandIn();
        NativeApi.Calls.Clear();
        FirebaseAnalytics.ResetStandIn();
        AD_analytics.Calls.Clear();
        Adjust.Calls.Clear();
        LoggingManager.ResetStandIn();
        Hyperspace.Calls.Clear();
        SafetyPlayfab.ResetStandIn();
        FirebaseRemoteConfig.defaultSkin = null;
        UnityEngine.Purchasing.StoreStandIn.ResetStandIn();
    }
}
