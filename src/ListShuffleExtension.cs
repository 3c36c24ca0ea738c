using System.Collections.Generic;

public static class ListShuffleExtension
{
    /// <summary>
    /// Puts the items in a random order (Fisher-Yates). It draws from the engine's random numbers,
    /// not the battle's, so what is only shown does not change what the battle draws.
    /// </summary>
    public static void FisherYatesShuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }
}
