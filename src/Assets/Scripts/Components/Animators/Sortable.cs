/*
 * Copies the sorting layer name and sort order set in the Inspector onto the object's Renderer
 * once, in Awake; later field changes are not reapplied.
 */
using UnityEngine;

namespace WelmeVex.Components.Animators
{
    public class Sortable : BaseComponent
    {
        protected Renderer Renderer;

        public string SortingLayer;
        public int SortOrder;

        protected override void Awake()
        {
            base.Awake();

            Renderer = GetComponent< Renderer >();
            Renderer.sortingOrder = SortOrder;
            Renderer.sortingLayerName = SortingLayer;
        }
    }
}
