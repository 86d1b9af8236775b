/*
 * Mutable record of one quest's type, target and progress values.
 */
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Data.Assets
{
    public class QuestProgress
    {
        public QuestType Type;
        public float Target;
        public float Progress;
        public float Best;
        public bool ProgressedOnRun;

        public float ProgressPercent
        {
            get
            {
                // Best as a percent of Target: Best 30 of Target 120 gives 25, and a zero Target
                // gives infinity or NaN.
                return (Best / Target) * 100;
            }
        }
    }
}
