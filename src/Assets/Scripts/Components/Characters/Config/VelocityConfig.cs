/*
 * A serializable ScriptableObject asset holding velocity, acceleration and deceleration tuning
 * values; it has no logic.
 */
using UnityEngine;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.Characters.Config
{
[System.Serializable]
public class VelocityConfig : ScriptableObject
{
	/// <summary>
	/// An enum field, so the asset stores one of VelocityMode's named values and the Inspector
	/// shows it as a dropdown.
	/// </summary>
	public VelocityMode VelocityMode;
	public float RelativeVelocity;
	public float UpwardsAcceleration;
	public float UpwardsAccelerationVelocityFactor;
	public float DownwardsAcceleration;
	public float DownwardsAccelerationVelocityFactor;
	public float AccelerationRange;
	public float AccelerationHeight;
	public float SurfaceDeceleration;
	public float InWaveDeceleration;
	public float SubmergedDeceleration;
	/// <summary>
	/// Float deceleration and float velocity each come as min, default and max values, and nothing
	/// here keeps them in order.
	/// </summary>
	public float FloatMinDeceleration;
	public float FloatDefaultDeceleration;
	public float FloatMaxDeceleration;
	public float FloatMinVelocity;
	public float FloatDefaultVelocity;
	public float FloatMaxVelocity;
	public float MaxDecelerationDepth;
}
}
