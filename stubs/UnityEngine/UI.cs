// Stand-in for the Unity engine: plain UI. Texts, images and canvas groups keep their
// values on RectTransforms; the event system finds the UI objects under a screen point.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        string textValue = string.Empty;

        public int fontSize = 14;

        /// <summary>Stand-in only: raised when a text (UI or mesh) changes, for the host to show.</summary>
        public static event Action<Component, string> Changed;

        public string text
        {
            get => textValue;
            set
            {
                if (textValue == value) return;
                textValue = value;
                Show(this, value);
            }
        }

        internal static void Show(Component source, string value) => Changed?.Invoke(source, value);

        internal static void Reset() => Changed = null;
    }

    public class Image : Graphic
    {
    }

    public static class LayoutUtility
    {
        // A text's preferred width: half its font size per character.
        public static float GetPreferredWidth(RectTransform rect)
        {
            var text = rect.GetComponent<Text>();
            return text != null ? text.text.Length * text.fontSize * 0.5f : rect.sizeDelta.x;
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current
        {
            get
            {
                foreach (var system in Engine.Active<EventSystem>())
                {
                    if (system.enabled) return system;
                }
                return null;
            }
        }

        // Every raycast target under the point, the last drawn (topmost) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var graphic in Engine.Active<UI.Graphic>())
            {
                // There is no raycastTarget flag, so every enabled graphic with a RectTransform
                // can be hit, unlike Unity, where a graphic with raycastTarget off is skipped.
                if (!graphic.enabled || graphic.rectTransform == null || !Receives(graphic.transform)) continue;
                if (graphic.rectTransform.ScreenRect.Contains(eventData.position)) raycastResults.Insert(0, new RaycastResult { gameObject = graphic.gameObject });
            }
        }

        static bool Receives(Transform transform)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) return false;
            }
            return true;
        }
    }
}
