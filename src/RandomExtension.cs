/*
 * Returns a random element by index; the int Range excludes Count, so the index stays in range.
 */
using System.Collections.Generic;
using System.Linq;

public static class RandomExtension
{
    public static T Random<T>(this ICollection<T> collection)
    {
        return collection.ElementAt(UnityEngine.Random.Range(0, collection.Count));
    }
}
