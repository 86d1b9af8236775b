/*
 * One ocean vertex; AbsolutePoint is its rest Point plus the wave and flow offsets.
 */
using UnityEngine;

namespace WelmeVex.Components.World
{
  public class OceanVertexPoint
  {
    public Vector3 Point;

    public Vector3 WaveOffset;
    public Vector3 FlowOffset;
    
    public float Velocity;

    public Vector3 AbsolutePoint { get { return Point + WaveOffset + FlowOffset; } }
  }
}
