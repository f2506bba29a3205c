/*
 * Static array helpers: building an array from an index function, element-wise addition in place,
 * rounding, random pick, linear search, in-place shuffle and sub-array copy. The Add and Remove
 * methods never change the array they are called on. Each copies it into a List, applies the list
 * operation and returns a new array, so callers must keep the returned value.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public static class ArrayUtils {
    public static T[] Select<T>(int length, Func<int, T> func) {
        T[] array = new T[length];
        for (int i = 0; i < length; i++) { 
            array[i] = func(i);
        }
        return array;
    }

    /// <summary>
    /// Adds a2 into a1 in place. The loop is bounded by a1's length, so a shorter a2 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static void SumValues(int[] a1, int[] a2) {
        int length = a1.Length;
        for (int i = 0; i < length; i++) {
            a1[i] += a2[i];
        }
    }

    public static void SumValues(float[] a1, int[] a2) {
        int length = a1.Length;
        for (int i = 0; i < length; i++) {
            a1[i] += a2[i];
        }
    }

    public static int[] FloatToInt(float[] array) {
        int length = array.Length;
        var intArray = new int[length];
        for (int i = 0; i < length; i++) {
            // Halves round to the even neighbour, e.g. 2.5 gives 2 and 3.5 gives 4.
            intArray[i] = Mathf.RoundToInt(array[i]);
        }
        return intArray;
    }

    public static T GetRandomItem<T>(this T[] array) {
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to Length
        // - 1 can be drawn.
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static T Find<T>(this T[] array, System.Func<T, bool> predicate) {
        int length = array.Length;
        for (int i = 0; i < length; i++) {
            if (predicate(array[i])) {
                return array[i];
            }
        }
        // With no match, default(T) is returned, which cannot be told apart from a matching
        // default element.
        return default;
    }

    /// <summary>
    /// The index step places away from id, wrapping round, e.g. step 1 from the last gives 0.
    /// </summary>
    public static int AdjustId<T>(this T[] array, int id, int step) => ((id + step) % array.Length + array.Length) % array.Length;

    #region Modify

    public static T[] Add<T>(this T[] array, T item) {
        return array.ModifyArrayLikeList(list => list.Add(item));
    }

    public static T[] AddRange<T>(this T[] array, T[] items) {
        return array.ModifyArrayLikeList(list => list.AddRange(items));
    }

    public static T[] Remove<T>(this T[] array, T item) {
        return array.ModifyArrayLikeList(list => list.Remove(item));
    }

    public static T[] RemoveRange<T>(this T[] array, T[] items) {
        // One occurrence is removed per entry in items, so listing a value twice removes two
        // copies.
        return array.ModifyArrayLikeList(list => CollectionUtils.ForEach(items, item => list.Remove(item)));
    }

    public static T[] RemoveAt<T>(this T[] array, int index) {
        return array.ModifyArrayLikeList(list => list.RemoveAt(index));
    }

    public static T[] RemoveRange<T>(this T[] array, int index, int count) {
        return array.ModifyArrayLikeList(list => list.RemoveRange(index, count));
    }

    #endregion

    #region Complex Mofification

    private static T[] ModifyArrayLikeList<T>(this T[] array, Action<List<T>> action) {
        var list = array.ToList();
        action(list);
        return list.ToArray();
    }

    #endregion

    #region Shuffle

    public static void Shuffle<T>(this T[] list) {
        var n = list.Length;
        System.Random rng = new System.Random();
        // This is Fisher–Yates: n walks down from the last index and each slot is swapped with a
        // random index from 0 to n, e.g. a length of 3 swaps slot 2, then slot 1.
        while (n > 1) {
            n--;
            var k = rng.Next(n + 1);
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    #endregion

    #region Get Item

    public static T[] GetSubArray<T>(this T[] data, int index, int length) {
        T[] result = new T[length];

        Array.Copy(data, index, result, 0, length);
        
        return result;
    }

    #endregion
}
