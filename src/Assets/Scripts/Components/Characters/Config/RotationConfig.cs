/*
 * A serializable ScriptableObject asset holding rotation speeds and angle limits; it has no logic.
 */
using UnityEngine;

namespace WelmeVex.Components.Characters.Config
{
[System.Serializable]
public class RotationConfig : ScriptableObject
{
	public float MaxWaterRotationHeight;
	public float WaterRotationSpeed;
	public float UnderWaterRotationSpeed;
	public float FloatRotationSpeed;
	public float MinAirRotationSpeed;
	public float MaxAirRotationSpeed;
	public float MaxAirRotationSpeedHeight;
	public float MaxBodyAngle;
	/// <summary>
	/// Nothing here keeps MinBodyAngle below MaxBodyAngle, or the float angles in order.
	/// </summary>
	public float MinBodyAngle;
	public float MaxFloatAngle;
	public float DefaultFloatAngle;
	public float MinFloatAngle;
}
}
