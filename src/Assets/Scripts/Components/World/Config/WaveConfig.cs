/*
 * Asset describing one kind of wave: its WaveType, whether and how likely it is to be picked, and
 * ranges for width, ratio, profile and spacing. It also says whether waves of this kind may stack
 * and with what chance.
 */
using UnityEngine;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.World.Config
{
  [System.Serializable]
  public class WaveConfig : ScriptableObject
  {
    public WaveType WaveType;

    public bool RandomPool;
    public float Probability;
    public float ProbabilityFactor;

    public float MinWidth;
    public float MaxWidth;

    public float MinRatio;
    public float MaxRatio;

    public float MinProfile;
    public float MaxProfile;

    public float MinSpacing;
    public float MaxSpacing;

    public bool AllowStack;
    public float MinStackDistance;
    public float StackProbability;
    public float StackProbabilityFactor;
  }
}
