/*
 * Drives random lightning strikes. While enabled, a loop waits a random interval, then builds a
 * zigzag bolt from pooled arc segments and plays a random thunder clip at the bolt's position. It
 * then fades the bolt and returns the segments to the pool. All segments share one Material copy
 * made in Start, so one color change on it fades the whole bolt. SetEnabled starts and stops the
 * loop, and Start must have run first so that ArcMaterial exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

using WelmeVex.Components.Audio;
using WelmeVex.Components.Pooling;
using WelmeVex.Factory;
using WelmeVex.Helpers;
using Wait = WelmeVex.Helpers.Constants.Wait;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.World
{
  public class Lightning : MonoBehaviour
  {
    public string LightningArcKey;
    public float MaxAngle;

    public float ArcLengthPerScale;
    public float MinArcScale;
    public float MaxArcScale;

    public float MinX;
    public float MaxX;
    public float EndHeight;

    public float ArcDuration;
    public float MinStrikeInterval;
    public float MaxStrikeInterval;

    public AudioClip[] ThunderSounds;
    public AudioMixerGroup AudioGroup;
    public string SoundKey;

    protected Material ArcMaterial;

    protected Coroutine AnimationCoroutine;
    /// <summary>
    /// Holds the live segments of the current bolt; AnimateArc deactivates and clears them when the
    /// fade ends.
    /// </summary>
    protected List<LightningArc> Arcs = new List<LightningArc>(50);

    protected void Start()
    {
      // One segment is taken from the pool only to copy its material, then given back.
      LightningArc lightningArc = ComponentManager.Instance.GetPooledComponent<LightningArc>(PoolableKeyFactory.Get(LightningArcKey));
      ArcMaterial = new Material(lightningArc.Renderer.sharedMaterial);
      lightningArc.Deactivate();
    }

    protected void ApplyArcMaterial(LightningArc arc)
    {
      arc.Renderer.sharedMaterial = ArcMaterial;
    }

    protected IEnumerator AnimateLightning()
    {
      while (true)
      {
        float time = 0f;
        float next = Random.Range(MinStrikeInterval, MaxStrikeInterval);

        while (time < next)
        {
          // The counter advances 0.5 per Wait.Half yield, so next is rounded up to a half step.
          // For example, next 1.2 gives three waits.
          time += 0.5f;

          yield return Wait.Half;
        }

        BuildArc();
      }
    }
    protected IEnumerator AnimateArc()
    {
      float time = 0f;
      Color color = ArcMaterial.GetColor("_Color").A(1f);

      while (time < ArcDuration)
      {
        time += Time.deltaTime;

        // The value passed falls linearly from 1 toward 0 over ArcDuration, and every segment
        // shares ArcMaterial.
        ArcMaterial.SetColor("_Color", color.A(1f - time / ArcDuration));

        yield return null;
      }

      for (int x = 0; x < Arcs.Count; x++)
        Arcs[x].Deactivate();

      Arcs.Clear();
    }

    protected void BuildArc()
    {
      Vector3 position = Vector3.zero;

      // The bolt origin moves to a random x in MinX..MaxX and gets a random tilt of up to
      // MaxAngle.
      transform.localPosition = transform.localPosition.X(Random.Range(MinX, MaxX));
      transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-MaxAngle, MaxAngle));
      ArcMaterial.SetColor("_Color", ArcMaterial.GetColor("_Color").A(1f));

      // Segments are added downward until the tip, rotated into parent space and added to the
      // origin's y, is at or below EndHeight.
      while (transform.localPosition.y + (transform.localRotation * position).y > EndHeight)
      {
        LightningArc lightningArc = ComponentManager.Instance.GetPooledComponent<LightningArc>(PoolableKeyFactory.Get(LightningArcKey));
        Arcs.Add(lightningArc);
        ApplyArcMaterial(lightningArc);

        float scale = Random.Range(MinArcScale, MaxArcScale);
        float angle = Random.Range(-MaxAngle, MaxAngle);
        Quaternion rotation = Quaternion.Euler(0, 0, angle);
        // Each segment is scale * ArcLengthPerScale long at its own random angle. It is centred
        // half a step below the current tip, and the tip then moves down by the whole step.
        Vector3 delta = rotation * Vector3.up * scale * ArcLengthPerScale;

        lightningArc.transform.SetParent(transform);
        lightningArc.transform.localPosition = position - 0.5f * delta;
        lightningArc.transform.localScale = lightningArc.transform.localScale.Y(scale);
        lightningArc.transform.localRotation = rotation;

        position -= delta;
      }

      Sound thunder = ComponentManager.Instance.GetPooledComponent<Sound>(PoolableKeyFactory.Get(SoundKey));
      thunder.AudioSource.outputAudioMixerGroup = AudioGroup;
      thunder.transform.localPosition = transform.localPosition;
      thunder.Play(ThunderSounds[Random.Range(0, ThunderSounds.Length)], 0f);

      StartCoroutine(AnimateArc());
    }

    public void SetEnabled(bool enabled)
    {
      if (enabled)
      {
        if (AnimationCoroutine == null)
          AnimationCoroutine = StartCoroutine(AnimateLightning());
      }
      else
      {
        if (AnimationCoroutine != null)
        {
          StopCoroutine(AnimationCoroutine);
          AnimationCoroutine = null;
        }
      }
    }
  }
}
