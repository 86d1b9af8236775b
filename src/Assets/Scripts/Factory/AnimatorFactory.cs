/*
 * Pools animator objects in one static list per animator type, and each property read hands out a
 * reset instance. GetAnimator reuses the first entry that is not running, or that is running but
 * expired. It allocates and appends a new instance only when every entry is busy. The lists start
 * with capacity 20 but grow without limit. A free instance that has not yet started is returned
 * and reset again on the next read, so callers should keep the returned reference rather than read
 * the property twice.
 */
using System.Collections.Generic;
using WelmeVex.Components.Animators;


namespace WelmeVex.Factory
{
    public static class AnimatorFactory
    {
        private static List<AnimateScale> AnimateScaleList = new List<AnimateScale>(20);
        private static List<AnimatePosition> AnimatePositionList = new List<AnimatePosition>(20);
        private static List<AnimateRotation> AnimateRotationList = new List<AnimateRotation>(20);
        private static List<AnimateEuler> AnimateEulerList = new List<AnimateEuler>(20);
        private static List<AnimateSpin> AnimateSpinList = new List<AnimateSpin>(20);
        private static List<AnimateWait> AnimateWaitList = new List<AnimateWait>(20);
        private static List<All> AllList = new List<All>(20);
        private static List<Chain> ChainList = new List<Chain>(20);

        /// <summary>
        /// The constraints let it test IsRunning and IsExpired, call IEnumerator.Reset and create
        /// instances with new T().
        /// </summary>
        public static T GetAnimator<T>(List<T> list) where T : IRunnable, System.Collections.IEnumerator, new ()
        {
            T animator = default(T);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].IsRunning && !list[i].IsExpired)
                {
                    continue;
                }

                animator = list[i];
                break;
            }

            // Reached with no animator when the list is empty or every entry is running and
            // unexpired. For example, three busy entries lead to a fourth being created and kept
            // in the list.
            if (animator == null)
            {
                animator = new T();
                list.Add(animator);
            }

            // Reset runs on reused and freshly created instances alike, so the caller gets a
            // cleared animator either way.
            animator.Reset();
            return animator;
        }

        public static AnimateScale AnimateScale
        {
            get
            {
                return GetAnimator(AnimateScaleList);
            }
        }

        public static AnimatePosition AnimatePosition
        {
            get
            {
                return GetAnimator(AnimatePositionList);
            }
        }

        public static AnimateRotation AnimateRotation
        {
            get
            {
                return GetAnimator(AnimateRotationList);
            }
        }

        public static AnimateEuler AnimateEuler
        {
            get
            {
                return GetAnimator(AnimateEulerList);
            }
        }

        public static All All
        {
            get
            {
                return GetAnimator(AllList);
            }
        }

        public static Chain Chain
        {
            get
            {
                return GetAnimator(ChainList);
            }
        }

        public static AnimateSpin AnimateSpin
        {
            get
            {
                return GetAnimator(AnimateSpinList);
            }
        }

        public static AnimateWait Wait
        {
            get
            {
                return GetAnimator(AnimateWaitList);
            }
        }
    }
}
