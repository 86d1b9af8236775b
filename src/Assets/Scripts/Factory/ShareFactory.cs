/*
 * Shares an image with text through the Android share sheet by calling Java through Unity's
 * AndroidJavaClass and AndroidJavaObject bridge. ShareImage forwards to AndroidShare. AndroidShare
 * builds an ACTION_SEND Intent with the message as subject and title, attaches the file as a URI,
 * and starts the Intent from Unity's current activity.
 */
using System;

using UnityEngine;

namespace WelmeVex.Factory
{
    public static class ShareFactory
    {
        public static void ShareImage(string imagePath, string message)
        {
            AndroidShare(imagePath, message);
        }

        private static void AndroidShare(string imagePath, string message)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            // Intent setters return the Intent itself, so each call is typed as returning an
            // AndroidJavaObject, which is then discarded.
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "image/*");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), message);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), message);

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", imagePath);
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);

            bool fileExists = fileObject.Call<bool>("exists");
            // If the file does not exist, the Intent is built but never started, nothing is shown
            // and the caller gets no error.
            if (fileExists)
            {
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                currentActivity.Call("startActivity", intentObject);
            }
        }    
    }
}
