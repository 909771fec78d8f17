using System;
using System.Collections.Generic;

/// <summary>
/// Extension methods the scripts call on lists and strings.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Removes the item at index and returns it, so a list can be used as a queue.
    /// </summary>
    public static T GetAndRemove<T>(this List<T> list, int index)
    {
        T item = list[index];
        list.RemoveAt(index);
        return item;
    }

    /// <summary>
    /// Splits at any of the separators and keeps empty entries.
    /// </summary>
    public static string[] Split(this string text, string[] separator)
    {
        return text.Split(separator, StringSplitOptions.None);
    }
}
