/*
 * List helpers for picking, removing and shuffling items at random, and for removing the first
 * item matching a predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    public static T GetRandomItem<T>(this List<T> list)
    {
        // A null or empty list yields the type's default value instead of throwing.
        if (list.IsNullOrEmpty()) 
            return default;
        
        // The integer Random.Range excludes its upper bound, so the index stays within 0..Count-1.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static T RemoveRandomItem<T>(this List<T> list)
    {
        if (list.IsNullOrEmpty()) 
            return default;
        
        var elem = list[UnityEngine.Random.Range(0, list.Count)];
        // Remove deletes the first equal element, which can sit before the picked index when the
        // list holds duplicates.
        list.Remove(elem);

        return elem;
    }
    
    public static bool RemoveFirst<T>(this List<T> list, Predicate<T> predicate)
    {
        // Returns false when nothing matches.
        var index = list.FindIndex(predicate);
        if (index < 0)
            return false;
        list.RemoveAt(index);
        return true;
    }
    /// <summary>
    /// Shuffling draws from this System.Random, separate from Unity's random state used by the
    /// picking helpers.
    /// </summary>
    private static readonly System.Random _random = new System.Random();  
    
    
    /// <summary>
    /// In-place Fisher–Yates shuffle from the end: each unshuffled last slot swaps with a random
    /// index at or below it. For three items, slot 2 swaps with 0–2, then slot 1 swaps with 0–1.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)  
    {  
        int listElementCount = list.Count;
        while (listElementCount > 1)
        {  
            listElementCount--;  
            var swapItemIndex = _random.Next(listElementCount + 1);  
            var value = list[swapItemIndex];  
            list[swapItemIndex] = list[listElementCount];  
            list[listElementCount] = value;  
        }  
    }  
}
