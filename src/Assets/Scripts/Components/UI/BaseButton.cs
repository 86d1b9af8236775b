/*
 * Gives UI buttons press feedback: pointer down fires a global click event and enlarges the
 * button, and pointer up or exit restores its size.
 */
using WelmeVex.Components.Audio;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Data.Assets;

using UnityEngine;
using UnityEngine.EventSystems;

namespace WelmeVex.Components.UI
{
    public class BaseButton : BaseComponent, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {

        #region Properties

        public float Scale = 1.05f;
        #endregion

        #region Members

        protected Vector3 DefaultScale;
        protected Vector3 PressedScale;
        #endregion

        #region Methods
        protected override void Awake()
        {
            this.DefaultScale = transform.localScale;
            // E.g. Scale 1.05 and a default of (1, 1, 1) give (1.05, 1.05, 1.05); the default is
            // read in Awake, before any press can change the scale.
            this.PressedScale = this.Scale * this.DefaultScale;
            base.Awake();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Restoring on exit keeps a button that is dragged off from staying enlarged.
            this.transform.localScale = this.DefaultScale;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            EventManager.Global.Fire(EventType.Game.ButtonClick);
            this.transform.localScale = this.PressedScale;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this.transform.localScale = this.DefaultScale;
        }
        #endregion
    }
}
