// Stand-in for the Google Play Games plug-in, a sign-in service that is not rebuilt here.
// Activating it only records and reports that the game asked for it; Unity's Social
// stand-in still answers every sign-in with a refusal.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool Activated { get; private set; }

        public static void Activate()
        {
            Activated = true;
            Debug.Log("PlayGamesPlatform activated (stand-in: no sign-in service)");
        }
    }
}
