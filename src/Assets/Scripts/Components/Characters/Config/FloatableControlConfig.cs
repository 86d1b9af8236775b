/*
 * A serializable ScriptableObject asset that holds float-control tuning values; it has no logic.
 */
using UnityEngine;

namespace WelmeVex.Components.Characters.Config
{
[System.Serializable]
public class FloatableControlConfig : ScriptableObject
{
	/// <summary>
	/// Min and Max pairs are stored separately, and nothing here keeps each minimum below its
	/// maximum.
	/// </summary>
	public float MinTapInterval;
	public float MaxTapInterval;
	public float MinManualRotationSpeed;
	public float MaxManualRotationSpeed;
	public float ManualRotationSpeedFactor;
	public float MinAnglePerTap;
	public float MaxAnglePerTap;
	public float MaxFloatVelocity;
	public float FloatHoldTime;
	public float FloatMinClearance;
	public float FloatMinHeight;
	public float FloatAngleScreenFactor;
	public float FloatAngleScreenInch;
	public float FloatRockSpeedMultiplier;
	public float FloatRockAngleMultiplier;
}
}
