/*
 * Scales the field of view of every listed camera with the screen aspect. The range runs from a
 * portrait value read from the primary camera to a landscape value derived from it. On Windows
 * standalone builds it also cycles through the Resolutions list, once on start and again on each
 * ChangeResolution event. ScreenAspectUpdated events pass the new aspect as a float.
 */
using System.Collections.Generic;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using UnityEngine;

namespace WelmeVex.Components.Cameras
{
    public class MainCameraController : BaseCameraController
    {
        static int[] EventTypes = {
            EventType.ScreenAspectUpdated,
            EventType.ChangeResolution,
        };

        public List<Vector2> Resolutions;

        protected float PortraitFoV;
        protected float LandscapeFoV;

        protected int ResolutionIndex = -1;

        /// <summary>
        /// Width over height, inverted when below 1, so a portrait screen yields the same value as
        /// the same screen turned to landscape.
        /// </summary>
        protected float LandscapeAspect {
            get {
                float currentAspect = (float)Screen.width / (float)Screen.height;

                if (currentAspect < 1) {
                    currentAspect = 1 / currentAspect;
                }

                return currentAspect;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            InitMask();
            // InitZoom must run before NextResolution, because SetZoom reads PortraitFoV.
            InitZoom();

            NextResolution();
        }

        protected void NextResolution() {
            if (Application.platform == RuntimePlatform.WindowsPlayer) {
                // ResolutionIndex starts at -1, so the first call picks entry 0; with three
                // entries the index then runs 1, 2, 0.
                ResolutionIndex = ++ResolutionIndex % Resolutions.Count;

                Screen.SetResolution((int)Resolutions[ResolutionIndex].x, (int)Resolutions[ResolutionIndex].y, false);
                SetZoom(Resolutions[ResolutionIndex].x / Resolutions[ResolutionIndex].y);
            }
        }

        public override void SubscribeEvents()
        {
            EventManager.Global.Subscribe(this, EventTypes);
        }

        public override void OnEvent(int eventName, object data)
        {
            switch(eventName)
            {
                case EventType.ScreenAspectUpdated:
                    SetZoom((float)data);
                    break;
                case EventType.ChangeResolution:
                    NextResolution();
                    break;
            }
        }

        private void SetZoom(float aspect) {
            // Adds up to 20% more field of view as the screen gets squarer. A long-side ratio
            // equal to Constants.UI.LandscapeAspect gives 1.0, and a square screen gives 1.2.
            float slopeExtra = Mathf.Lerp(1.0f, 1.2f, (Constants.UI.LandscapeAspect - LandscapeAspect) / (Constants.UI.LandscapeAspect - 1f));

            float fov = Mathf.Lerp(PortraitFoV, LandscapeFoV, (aspect - Constants.UI.PortraitAspect) / (Constants.UI.LandscapeAspect - Constants.UI.PortraitAspect));
            
            for (int i = 0; i < Cameras.Count; i++) {
                Cameras[i].fieldOfView = fov * slopeExtra;
            }
        }

        private void InitZoom() {
            PortraitFoV = PrimaryCamera.fieldOfView;
            // A portrait FoV of 60 gives a landscape FoV of 33.75.
            LandscapeFoV = PortraitFoV * (9f / 16f);
        }

        private void InitMask()
        {
            for (int i = 0; i < Cameras.Count; i++)
            {
                // An event mask of 0 stops these cameras from sending mouse events to any layer.
                Cameras[i].eventMask = 0;
            }
        }
        
    }
}
