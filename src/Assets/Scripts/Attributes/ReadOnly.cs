using UnityEngine;

namespace WelmeVex.Attributes
{
    // [ReadOnly] may be used to make properties on the editor un-editable, not being affected in any way in the Inspector GUI.
    // https://wiki.unity3d.com/index.php/ReadOnlyAttribute
    // https://docs.unity3d.com/Manual/editor-PropertyDrawers.html
    public class ReadOnlyAttribute : PropertyAttribute 
    {
    }
}
