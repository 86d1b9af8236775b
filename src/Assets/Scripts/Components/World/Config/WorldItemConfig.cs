/*
 * Asset giving the pool key and randomisation ranges for placing world items: how many, at what
 * interval, and with what spacing, position, rotation and scale.
 */
using UnityEngine;
using WelmeVex.Components.World.Config;
using WelmeVex.Factory;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.World.Config
{
  public class WorldItemConfig : ScriptableObject
  {
    public string PoolableKey;

    public int MinCount;
    public int MaxCount;

    public IntervalType IntervalType;
    public float MinInterval;
    public float MaxInterval;

    public Vector3 MinSpacing;
    public Vector3 MaxSpacing;

    public Vector3 MinPosition;
    public Vector3 MaxPosition;

    public float MinRotation;
    public float MaxRotation;

    public Vector3 MinScale;
    public Vector3 MaxScale;
  }
}
