/*
 * Serializable entry holding materials under a key with a ThemeableTag, returned whole by
 * ThemeAsset.GetMaterials.
 */
using WelmeVex.Helpers.Enums;
using UnityEngine;

namespace WelmeVex.Data.Assets
{
    [System.Serializable]
    public class ThemeMaterialMapping
    {
		public string Key;
        public Material[] Materials;
        public ThemeableTag Tag;
    }
}
