/*
 * Returns a copy of a color with only its alpha replaced, for example Color.red.A(0.5f).
 */
using UnityEngine;

namespace WelmeVex.Helpers
{
    public static class ColorExtensions
    {
        public static Color A(this Color color, float a)
        {
            return new Color(color.r, color.g, color.b, a);
        }
    }
}
