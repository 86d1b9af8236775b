/*
 * Unity asset holding a level's tuning numbers. These cover spawn intervals and counts for fish,
 * birds, bombs, sharks, pentapus, mantarays and icebergs, and minimum distances before those
 * hazards appear. It also holds iceberg size, height and offset ranges and wave scaling factors.
 * It holds values only and computes nothing from them.
 */
using UnityEngine;
using WelmeVex.Components.Characters;
using WelmeVex.Components.Managers;
using WelmeVex.Components.Pooling;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Factory;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.World.Config
{
  /// <summary>
  /// As a ScriptableObject, its values are stored in an asset instance rather than on a scene
  /// object.
  /// </summary>
  [System.Serializable]
  public class LevelConfig : ScriptableObject
  {
    public float MaxDifficultyDistance;

    public float FishMinInterval;

    public float FishMaxInterval;

    public float FishIntervalFactor;

    /// <summary>
    /// MinFish, MaxFish, MinBirds and MaxBirds are floats, unlike the int counts in
    /// WorldItemConfig.
    /// </summary>
    public float MinFish;
    public float MaxFish;

    public float BirdMinInterval;

    public float BirdMaxInterval;

    public float BirdIntervalFactor;

    public float MinBirds;
    public float MaxBirds;

    public float BombMinDistance;

    public float BombMinInterval;

    public float BombMaxInterval;

    public float BombIntervalFactor;

    public float BombRetryInterval;

    public float MinSharkDistance;

    public float SharkMinInterval;

    public float SharkMaxInterval;

    public float SharkIntervalFactor;

    public float SharkRetryInterval;

    public float MinPentapusWaveHeight;

    /// <summary>
    /// PentapusWaveOffset is the only vector here; every other setting is a single float.
    /// </summary>
    public Vector3 PentapusWaveOffset;

    public float MinPentapusDistance;

    public float PentapusMinInterval;

    public float PentapusMaxInterval;

    public float PentapusIntervalFactor;

    public float PentapusRetryInterval;

    public float MinMantarayDistance;

    public float MantarayMinInterval;

    public float MantarayMaxInterval;

    public float MantarayIntervalFactor;

    public float MantarayRetryInterval;

    public float MinIcebergDistance;

    public float IcebergMinWaveHeight;

    public float IcebergMinHeightFactor;
    public float IcebergMaxHeightFactor;

    public float IcebergMinWidthFactor;
    public float IcebergMaxWidthFactor;

    public float IcebergMaxHeight;
    public float IcebergMaxWidth;

    public float IcebergMinInterval;
    public float IcebergMaxInterval;

    public float IcebergIntervalFactor;

    public float IcebergHeightFactor;

    public float IcebergWidthFactor;

    public float IcebergRetryInterval;

    public float IcebergMinOffsetFactor;
    public float IcebergMaxOffsetFactor;

    public float IcebergOffsetDifficultyFactor;

    public float WaveSpacingFactor;
    public float WaveWidthFactor;
    public float WaveHeightFactor;
    public float WaveProfileFactor;

    public float WhaleMinVelocityFactor;
  }
}
