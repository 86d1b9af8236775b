using UnityEngine;

namespace WelmeVex.Components.Characters.Config
{
/// <summary>
/// Values live in the asset made from this type. Unity stores each public field by name, so
/// renaming a field drops its saved value in existing assets. A new asset starts with every field
/// at zero, and no Min/Max pair is checked against each other here.
/// </summary>
[System.Serializable]
public class BuoyancyConfig : ScriptableObject
{
	// Drag factor - multiplied by vertical speed (relative to water) to determine water drag
	public float DragFactor;
	
	// Min drag force
	public float MinDrag;
	
	// Max Drag force
	public float MaxDrag;
	
	// Max vertical speed used in drag calcs
	// Faster speed won't create any more drag
	public float MaxWaterVelocity;

	// Minimum buoyancy influence on character's angle
	public float MinBuoyancyFactor;
		
	// Minimum buoyancy influence on character's angle when angle is negative
	public float NegativeAngleMinBuoyancyFactor;

	// The angle over which buoyancy influence shifts from negative angles to positive 
	public float BuoyancyFactorAngleRange;

	// Minimum buoyancy (positive) force
	public float MinBuoyancy;
	
	// Maximum buoyancy (positive) force
	public float MaxBuoyancy;
	
	// The distance from the water used to calculate buoyancy force, by
	// how far the character is above this threshold
	public float BuoyancyMinRange;
		
	// The distance from the water used to calculate buoyancy force, at
	// which the character has reached MaxBuoyancy
	public float BuoyancyMaxRange;

	// The 'downwards' buoyancy (negative) force, when diving
	public float DiveBuoyancy;
	
	// The max depth at which positive buoyancy is applied.  If we are 
	// submerged below this depth, the characte rwill experience a 
	// downward force, DiveBuoyancy.
	public float DiveBuoyancyDepth;

	// If character is below max depth, this is the max degree
	// angle at which buoyancy is applied for diving.
	public float MaxDiveBuoyancyAngle;

	// If character is below max depth, this is the max degree
	// angle above which buoyancy is not applied when falling away
	// from the water.
	public float MinDiveBuoyancyAngle;
}
}
