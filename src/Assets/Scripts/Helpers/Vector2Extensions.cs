/*
 * Vector2 helpers: widening to Vector3 with a chosen z, converting to a rotation through the
 * Vector3 ToRotation extension, measuring a direction as an angle in degrees, and copying a vector
 * with one component replaced.
 */
using UnityEngine;

namespace WelmeVex.Helpers {
public static class Vector2Extensions {

    public static Vector3 ToVector3(this Vector2 vector, float z = 0) {
        return new Vector3(vector.x, vector.y, z);
    }

    public static Quaternion ToRotation(this Vector2 vector) {
        return ((Vector3)vector).ToRotation();
    }

    public static float GetAngle (this Vector2 vector)
    {
        // 57.29578 is degrees per radian. Atan alone covers only −90 to 90, so the branches below
        // spread the result over the full circle.
        var angleFromCartesianCenteredZero = 57.29578f * Mathf.Atan(vector.y / vector.x);
        
        if (vector.x < 0)
		{
			// Left-half vectors move across 180 degrees: (−1, 1) gives −45 + 180 = 135, and (−1,
			// −1) gives 225.
			angleFromCartesianCenteredZero += 180;
		}
        else
        {
            // Right-half negatives wrap into 0..360: (1, −1) gives −45, which becomes 315. At x =
            // 0, y/x is infinite, so (0, 1) gives 90 and (0, −1) gives 270.
            angleFromCartesianCenteredZero = (360 + angleFromCartesianCenteredZero) % 360;
        }
		return angleFromCartesianCenteredZero;
    }

    public static Vector2 X(this Vector2 vector, float x) {
        return new Vector2(x, vector.y);
    }

    public static Vector2 Y(this Vector2 vector, float y) {
        return new Vector2(vector.x, y);
    }
}

}
