/*
 * Static string helpers that join arrays or lists with a separator, strip a known prefix or
 * suffix, pick one field from a split string and reverse text.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 字符串工具
/// </summary>
public static class TkString
{
    public static string FromList(List<string> list, string seperator)
    {
        return FromArray(list.ToArray(), seperator);
    }

    /// <summary>
    /// Puts the separator only between elements, so {"a","b","c"} with "," gives "a,b,c". A null
    /// array gives an empty string.
    /// </summary>
    public static string FromArray(string[] arr, string seperator)
    {
        if (arr == null)
            return string.Empty;

        string str = string.Empty;

        int i = 0;
        foreach (string elem in arr)
        {
            if (i > 0)
                str += seperator;

            str += elem;

            ++i;
        }

        return str;
    }

    /// <summary>
    /// Returns what follows the prefix, so "btn_ok" with "btn_" gives "ok". A string lacking the
    /// prefix, or equal to it, gives an empty string.
    /// </summary>
    public static string GetFromPrefix(string str, string prefix, bool ignoreCase)
    {
        if (!str.StartsWith(prefix, ignoreCase, null))
            return string.Empty;

        return str.Substring(prefix.Length);
    }

    public static string GetFromSuffix(string str, string suffix, bool ignoreCase)
    {
        if (!str.EndsWith(suffix, ignoreCase, null))
            return string.Empty;

        return str.Substring(0, str.Length - suffix.Length);
    }

    /// <summary>
    /// Splits on any of the separator characters and returns the field at index, so "a|b|c", 1, '|'
    /// gives "b". Null input or an index past the last field gives null.
    /// </summary>
    public static string GetToken(string str, int index, params char[] separator)
    {
        if (str == null)
            return null;

        string[] arr = str.Split(separator);
        if (arr == null || arr.Length <= index)
            return null;

        return arr[index];
    }

    public static string Reverse(string s)
    {
        if (s == null)
            return null;

        char[] charArray = s.ToCharArray();
        Array.Reverse(charArray);

        return new string(charArray);
    }
}
