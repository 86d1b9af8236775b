/*
 * Relays OnExitWater and OnEnterWater calls received on this object to the referenced Shark.
 */
using UnityEngine;

namespace WelmeVex.Components.Characters
{
  public class SharkEvents : MonoBehaviour
  {
    public Shark Shark;

    public void OnExitWater()
    {
      Shark.OnExitWater();
    }

    public void OnEnterWater()
    {
      Shark.OnEnterWater();
    }
  }
}
