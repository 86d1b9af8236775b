/*
 * Holds the world's starting velocity and its minimum and maximum as an asset.
 */
using UnityEngine;

namespace WelmeVex.Components.World.Config
{
  [System.Serializable]
  public class WorldConfig : ScriptableObject
  {
    public float InitialVelocity;
    public float MinVelocity;
    public float MaxVelocity;
  }
}
