/*
 * Gives a component shortcuts that start scale, position, rotation and spin animations on its own
 * transform, or on a given transform for scale, through the animators exposed by AnimatorFactory.
 * Each method only configures the animator and returns it as an IEnumerator; nothing changes on
 * the transform until a caller iterates it.
 */
using System.Collections;
using UnityEngine;
using WelmeVex.Factory;

namespace WelmeVex.Components.Animators
{
    public class BaseAnimator : BaseComponent
    {
        public virtual IEnumerator DoScale( Vector3 from, Vector3 to, float duration, float curve = 0f )
        {
            return AnimatorFactory.AnimateScale.Run( this.transform, from, to, duration, curve );
        }

        public virtual IEnumerator DoScale( Transform target, Vector3 from, Vector3 to, float duration, float curve = 0f )
        {
            return AnimatorFactory.AnimateScale.Run( target, from, to, duration, curve );
        }

        public virtual IEnumerator DoPosition( Vector3 from, Vector3 to, float duration, float curve = 0f  )
        {
            return AnimatorFactory.AnimatePosition.Run( this.transform, from, to, duration, curve );
        }

        /// <summary>
        /// Rotation takes no curve argument, so the blend is always linear.
        /// </summary>
        public virtual IEnumerator DoRotate( Quaternion from, Quaternion to, float duration )
        {
            return AnimatorFactory.AnimateRotation.Run( this.transform, from, to, duration );
        }

        public virtual IEnumerator DoSpin( Vector3 axis, float startSpeed, float endSpeed, float rampUpTime, float duration = 0f )
        {
            return AnimatorFactory.AnimateSpin.Run( this.transform, axis, startSpeed, endSpeed, rampUpTime, duration );
        }
    }
}
