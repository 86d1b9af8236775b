/*
 * Screen and world helpers for UI, all built on Camera.main and the world plane z = 0. It converts
 * pixel lengths and screen points onto that plane, scales fractions of the screen to pixels, and
 * lazily computes swipe thresholds from the screen DPI. It also provides an endless pulse
 * coroutine and raycasts against UI elements through the current EventSystem. Those raycasts share
 * one static PointerEventData and one static result list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


namespace WelmeVex.Helpers {
public static class UIHelper {

    /// <summary>
    /// Casts rays from the screen centre and from a point pixels to its right onto z = 0, and
    /// returns the world distance between the two hits. A nonzero zoom moves the camera to that z
    /// only while measuring. If either ray misses the plane, the pixel count is returned unchanged.
    /// </summary>
    public static float ScreenPixelsToWorldDistance(float pixels, float zoom = 0f) {

        var cameraZ = Camera.main.transform.position.z;
        var prevPosition = Camera.main.transform.position;

        if (zoom != 0) 
            Camera.main.transform.position = new Vector3(prevPosition.x, prevPosition.y, zoom);

        // calculate distance between 0,0 plane for one pixel in screen space
        var screenCenter = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        // The plane has normal Vector3.forward and passes through the origin, which makes it the
        // world plane z = 0.
        Plane zeroPlane = new Plane(Vector3.forward, Vector3.zero);
        float zeroPointDistance;
        float pixelDistance;
        Ray zeroRay = Camera.main.ScreenPointToRay(screenCenter);
        Ray pixelRay = Camera.main.ScreenPointToRay(screenCenter + Vector3.right * pixels);
        if (zeroPlane.Raycast(zeroRay, out zeroPointDistance) && 
            zeroPlane.Raycast(pixelRay, out pixelDistance)) {

            // return & restore ..
            var distance = (zeroRay.GetPoint(zeroPointDistance) - pixelRay.GetPoint(pixelDistance)).magnitude;
            // Puts the camera back at its original z before returning, so the temporary zoom does
            // not persist.
            Camera.main.transform.position = new Vector3(prevPosition.x, prevPosition.y, cameraZ);
            return distance;
        }

        Camera.main.transform.position = new Vector3(prevPosition.x, prevPosition.y, cameraZ);

        return pixels;

    }

    public static Vector3 ScreenToZeroPlanePoint(Vector3 screenPoint) {
        Plane zeroPlane = new Plane(Vector3.forward, Vector3.zero);
        float zeroPointDistance;
        Ray zeroRay = Camera.main.ScreenPointToRay(screenPoint);
        if (zeroPlane.Raycast(zeroRay, out zeroPointDistance)) {
            return zeroRay.GetPoint(zeroPointDistance);
        }

        // A ray that misses the plane returns Vector3.zero, the same value as a real hit at the
        // origin.
        return Vector3.zero;
    }

    public static Rect RelativeRect(float x, float y, float width, float height) {
        var screenWidth = Screen.width;
        var screenHeight = Screen.height;
        // Arguments are fractions of the screen. On 1920×1080, (0.5, 0, 0.25, 0.1) gives x 960, y
        // 0, width 480, height 108.
        return new Rect(screenWidth * x, screenHeight * y, screenWidth * width, screenHeight * height);
    }

    public static float RelativeX(float x) {
        return x * Screen.width;
    }

    public static float RelativeY(float y) {
        return y * Screen.height;
    }

    /// <summary>
    /// Every UIObjectsAt call returns this same list instance, so its contents change on the next
    /// call.
    /// </summary>
    static List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>(10);
    /// <summary>
    /// Built once, when the class first loads, against whatever EventSystem.current is at that
    /// moment.
    /// </summary>
    static UnityEngine.EventSystems.PointerEventData UITracePointEventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);



    public static bool IsTVPlatform 
    {
        get {
            // Android and iPhone return false; every other platform, including the editor and
            // desktop, counts as TV.
            switch (Application.platform) {                             
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer: 
                    return false;             
                default:
                    return true;
            }
        }
    }

    /// <summary>
    /// A value of 0 marks the distance as not yet computed; the property fills it on first read and
    /// then caches it.
    /// </summary>
    static float _swipeDistance = 0;
    static float _skillSwipeDistance = 0;
    public static float SwipeDistance {
        get {
            if (_swipeDistance == 0) {
                // Inches times dots per inch gives pixels; for example, 0.25 inch at 400 dpi is
                // 100 pixels. Screen.dpi is 0 when unknown, and Mathf.Max then falls back to the
                // default.
                _swipeDistance = Constants.UI.SwipeDistanceInch * Screen.dpi;
                _swipeDistance = Mathf.Max(_swipeDistance, Constants.UI.DefaultSwipeDistance);
            }
            return _swipeDistance;
        }
    }

    public static float SkillSwipeDistance {
        get {
            if (_skillSwipeDistance == 0) {
                // Uses the same inch setting as SwipeDistance but a separate minimum.
                _skillSwipeDistance = Constants.UI.SwipeDistanceInch * Screen.dpi;
                _skillSwipeDistance = Mathf.Max(_skillSwipeDistance, Constants.UI.DefaultSkillSwipeDistance);
            }
            return _skillSwipeDistance;
        }
    }


    /// <summary>
    /// Ping-pongs the local scale between from and to forever, each leg lasting duration in scaled
    /// time; the caller must stop the coroutine. Vector3.Lerp clamps, so a frame that passes
    /// duration still lands exactly on the end value before the legs swap.
    /// </summary>
    public static IEnumerator AnimatePulse(Transform transform, Vector3 from, Vector3 to, float duration)
    {
        var start = from;
        var end = to;
        var time = 0f;
        while (true)
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(start, end, time / duration);
            if (time >= duration)
            {
                time = 0;
                start = end;
                // Start now equals one endpoint, so the next leg heads back toward the other.
                end = start == from ? to : from;
            }
            yield return null;
        }
    }

    public static List<RaycastResult> UIObjectsAtWorldPosition(Vector3 position) {
        var screenPoint = Camera.main.WorldToScreenPoint(position);
        return UIObjectsAtScreenPosition(screenPoint);
    }

    public static List<RaycastResult> UIObjectsAtScreenPosition(Vector3 position) {
        if (UnityEngine.EventSystems.EventSystem.current != null) {
            UITracePointEventData.position = position;
            // With no current EventSystem, the earlier results are returned unchanged.
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(UITracePointEventData, results);
        }
        return results;
    }

    /// <summary>
    /// The GameObject must use a RectTransform; with a plain Transform the cast gives null and the
    /// assignment throws.
    /// </summary>
    public static void Anchor(GameObject component, Vector2 anchorMin, Vector2 anchorMax) {
        (component.transform as RectTransform).anchorMin = anchorMin;
        (component.transform as RectTransform).anchorMax = anchorMax;
    }

    /// <summary>
    /// anchoredPosition is measured from the anchors set by Anchor, not from the parent's corner.
    /// </summary>
    public static void Position(GameObject component, float x, float y) {
        (component.transform as RectTransform).anchoredPosition = new Vector2(x, y);
    }

}

}
