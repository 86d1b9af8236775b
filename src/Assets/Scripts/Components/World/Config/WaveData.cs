/*
 * Plain per-wave record of size, offset, peak position, speed, spacing, type, profile and attached
 * Sound; it holds data only.
 */
using UnityEngine;
using WelmeVex.Components.Audio;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.World.Config
{
  public class WaveData
  {
    public Vector3 WaveDimension;
    public Vector3 WavePositionOffset;
    public Vector3 WavePeakPosition;
    public float WaveVelocity;
    public float Spacing;
    public WaveType WaveType;
    public float WaveProfile;

    public Sound Sound;
  }
}
