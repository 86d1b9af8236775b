/*
 * Converts a rotation to VectorData Euler angles, and turns a movement delta into a facing
 * rotation. CalcCartesianRotation adjusts the input toward an axis based on the current forward
 * direction. When either vector is zero it returns the unchanged rotation, so LookRotation never
 * receives a zero vector.
 */
using UnityEngine;

using WelmeVex.Data;

namespace WelmeVex.Helpers {
public static class QuaternionExtensions {

    public static VectorData ToVectorData(this Quaternion rotation) {
        return new VectorData(rotation.eulerAngles.x, rotation.eulerAngles.y, rotation.eulerAngles.z);
    }

    public static Quaternion CalcCartesianRotation(Vector3 delta, Quaternion rotation) {

        var input = delta.Y(0);

        var movingForward = rotation * Vector3.forward;

        var adjusted = input.x == 0 || input.z == 0 ? input : // moving along a cardinal axis..
                    movingForward.x != 0 ? input.X(0) : input.Z(0); // ...or framed by a "flat" axis

        return input == Vector3.zero || adjusted == Vector3.zero ? rotation : Quaternion.LookRotation(adjusted);
    }
}

}
