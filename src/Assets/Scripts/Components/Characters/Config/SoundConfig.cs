using UnityEngine;
using UnityEngine.Audio;

namespace WelmeVex.Components.Characters.Config
{
/// <summary>
/// Unity stores these public fields in the asset by name, so renaming one loses its saved value.
/// </summary>
public class SoundConfig : ScriptableObject
{
	public string SoundKey;
	/// <summary>
	/// Mixer group references stay null until assigned in the asset.
	/// </summary>
	public AudioMixerGroup HitAudioGroup;
	public AudioMixerGroup AudioGroup;
	
	/// <summary>
	/// Clip references are null until assigned, and each of the four clips is set independently.
	/// </summary>
	public AudioClip TouchWaterSound;
	public AudioClip EnterWaterSound;
	public AudioClip ExitWaterSound;
	public AudioClip HitSound;
	public float HitVolume;
		
	/// <summary>
	/// Volume bounds are kept as min/max pairs; nothing here keeps Min at or below Max.
	/// </summary>
	public float SplashEnterMinVolume;
	public float SplashEnterMaxVolume;
	
	public float SplashExitMinVolume;
	public float SplashExitMaxVolume;

	public float SplashMinVelocity;
	public float SplashMaxVelocity;
	public float SplashInterval;
	
	// The min velocity below which we should play enter 
	// water sound when we cross into the water
	public float EnterWaterSplashVelocity;

	// Min exit velocity below which we should play the 
	// exit water sound when we leave it
	public float ExitWaterSplashVelocity;
	
	// The velocity at which to start glide sound
	public float GlideVolumeVelocity;
	
	// The min volume of glide sound
	public float GlideMinVolume;
	
	// The max volume of glide sound
	public float GlideMaxVolume;
	
	// The velocity at which we should start playing the sliding circles sound
	public float SlideVolumeVelocity;
	
	// The min volume of sliding circles
	public float SlideMinVolume;
	
	// The max volume fo the sliding circles
	public float SlideMaxVolume;
	
	// The min pitch to play for the circles I-O I-O
	public float SlideMinPitch;
	
	// The max pitch to play for the circles I-O I-O
	public float SlideMaxPitch;
	
	// THe max vel used as a reference for pitch / gradient computations
	public float MaxSlideVelocity;

	// The depth at which to start playing world lowpass, which is 
	// a lowpass added to the main game world sound that increases
	// drastically when submerged
	public float WorldLowpassMinDepth;
	
	// The depth at which we will hit the max amount of world lowpass
	public float WorldLowpassMaxDepth;
	
	// The rate of application of world lowpass as factor - greater values
	// will increase lowpass application during submersion rapidly
	public float WorldLowpassFactor;
}
}
