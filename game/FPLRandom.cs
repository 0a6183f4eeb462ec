/*
 * Randomizes list order in two ways: ShuffleList draws random remaining elements from a copy using
 * Unity's generator and leaves the input unchanged, while Shuffle swaps elements in place with a
 * new System.Random and returns that same list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class FPLRandom
{
	public FPLRandom()
	{
	}
	
    public static List<T> ShuffleList<T>(List<T> list)
    {
        List<T> copy = new List<T>(list);
        List<T> newList = new List<T>();

        while (copy.Count > 0)
        {
            int nextIndex = UnityEngine.Random.Range(0, copy.Count);

            T next = copy[nextIndex];
            newList.Add(next);
            copy.RemoveAt(nextIndex);

        }

        return newList;
    }

    public static List<T> Shuffle<T>(List<T> list)
    {
        System.Random random = new System.Random();

        // As in Fisher-Yates shuffle algorithm
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // Next(n + 1) yields 0 to n, so position n may keep its own element.
            int k = random.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }

        return list;
    }
}
