/*
 * Float and vector math for gameplay. It solves a quadratic for flight time, wraps angles, and
 * provides power-curve easing, bounded stepping and piecewise linear remapping. The Vector2 and
 * Vector3 easing overloads apply the scalar curve to each component with the same t. EaseInOut and
 * EaseOutIn split the value range at its midpoint and the time at split, then run one curve on
 * each half.
 */
using UnityEngine;

namespace WelmeVex.Helpers {
public static class MathfExtensions
{
    /*
        d   = Distance to Target
        vi  = Initial Velocity
        t   = Time of Flight
        g   = acceleration due to gravity (9.8 m/s/s)
        Θ   = Angle of Global Launch
        ƒd  = Velocity in the X Direction 
        ƒh  = Velocity in the Y Direction 
        xh  = Height Offset

        d   = ƒd * t        
        0   = xh + ƒh * t + .5 * g * t^2
    */ 

    public static float SolveFlightTime(float gravity, float startVelocity, float distance)
    {
        // Solves 0.5·g·t² + v·t − d = 0. With gravity 10, velocity 0 and distance 20: a=5, b=0,
        // c=−20, the roots are ±2, and 2 is returned.
        return SolveQuadratic(0.5f * gravity, startVelocity, -1f * distance);
    }

    public static float SolveQuadratic(float a, float b, float c)
    {
        // Taking the absolute value of the discriminant keeps Sqrt from returning NaN when the
        // real roots do not exist.
        var d = Mathf.Abs(Mathf.Sqrt(Mathf.Abs(b * b - 4f * a * c)));
        
        var s0 = (-1f * b + d) / (2f * a);
        var s1 = (-1f * b - d) / (2f * a);

        // Returns the larger root, which in flight-time use is the later, positive time.
        return Mathf.Max(s1, s0);
    }

    public static float DenormalizeAngle(float angle) {
        // C# % keeps the sign of the dividend, so inputs stay within (−360, 360) before folding.
        // For example, 270 becomes −90 and −450 becomes −90; exactly 180 stays 180.
        angle = angle % 360f;
        if (angle > 180) angle -= 360;
        else if (angle < -180) angle += 360;
        return angle;
    }

    public static float EaseIn(float from, float to, float t, float easeFactor = 2f)
    {
        var range = to - from;
        t = Mathf.Clamp(t, 0, 1f);
        // Computes from + range·t^easeFactor. From 0 to 10 at t 0.5 with factor 2, the result is
        // 2.5.
        return from + range * Mathf.Abs(Mathf.Pow(t, easeFactor));
    }

    public static float EaseOut(float from, float to, float t, float easeFactor = 2f)
    {
        var range = to - from;
        t = Mathf.Clamp(t, 0, 1f);
        // Computes to − range·|t−1|^factor. From 0 to 10 at t 0.5, the result is 7.5. The absolute
        // value makes odd factors behave like even ones, because t−1 is never positive.
        return from + range - range * Mathf.Abs(Mathf.Pow(t - 1, easeFactor));
    }

    public static float EaseInOut(float from, float to, float t,  float split = 0.5f, float inFactor = 2f, float outFactor = 2f)
    {
        var mid = (from + to) / 2f;
        // With split 0.5 and a range of 0 to 10, t 0.25 maps to EaseIn(0, 5, 0.5), which gives
        // 1.25. t is clamped only inside EaseIn and EaseOut, after rescaling.
        if (t < split)        
            return EaseIn(from, mid, t / split, inFactor);            
        else 
            return EaseOut(mid, to, (t - split) / (1f - split), outFactor);
    }

    public static float EaseOutIn(float from, float to, float t, float split = 0.5f, float outFactor = 2f, float inFactor = 2f)
    {
        var mid = (from + to) / 2f;
        if (t < split)
            return EaseOut(from, mid, t / split, outFactor);        
        else 
            return EaseIn(mid, to, (t - split) / (1f - split), inFactor);            
    }

    public static Vector2 EaseIn (Vector2 from, Vector2 to, float t)
    {
        return new Vector2(
            EaseIn(from.x, to.x, t, 2f),
            EaseIn(from.y, to.y, t, 2f));
    }    

    public static Vector2 EaseOut(Vector2 from, Vector2 to, float t)
    {
        return new Vector2(
            EaseOut(from.x, to.x, t, 2f),
            EaseOut(from.y, to.y, t, 2f));
    }

    public static Vector2 EaseInOut(Vector2 from, Vector2 to, float t)
    {
        return new Vector2(
            EaseInOut(from.x, to.x, t, 0.5f, 2, 2),
            EaseInOut(from.y, to.y, t, 0.5f, 2, 2));
    }   
    public static Vector3 EaseIn (Vector3 from, Vector3 to, float t)
    {
        return EaseIn(from, to, t, 2f);
    }   

    public static Vector3 EaseIn (Vector3 from, Vector3 to, float t, float easeFactor)
    {
        return new Vector3(
            EaseIn(from.x, to.x, t, easeFactor),
            EaseIn(from.y, to.y, t, easeFactor),
            EaseIn(from.z, to.z, t, easeFactor));
    }

    public static Vector3 EaseOut(Vector3 from, Vector3 to, float t)
    {
        return EaseOut(from, to, t, 2f);
    }

    public static Vector3 EaseOut(Vector3 from, Vector3 to, float t, float easeFactor)
    {
        return new Vector3(
            EaseOut(from.x, to.x, t, easeFactor),
            EaseOut(from.y, to.y, t, easeFactor),
            EaseOut(from.z, to.z, t, easeFactor));
    }

    public static Vector3 EaseInOut(Vector3 from, Vector3 to, float t, float easeInFactor = 2f, float easeOutFactor = 2f)
    { 
        return new Vector3(
            EaseInOut(from.x, to.x, t, 0.5f, easeInFactor, easeOutFactor),
            EaseInOut(from.y, to.y, t, 0.5f, easeInFactor, easeOutFactor),
            EaseInOut(from.z, to.z, t, 0.5f, easeInFactor, easeOutFactor));
    }

    public static Vector3 Round(Vector3 vector)
    {
        // Casting to int truncates toward zero, so −1.7 becomes −1 rather than −2.
        return new Vector3((int)vector.x, (int)vector.y, (int)vector.z);
    }

    public static float Step(float current, float target, float step)
    {
        // Moves by at most step and never overshoots. Current 0, target 1, step 0.3 gives 0.3;
        // current 0.9 gives 1.
        return target > current ? 
            Mathf.Min(target, current + step) : 
            Mathf.Max(target, current - step);
    }

    public static float Normalize(this float value)
    {
        // Unlike Mathf.Sign, this returns 0 for an input of 0.
        return (value > 0f ? 1f : (value < 0f ? -1f : 0f));
    }

    public static float LerpBetween(float min, float max, float value, float lower, float upper)
    {
        // Maps value from [lower, upper] onto [min, max]. Mathf.Lerp clamps its t, so values
        // outside the range give min or max. With min 10, max 20, value 5 and the range 0..10, the
        // result is 15.
        return Mathf.Lerp(min, max, (value - lower) / (upper - lower));
    }

    public static float LerpBetween(float min, float mid, float max, float value, float lower = 0f, float middle = 0.5f, float upper = 1f)
    {
        // A value exactly at middle uses the upper segment. With the default bounds, value 0.25
        // lands halfway between min and mid.
        if (value < middle)
        {
            return LerpBetween(min, mid, value, lower, middle);
        }
        else
        {
            return LerpBetween(mid, max, value, middle, upper);
        }
    }

}

}
