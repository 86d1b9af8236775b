/*
 * A serializable ScriptableObject asset holding rock speed bounds and a per-axis rotation limit.
 */
using UnityEngine;

namespace WelmeVex.Components.Characters.Config
{
[System.Serializable]
public class MotionConfig : ScriptableObject
{
	public float MinRockSpeed;
	public float MaxRockSpeed;
	public Vector3 MaxRockRotation;
}
}
