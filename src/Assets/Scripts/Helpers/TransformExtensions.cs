/*
 * Treats transforms as 2D axis-aligned rectangles centred on their world position and sized by
 * localScale, ignoring rotation and parent scale. Contains and ContainedIn run the same
 * RectExtensions.Contains test with the roles swapped.
 */
using System;
using UnityEngine;

namespace WelmeVex.Helpers {
public static class TransformExtensions {

    public static bool Contains(this Transform container, Transform contained)
    {
        return container.GetRect().Contains(contained.GetRect());        
    }

    public static bool ContainedIn(this Transform contained, Transform container)
    {
        return container.GetRect().Contains(contained.GetRect());        
    }

    public static Rect GetRect(this Transform transform) {
        // Position (2,3) with scale (4,2) gives x from 0 to 4 and y from 2 to 4.
        return new Rect()
        {
            xMin = transform.position.x - 0.5f * transform.localScale.x, 
            xMax = transform.position.x + 0.5f * transform.localScale.x,
            yMin = transform.position.y - 0.5f * transform.localScale.y, 
            yMax = transform.position.y + 0.5f * transform.localScale.y                           
        };
    }
}

}
