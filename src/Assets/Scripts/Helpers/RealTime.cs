/*
 * A coroutine that waits the given number of real seconds, yielding each frame. It uses
 * realtimeSinceStartup, so pausing or scaling Time.timeScale does not stretch the wait.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace WelmeVex.Helpers {
public static class RealTime {

    public static IEnumerator Wait(float seconds) {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - start < seconds)
            yield return null;
    }
}

}
