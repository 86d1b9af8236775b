/*
 * Holds a zoom amount in pixels and converts it to inches by screen DPI, using 200 when the DPI is
 * reported as 0.
 */
using UnityEngine;

namespace WelmeVex.Data.EventData.Gesture
{
    public class ZoomGestureData
    {
        public float ZoomDelta;

        public float RealZoomDelta
        {
            get
            {
                float dpi = Screen.dpi > 0 ? Screen.dpi : 200f;

                return ZoomDelta / dpi;
            }
        }
    }
}
