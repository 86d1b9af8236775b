/*
 * Turns keyboard input into global UI events. Submit and the S, T, R and L keys are read only in
 * the Windows editor or player, while Escape fires a cancel event on every platform. Events go
 * through EventManager.Global, so this component keeps no state.
 */
#region Using Directives

using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;

using UnityEngine;

#endregion

namespace WelmeVex.Components.Touch
{
    public class KeyManager : BaseComponent
    {
        #region Methods
        protected override void Awake()
        {
            base.Awake();
        }

        private void Update()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (Input.GetButtonDown("Submit"))
                {
                    EventManager.Global.Fire(EventType.Touch.UI.ButtonSubmit);
                }

                if (Input.GetKeyUp(KeyCode.S))
                {
                    EventManager.Global.Fire(EventType.Touch.UI.DevButtonShare);
                }

                if (Input.GetKeyUp(KeyCode.T))
                {
                    EventManager.Global.Fire(EventType.Touch.UI.DevButtonTitle);
                }

                if (Input.GetKeyUp(KeyCode.R))
                {
                    EventManager.Global.Fire(EventType.Touch.UI.DevButtonRespawn);
                }

                if (Input.GetKeyUp(KeyCode.L))
                {
                    EventManager.Global.Fire(EventType.Touch.UI.DevButtonLogs);
                }
            }

            // On Android, Unity reports the system back button as Escape, so this check covers it
            // there too.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                EventManager.Global.Fire(EventType.Touch.UI.ButtonCancel);
            }
        }        
        #endregion
    }
}
