/*
 * Blends From toward To with Quaternion.Lerp at CurrentTime / Duration; Lerp clamps, so an
 * overshooting last frame ends on To.
 */
using UnityEngine;
using WelmeVex.Helpers;

namespace WelmeVex.Components.Animators
{
    public abstract class AnimateQuaternion : AnimateType< Quaternion >
    {
        protected override void Update()
        {
            Set( Quaternion.Lerp( this.From, this.To, CurrentTime / Duration ) );
        }
    }
}
