using UnityEngine;

namespace WelmeVex.Components.Characters.Config
{
/// <summary>
/// Only three values. A new asset leaves Gravity and both float factors at zero until set. Renaming
/// any field here drops the value already saved under the old name.
/// </summary>
[System.Serializable]
public class GravityConfig : ScriptableObject
{
	// The min factor by which gravity is applied when we are in the
	// floating position.  This is multiplied by total clearance to 
	// ground
	public float FloatMinGravityFactor;
	
	// The max factor by which gravity is applied when we are in floating 
	// position. This is used in situations where we are in the appropriate 
	// floating angle, but because we are flying through the air, we are
	// long past the point where anyone would notice that we were NOT
	// part of the wave.  This means we could have velocity, but should
	// have no ground contact - the character would start accelerating
	// upwards, toward the water we know to be there.  So the more
	// we are above the water, the weaker the applied gravity becomes.
	public float FloatMaxGravityFactor;

	// The gravity applied each frame, adjusted on a moment by moment
	// basis, if the character is *not* sufficiently close to the water
	// to float.  The physical counter to the motors, wind and buoyancy
	public float Gravity;
}
}
