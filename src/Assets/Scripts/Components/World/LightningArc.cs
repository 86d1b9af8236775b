/*
 * Pooled bolt segment exposing the Renderer whose shared material Lightning replaces.
 */
using UnityEngine;
using WelmeVex.Components.Pooling;

namespace WelmeVex.Components.World
{
  public class LightningArc : KeyedPoolable
  {
    public Renderer Renderer;
  }
}
