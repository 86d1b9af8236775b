/*
 * Holds one quest's type and amount, and whether it is chained or single-run.
 */
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Data.Assets
{
    [System.Serializable]
    public class Quest
    {
        public QuestType Type;
        public float Amount;
        public bool Chained;
        public bool SingleRun;
    }
}
