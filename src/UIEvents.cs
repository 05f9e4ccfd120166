using System;
using System.Collections.Generic;

public static class UIEvents
{
    // Popup screens listen here and show or hide themselves.
    public static event Action<GEM, bool> onPopup;

    public static void SendPopup(GEM popup, bool show, Action onDone = null)
    {
        onPopup?.Invoke(popup, show);
        onDone?.Invoke();
    }

    public static void Action(GACategory category, GAAction action, string label, int value)
    {
        FirebaseAnalytics.Instance.LogEvent(category.ToString(), new Dictionary<string, object>
        {
            { "action", action.ToString() },
            { "label", label },
            { "value", value }
        });
    }
}
