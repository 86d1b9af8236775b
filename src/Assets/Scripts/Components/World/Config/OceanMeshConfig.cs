/*
 * Holds ocean mesh settings as an asset: size, vertex spacing and height, velocity range, flow
 * reset distance, and wave depth and offset.
 */
using UnityEngine;

namespace WelmeVex.Components.World.Config
{
  [System.Serializable]
  public class OceanMeshConfig : ScriptableObject
  {
    public Vector3 Size;
    public Vector3 VertexSpacing;
    public float VertexHeight;
    public float MinVelocity;
    public float MaxVelocity;
    public float FlowResetDistance;
    public float WaveDepth;
    public Vector3 WaveOffsetPosition;
  }
}
