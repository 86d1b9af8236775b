/*
 * Shows a pooled floating text that drifts by OffsetPosition and fades over Duration seconds, then
 * hands itself back by calling Deactivate.
 */
using System.Collections;
using UnityEngine;

using WelmeVex.Components.Pooling;
using WelmeVex.Helpers;

namespace WelmeVex.Components.UI
{
  public class RewardText : KeyedPoolable
  {
    public TextMesh TextMesh;
    public Vector3 OffsetPosition;
    public float Duration;

    public void Animate(string text)
    {
      TextMesh.text = text;
      StartCoroutine(DoAnimate());
    }

    protected IEnumerator DoAnimate()
    {
      float time = 0f;
      Vector3 startPosition = transform.localPosition;
      while (time < Duration)
      {
        time += Time.deltaTime;

        // Vector3.Lerp clamps its factor, so a last frame whose time overshoots Duration still
        // lands exactly on the full offset.
        TextMesh.transform.localPosition = Vector3.Lerp(startPosition, startPosition + OffsetPosition, time / Duration);
        TextMesh.color = TextMesh.color.A(Mathf.Lerp(1f, 0f, time / Duration));

        yield return null;
      }

      Deactivate();
    }
  }
}
