// Stand-in for the Google Play Games plug-in, a sign-in service that is not rebuilt here.
// Activating it only reports that the game asked for it; Unity's Social
// stand-in still answers every sign-in with a refusal.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static void Activate()
        {
            Debug.Log("PlayGamesPlatform activated (stand-in: no sign-in service)");
        }
    }
}
