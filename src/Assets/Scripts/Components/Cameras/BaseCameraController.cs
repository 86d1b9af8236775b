/*
 * Holds the primary camera and the list of cameras that subclasses adjust together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeVex.Components.Cameras
{
    public class BaseCameraController : BaseComponent
    {
        public Camera PrimaryCamera;
        public List<Camera> Cameras;
    }
}
