/*
 * One music layer: its clip and the minimum character velocity that selects it.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace WelmeVex.Components.Audio
{
	[Serializable]
	public class AudioTrack
	{
		public AudioClip Audio;
		public float StartVelocity;
	}
}
