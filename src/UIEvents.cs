using System;
using System.Collections.Generic;
using DG.Tweening;

public static class UIEvents
{
    // Popup screens listen here and show or hide themselves.
    public static event Action<GEM, bool> onPopup;

    // onDone runs on the next frame, once the popup is up.
    public static void SendPopup(GEM popup, bool show, Action onDone = null)
    {
        onPopup?.Invoke(popup, show);
        if (onDone != null) DOVirtual.DelayedCall(0f, () => onDone());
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
