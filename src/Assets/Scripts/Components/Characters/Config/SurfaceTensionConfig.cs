/*
 * A serializable ScriptableObject asset holding surface tension tuning values; it has no logic.
 */
using UnityEngine;

namespace WelmeVex.Components.Characters.Config
{
[System.Serializable]
public class SurfaceTensionConfig : ScriptableObject
{
	/// <summary>
	/// Tension, stopping tension and range each come as Min, Mid and Max triples, and nothing here
	/// keeps each triple in order.
	/// </summary>
	public float MinSurfaceTension;
	public float MidSurfaceTension;
	public float MaxSurfaceTension;
	public float MinStoppingSurfaceTension;
	public float MidStoppingSurfaceTension;
	public float MaxStoppingSurfaceTension;
	public float MinSurfaceTensionRange;
	public float MidSurfaceTensionRange;
	public float MaxSurfaceTensionRange;
	public float SnapSlideAngleRange;
	public float SnapSlideVelocityRange;
	public float TensionBoostStartSpeed;
	public float TensionBoostEndSpeed;
	public float TensionBoostFactor;
	public float AngleBoostFactor;
	public float JumpWaveVelocityFactor;
	public float JumpCharacterVelocityFactor;
}
}
