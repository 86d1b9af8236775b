/*
 * Pooled background mountain. On activation it gets a random scale within MinScale..MaxScale and a
 * random yaw, and is registered with WorldManager before the base activation runs.
 */
using UnityEngine;
using WelmeVex.Components.Pooling;

namespace WelmeVex.Components.World
{
  public class Mountain : KeyedPoolable
  {
    public MeshRenderer Renderer;

    public Vector3 MinScale;
    public Vector3 MaxScale;

    public override void Activate()
    {
      transform.localScale = new Vector3(Random.Range(MinScale.x, MaxScale.x), Random.Range(MinScale.y, MaxScale.y), Random.Range(MinScale.z, MaxScale.z));
      transform.localRotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);

      WorldManager.Instance.TrackObject(this);

      base.Activate();
    }

    /// <summary>
    /// Editor only: draws the renderer's bounds as a green wire box.
    /// </summary>
    private void OnDrawGizmos()
    {
      Gizmos.color = Color.green;
      Gizmos.DrawWireCube(Renderer.bounds.center, Renderer.bounds.size);
    }
  }
}
