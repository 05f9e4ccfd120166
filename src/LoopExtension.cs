using System.Collections.Generic;

public static class LoopExtension
{
    /// <summary>
    /// Wraps the index around the list: index 5 of 3 items gives item 2.
    /// </summary>
    public static T Loop<T>(this IList<T> list, int index)
    {
        return list[(index % list.Count + list.Count) % list.Count];
    }
}
