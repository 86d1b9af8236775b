using UnityEngine;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.Characters.Config
{
/// <summary>
/// A plain runtime record, neither a ScriptableObject nor marked serializable, so Unity keeps no
/// asset or inspector copy. As a class it is passed by reference, so every holder sees changes made
/// to one instance.
/// </summary>
public class CharacterAction
{
	// Action type
	public ActionType Type;
	
	// How long the action took
	public float Time;
	
	// How far until the next action
	public float Distance;
	
	// Planned peak from jump
	public float Peak;
	
	// Angle in degrees of the wave (helps with jump height calcs)
	public float WaveAngle;

	// Height of wave at (or somewhat after) trajectory
	public float WaveHeight;

	// Peak height of the wave
	public float WavePeakHeight;

	// Width of the wave
	public float WaveWidth;
	
	// Position of wave along width
	public float PositionOnWave;
	
	// Angle of character on action
	public float CharacterAngle;
	
	// Height of the character on action
	public float CharacterHeight;
	
	// Distance travelled as part of jump charge
	public float Progress; 
	
	// If this is a 'chained' action (e.g. a double jump that followed a single jump)
	// This means we already created a jump and can't create another
	public bool Chained;
	
	// The velocity of the jump attempt from the swimm phase
	public Vector2 CharacterVelocity;
}
}
