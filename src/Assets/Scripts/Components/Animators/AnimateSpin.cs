/*
 * Spins a transform around an axis frame by frame, ramping speed linearly from a start to an end
 * speed and then holding it. Run configures the instance and returns it to be iterated; each
 * MoveNext adds Axis times Speed (degrees per second) to a running Euler total and writes it back.
 * The spin ends after Duration seconds, or never when Duration is 0, but stops as soon as the ramp
 * is over if the end speed is zero. With a ramp-up time of 0 the ramp branch never runs, because
 * CurrentTime is already advanced, and the spin starts at EndSpeed.
 */
using System.Collections;
using WelmeVex.Helpers;
using UnityEngine;

namespace WelmeVex.Components.Animators
{
    public class AnimateSpin : CustomEnumerator 
    {
        protected Transform Target;
        protected float StartSpeed; // start speed
        protected float EndSpeed; // end speed
        protected float RampUpTime; // ramp up to end speed using start speed
        protected float Speed; // current speed
        protected float Duration; // 0 - continuous, > 0 - ends in seconds
        protected Vector3 Axis; // axis to spin around
        protected Vector3 Rotation = Vector3.zero;

        public override bool MoveNext()
        {
            base.MoveNext();

            // onStart
            if( CurrentTime == 0 )
            {
                // Rotation is captured from the transform only on the first step and never
                // re-read, so other changes to the rotation are overwritten afterwards.
                this.Rotation = this.Target.localRotation.eulerAngles;
            }

            // you are spinning
            this.CurrentTime += Time.deltaTime;

            // ramping up to speed
            if( this.CurrentTime < RampUpTime )
            {
                // Example: start 0, end 90, ramp 2 s; at 0.5 s the speed is 0 + 90 * 0.25 = 22.5.
                this.Speed = Mathf.Lerp( this.StartSpeed, this.EndSpeed, this.CurrentTime / RampUpTime );
            }
            // 0 == decelerating on ramp up, break
            else if( this.EndSpeed == 0f )
            {
                IsRunning = false;
                
                return false;
            }
            else
            {
                this.Speed = this.EndSpeed;
            }

            // still spinning
            this.Rotation += this.Axis * this.Speed * Time.deltaTime;
            // The running total can pass 360 degrees; Quaternion.Euler accepts it, and no wrapping
            // is needed.
            this.Target.localRotation = Quaternion.Euler( this.Rotation );

            // are you done?
            if( Duration > 0f && CurrentTime > Duration )
            {
                IsRunning = false;
                
                return false;
            }

            return true;
        }

        public IEnumerator Run( Transform target, Vector3 axis, float startSpeed, float endSpeed, float rampUpTime, float duration = 0f )
        {
            this.Reset();

            this.Target = target;
            this.Axis = axis;
            this.StartSpeed = startSpeed;
            this.EndSpeed = endSpeed;
            this.RampUpTime = rampUpTime;
            this.Duration = duration;

            return this;
        }
    }
}
