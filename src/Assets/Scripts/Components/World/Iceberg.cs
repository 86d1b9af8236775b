/*
 * Pooled iceberg that moves by SinkVelocity each physics step once the character is no longer
 * alive.
 */
using UnityEngine;

using WelmeVex.Components.Pooling;

namespace WelmeVex.Components.World
{
  public class Iceberg : KeyedPoolable
  {
    public Vector3 SinkVelocity;

    protected void FixedUpdate()
    {
      if (WorldManager.Instance.Character.CharacterState != Helpers.Enums.CharacterState.Alive)
        transform.localPosition += SinkVelocity * Time.deltaTime;
    }
  }
}
