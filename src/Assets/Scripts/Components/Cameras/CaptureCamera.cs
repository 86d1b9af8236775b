/*
 * Renders the main camera into a texture and writes it as a PNG, in two ways. A global
 * CaptureScreenshot event saves a one-off capture under a tick-based name, using textures it
 * destroys afterwards. ShareScreenshot renders with the UI layer added and reuses cached textures.
 * It overwrites share.png in persistent data and hands that file to ShareFactory with the
 * ShareMessage text. The Capturing flag lets only one share capture run at a time.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Factory;
using Wait = WelmeVex.Helpers.Constants.Wait;
using UnityEngine;

namespace WelmeVex.Components.Cameras
{
    public class CaptureCamera : BaseComponent
    {
            
        static int[] EventTypes = {
            EventType.CaptureScreenshot
        };

        public static CaptureCamera Instance { get; private set; }

        protected RenderTexture renderTexture;
        protected Texture2D imageTexture;

        protected string ImagePath;
        protected bool Capturing;
        protected StringBuilder ShareMessage = new StringBuilder(100);

        public override void SubscribeEvents()
        {
            EventManager.Global.Subscribe(this, EventTypes);
        }

        
        public override void OnEvent(int eventName, object data)
        {
            switch (eventName)
            {
                case EventType.CaptureScreenshot:
                    StartCoroutine(CaptureScreenshot());
                    break;
            }
        }

        /// <summary>
        /// Created on first access at the screen size of that moment, then reused for every share
        /// capture; ImageTexture below follows the same rule.
        /// </summary>
        protected RenderTexture RenderTexture {
            get {
                if (renderTexture == null) {
                    renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
                }

                return renderTexture;
            }
        }

        protected Texture2D ImageTexture {
            get {
                if (imageTexture == null) {
                    imageTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
                }

                return imageTexture;
            }
        }

        /// <summary>
        /// ImagePath is set before base.Awake, which subscribes to events.
        /// </summary>
        protected override void Awake()
        {
            Instance = this;
            ImagePath = $"{Application.persistentDataPath}/share.png";
            base.Awake();
        }

        /// <summary>
        /// Capturing is cleared only near the end of CaptureShareScreenshot, so calls made while a
        /// capture runs are ignored.
        /// </summary>
        public void ShareScreenshot()
        {
            if (!Capturing)
            {
                Capturing = true;

                StartCoroutine(CaptureShareScreenshot());
            }
        }

        protected IEnumerator CaptureScreenshot()
        {
            // Waiting for the end of the frame lets the current frame finish rendering before the
            // camera is redirected.
            yield return new WaitForEndOfFrame();

            RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
            // Render() draws into the target texture immediately. Clearing the target afterwards
            // returns the camera to normal on-screen rendering.
            Camera.main.targetTexture = renderTexture;
            Camera.main.Render();
            RenderTexture.active = null;
            Camera.main.targetTexture = null;

            yield return null;

            // ReadPixels copies from RenderTexture.active, so the capture texture must be active
            // at this point.
            RenderTexture.active = renderTexture;

            Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            Rect captureRect = new Rect(0, 0, texture.width, texture.height);

            texture.ReadPixels(captureRect, 0, 0);
            texture.Apply(false);

            RenderTexture.active = null;

            byte[] bytes = texture.EncodeToPNG();
            
            // DateTime.Now.Ticks counts 100-nanosecond steps, which gives each capture a distinct
            // file name.
            File.WriteAllBytes(Application.persistentDataPath + "/" + DateTime.Now.Ticks + ".png", bytes);

            Destroy(renderTexture);
            Destroy(texture);
        }

        protected IEnumerator CaptureShareScreenshot()
        {
            yield return Wait.EndOfFrame;

            // Adds the UI layer bit to the culling mask for this render.
            Camera.main.cullingMask = Camera.main.cullingMask | (1 << Helpers.Constants.Layers.UI);

            Camera.main.targetTexture = RenderTexture;
            Camera.main.Render();

            Camera.main.cullingMask = Camera.main.cullingMask ^ (1 << Helpers.Constants.Layers.UI);

            RenderTexture.active = null;
            Camera.main.targetTexture = null;
            RenderTexture.active = RenderTexture;

            Rect captureRect = new Rect(0, 0, ImageTexture.width, ImageTexture.height);

            ImageTexture.ReadPixels(captureRect, 0, 0);
            ImageTexture.Apply(false);

            RenderTexture.active = null;

            byte[] bytes = ImageTexture.EncodeToPNG();
            File.WriteAllBytes(ImagePath, bytes);

            // Cleared before sharing, so a new share can start once the file is written.
            Capturing = false;

            ShareFactory.ShareImage(ImagePath, ShareMessage.ToString());
        }
    }
}
