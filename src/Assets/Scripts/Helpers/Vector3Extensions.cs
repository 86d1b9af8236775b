/*
 * Small Vector3 helpers: a copy of a vector with one axis replaced, a random point inside the box
 * two corners span, and Euler angles in degrees turned into a rotation.
 */
using UnityEngine;

namespace WelmeVex.Helpers {
public static class Vector3Extensions {

    /// <summary>
    /// Vector3 is a struct, so the receiver is left unchanged and the caller must use the returned
    /// copy.
    /// </summary>
    public static Vector3 X(this Vector3 vector, float x) {
        return new Vector3(x, vector.y, vector.z);
    }

    public static Vector3 Y(this Vector3 vector, float y) {
        return new Vector3(vector.x, y, vector.z);
    }

    public static Vector3 Z(this Vector3 vector, float z) {
        return new Vector3(vector.x, vector.y, z);
    }

    public static Vector3 RandomRange(Vector3 min, Vector3 max) {
        return new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
    }

    public static Quaternion ToRotation(this Vector3 vector) {
        return Quaternion.Euler(vector);
    }
}

}
