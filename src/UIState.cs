public static class UIState
{
    // Set while the shop is shown as a tab.
    public static bool isOnTab;
}
