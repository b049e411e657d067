using UnityEngine;
using System;

/// <summary>
/// Small extension helpers: enum parsing with a fallback, and near-equality tests.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Parses an enum member name; null, empty or unknown text gives the fallback.
    /// </summary>
    public static T ToEnum<T>(this string text, T fallback) where T : struct
    {
        if (string.IsNullOrEmpty(text))
        {
            return fallback;
        }
        string name = text.Trim();
        if (Enum.IsDefined(typeof(T), name))
        {
            return (T)Enum.Parse(typeof(T), name);
        }
        return fallback;
    }

    public static bool AlmostEquals(this float a, float b, float tolerance)
    {
        return Mathf.Abs(a - b) < tolerance;
    }

    public static bool AlmostEquals(this Vector3 a, Vector3 b, float tolerance)
    {
        return Vector3.Distance(a, b) < tolerance;
    }
}
