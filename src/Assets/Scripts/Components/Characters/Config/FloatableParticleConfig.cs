using UnityEngine;

namespace WelmeVex.Components.Characters.Config
{
/// <summary>
/// Keys are plain strings, so a mistyped key is not caught when compiling. The intervals,
/// velocities and per-velocity values are all zero in a new asset until set in the inspector.
/// </summary>
[System.Serializable]
public class FloatableParticleConfig : ScriptableObject
{
	// Matching velocity to trigger splash particles
	public float SplashVelocity;

	// How often to add splash particles
	public float SplashInterval;
	
	// Base key of particle system used in splash creation
	// Full key = key_0..x
	public string SplashParticleKey;

	// Number of splash particles to add per splash based on velocity
	// e.g. particle count = velocity / SplashPerVelocity	
	public float SplashPerVelocity;
	
	// Matching velocity to trigger ripple particles
	public float RippleVelocity;

	// How often to add ripple particles
	public float RippleInterval;

	// Number of ripple particles to add per ripple based on velocity
	// e.g. particle count = velocity / RipplePerVelocity
	public float RipplePerVelocity;

	// Offset of ripples placement
	public Vector3 RippleOffset;
	
	// Base key of particle system used in ripple creation
	// Full key = key_0..x
	public string RippleParticleKey;

	// A particle system that may appear the first time the 
	// character hits the water.  For instance, a splash particle
	public string HitParticleKey;

	// A particle system that may appear upon a crash 
	// (E.g. in the desert, the 'explosion')
	public string CrashParticleKey;
}
}
