/*
 * A serializable ScriptableObject asset that holds character tuning values as plain fields; it has
 * no logic, so the code that reads it decides how each value is used.
 */
using UnityEngine;

namespace WelmeVex.Components.Characters.Config
{
[System.Serializable]
public class CharacterConfig : ScriptableObject
{
	public float RespawnAcceleration;
	public float VulnerableVelocity;
	public float VulnerableMinHeight;
	public float VulnerableMaxHeight;
	public Vector3 SpawnPosition;
	public Vector3 VulnerablePosition;
	public Vector3 DestroyPosition;
	public float DestroyDuration;

	public float DrownDepth;
	public float DrownBuoyancy;
}
}
