using UnityEngine;

namespace WelmeVex.Helpers {
public static class RectExtensions {

    /// <summary>
    /// True only when contained lies entirely inside container; shared edges count as inside.
    /// </summary>
    public static bool Contains(this Rect container, Rect contained)
    {
        return  container.yMin <= contained.yMin && 
                container.xMin <= contained.xMin &&
                container.xMax >= contained.xMax &&
                container.yMax >= contained.yMax;
    }
}

}
