/*
 * Serializable score entry naming a player, with an IsMe flag.
 */
namespace WelmeVex.Data {
    [System.Serializable]
    public class GhostData {
        public string PlayerName;
        public long Score;
        public bool IsMe;
    }
}
