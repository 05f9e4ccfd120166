// Stand-in for the Vibration plugin's static Vibration class: records each request in Calls, vibrates nothing.
using System.Collections.Generic;
using UnityEngine;

public static class Vibration
{
    public class Pattern
    {
        public readonly string name;

        public Pattern(string name)
        {
            this.name = name;
        }

        public void Vibrate()
        {
            Calls.Add(name);
        }
    }

    // Entries: "Vibrate 150" for Vibrate(150), the pattern's name (e.g. "VibrateSuccess") for a pattern.
    public static readonly List<string> Calls = new List<string>();

    public static readonly Pattern VibrateSuccess = new Pattern("VibrateSuccess");

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init()
    {
        EngineLoop.Resetting += Calls.Clear;
    }

    public static void Vibrate(long milliseconds)
    {
        Calls.Add("Vibrate " + milliseconds);
    }
}
