/*
 * Blends a Vector3 from From to To, choosing linear, ease-in or ease-out by the sign of Curve.
 */
using WelmeVex.Helpers;
using UnityEngine;

namespace WelmeVex.Components.Animators
{
    /// <summary>
    /// Abstract class for doing an animation from Vector3 to Vector3
    /// </summary>
    public abstract class AnimateVector3 : AnimateType< Vector3 >
    {
        protected override void Update()
        {
            if( Curve == 0f )
            {
                Set( Vector3.Lerp( this.From, this.To, CurrentTime / Duration ) );
            }
            else if( Curve > 0f )
            {
                Set( MathfExtensions.EaseIn( this.From, this.To, CurrentTime / Duration, Curve ) );
            }
            else
            {
                // Curve is negated so EaseOut receives a positive strength, e.g. a Curve of -2
                // passes 2.
                Set( MathfExtensions.EaseOut( this.From, this.To, CurrentTime / Duration, -Curve ) );
            }
        }
    }
}
