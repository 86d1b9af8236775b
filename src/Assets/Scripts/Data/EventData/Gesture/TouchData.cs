/*
 * Plain record of a touch's position, target object, time and handled flag.
 */
using UnityEngine;

namespace WelmeVex.Data.EventData.Gesture
{
    public class TouchData
    {
        public Vector2 Position;
        public GameObject Target;
        public float Time;
        public bool Handled;
    }
}
