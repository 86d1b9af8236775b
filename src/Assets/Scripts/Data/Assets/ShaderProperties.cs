/*
 * Serializable pairing of a shader name with a list of property names.
 */
using System.Collections.Generic;

namespace WelmeVex.Data.Assets
{
    [System.Serializable]
    public class ShaderProperties
    {
        public string Name;
        public List<string> Properties;
    }
}
