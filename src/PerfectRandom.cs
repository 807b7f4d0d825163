using System.Collections.Generic;

/// <summary>
/// A random draw that keeps to the chances over each round: every element is put in a bag as many
/// times as its chance, GetNext takes them out in random order, and the bag is refilled once it is
/// empty. An element with chance 3 beside one with chance 1 comes three times in every four draws.
/// </summary>
public class PerfectRandom<T>
{
    private List<KeyValuePair<T, int>> mElements = new List<KeyValuePair<T, int>>();
    private List<T> mBag = new List<T>();

    public void AddElement(T element, int chance)
    {
        mElements.Add(new KeyValuePair<T, int>(element, chance));
    }

    public T GetNext()
    {
        if (mBag.Count == 0)
        {
            foreach (var element in mElements)
            {
                for (int i = 0; i < element.Value; i++)
                {
                    mBag.Add(element.Key);
                }
            }
            mBag.Shuffle();
        }

        T next = mBag[mBag.Count - 1];
        mBag.RemoveAt(mBag.Count - 1);
        return next;
    }
}
