/*
 * Empty MonoBehaviour; it adds no behaviour to its GameObject.
 */
using UnityEngine;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.UI
{
  public class UIEvents : MonoBehaviour
  {
  }
}
