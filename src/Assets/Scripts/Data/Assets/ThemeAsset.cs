/*
 * Describes a visual theme as a ScriptableObject with keyed colour and material lists, sky object
 * placement and weather flags. Both lookups scan their array in order and return the first entry
 * whose key matches.
 */
using UnityEngine;

namespace WelmeVex.Data.Assets
{
    [System.Serializable]
    public class ThemeAsset : ScriptableObject
    {
        public string Name;

        public ThemeColorMapping[] Colors;
        public ThemeMaterialMapping[] Materials;

        public Vector3 MoonPosition;
        public Vector3 SunPosition;
        public Vector3 SunScale;

        public bool Rain;
        public bool Snow;
        public bool MountainCaps;
        public bool Lightning;

        /// <summary>
        /// Returns Color.black when no key matches, so a missing key looks the same as a theme
        /// colour that really is black.
        /// </summary>
        public Color GetColor(string key)
        {
            for (int i = 0; i < Colors.Length; i++)
            {
                if (Colors[i].Key == key)
                {
                    return Colors[i].Color;
                }
            }

            return Color.black;
        }

        /// <summary>
        /// Returns the whole mapping rather than just its Materials array, and null when the key is
        /// absent, so callers must check for null.
        /// </summary>
        public ThemeMaterialMapping GetMaterials(string key)
        {
            for (int i = 0; i < Materials.Length; i++)
            {
                if (Materials[i].Key == key)
                {
                    return Materials[i];
                }
            }

            return null;
        }
    }
}
