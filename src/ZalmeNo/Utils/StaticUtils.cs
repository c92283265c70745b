/*
 * Small array helpers over Array.IndexOf, which gives -1 when not found, and Array.ForEach, plus
 * SetA, which returns a copy of a Color with only its alpha replaced.
 */
using System;
using UnityEngine;

namespace ZalmeNo.Utils
{
    public static class StaticUtils
    {
        public static int IndexOf<T>(T[] array, T item)
        {
            return Array.IndexOf(array, item);
        }

        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            Array.ForEach(array, action);
        }

        public static Color SetA(this Color color, float a)
        {
            return new Color(color.r, color.g, color.b, a);
        }
    }
}
