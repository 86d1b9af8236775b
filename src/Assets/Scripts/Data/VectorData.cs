/*
 * Stores three floats and exposes them either as a Vector3 or as a rotation built from Euler
 * angles.
 */
using UnityEngine;

namespace WelmeVex.Data
{
    public struct VectorData
    {
        public float x;
        public float y;
        public float z;

        public VectorData(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 Vector3
        {
            get
            {
                return new Vector3(x, y, z);
            }
        }

        public Quaternion Quaternion
        {
            get
            {
                // Reads x, y and z as degrees, which Unity applies about the z, x and y axes in
                // that order.
                return Quaternion.Euler(x, y, z);
            }
        }
    }
}
