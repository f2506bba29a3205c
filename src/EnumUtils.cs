/*
 * Lists every value of enum T, as Enum.GetValues returns them.
 */
using System;
using System.Collections.Generic;

public static class EnumUtils
{
    public static IEnumerable<T> GetAsIEnumerable<T>() where T : Enum => (T[])Enum.GetValues(typeof(T));
}
