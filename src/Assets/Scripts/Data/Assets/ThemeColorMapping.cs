/*
 * Serializable key-to-colour entry that ThemeAsset.GetColor searches by Key.
 */
using UnityEngine;

namespace WelmeVex.Data.Assets
{
    [System.Serializable]
    public class ThemeColorMapping
    {
        public string Key;
        public Color Color;
    }
}
