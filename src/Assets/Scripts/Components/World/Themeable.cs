/*
 * Caches its Renderer and registers itself with ThemeManager on Awake, so that the manager holds
 * it together with its Tag and ThemeKey.
 */
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using UnityEngine;

namespace WelmeVex.Components.World
{
    public class Themeable : MonoBehaviour
    {
        #region Properties
        public ThemeableTag Tag;
        public string ThemeKey;
        public Renderer Renderer { get; protected set; }
        #endregion

        #region Unity Methods
        protected void Awake()
        {
            Renderer = GetComponent<Renderer>();
            ThemeManager.Instance.AddThemeable(this);
        }
        #endregion
    }
}
