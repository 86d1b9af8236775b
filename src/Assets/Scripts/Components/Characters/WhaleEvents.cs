/*
 * Relays each callback received on this object to the same-named handler on the referenced Whale,
 * so another object can trigger the whale's collider, particle, sound and reset steps.
 */
using UnityEngine;

namespace WelmeVex.Components.Characters
{
    public class WhaleEvents : MonoBehaviour
    {
      public Whale Whale;

      public void OnAttackStart()
      {
        Whale.OnAttackStart();
      }
      public void OnAttackPeak()
      {
        Whale.OnAttackPeak();
      }
      public void OnHitWater()
      {
        Whale.OnHitWater();
      }
      public void OnTailWhip()
      {
        Whale.OnTailWhip();
      }
      public void OnAttackEnd()
      {
        Whale.OnAttackEnd();
      }
      public void OnSplash()
      {
        Whale.OnSplash();
      }
      public void OnResetFinish()
      {
        Whale.OnResetFinish();
      }
    }
}
