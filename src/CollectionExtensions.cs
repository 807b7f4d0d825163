using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Random picks and shuffles of the game's lists and arrays, drawn with Unity's random generator.
/// </summary>
public static class CollectionExtensions
{
    /// <summary>
    /// A random element of the sequence.
    /// </summary>
    public static T RandomElement<T>(this IEnumerable<T> source)
    {
        var list = source as IList<T> ?? source.ToList();
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Puts the elements in a random order, in place (Fisher-Yates), and returns the list.
    /// </summary>
    public static IList<T> Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
        return list;
    }
}
