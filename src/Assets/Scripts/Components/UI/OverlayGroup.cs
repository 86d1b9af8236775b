using UnityEngine;
using System.Collections;

namespace WelmeVex.Components.UI
{
    /// <summary>
    /// A simple component to allow for games to easily toggle between small groups of overlays.
    /// </summary>
    public class OverlayGroup : MonoBehaviour 
	{
	    /// <summary>
	    /// Gets the canvas group to handle how to display the group overlays.
	    /// </summary>
	    /// <value>The canvas group.</value>
	    public CanvasGroup CanvasGroup { get; protected set; }

	    /// <summary>
	    /// Awake this instance.
	    /// </summary>
	    protected void Awake ()
	    {
	        // A CanvasGroup must be on the same GameObject, or Show, Hide and Fade fail.
	        CanvasGroup = GetComponent<CanvasGroup>();
	    }

	    /// <summary>
	    /// Show this instance.
	    /// </summary>
	    public void Show ()
	    {
	        CanvasGroup.alpha = 1;
	        CanvasGroup.blocksRaycasts = true;
	    }

	    /// <summary>
	    /// Hide this instance.
	    /// </summary>
	    public void Hide ()
	    {
	        // Alpha 0 with raycasts off means a hidden overlay is neither seen nor catches input.
	        CanvasGroup.alpha = 0;
	        CanvasGroup.blocksRaycasts = false;
	    }
	    
	    /// <summary>
	    /// Fade the specified from, to, duration, disableBeforeFade and enableAfterFade.
	    /// </summary>
	    /// <param name="from">From.</param>
	    /// <param name="to">To.</param>
	    /// <param name="duration">Duration.</param>
	    /// <param name="disableBeforeFade">If set to <c>true</c> disable before fade.</param>
	    /// <param name="enableAfterFade">If set to <c>true</c> enable after fade.</param>
	    public IEnumerator Fade (float from, float to, float duration = 0.5f, bool disableBeforeFade = false,
	        bool enableAfterFade = false)
	    {
	        // With disableBeforeFade, input is blocked for the whole fade. Only enableAfterFade
	        // turns it back on, after the last frame; with both flags false, raycasts are left as
	        // they were.
	        if (disableBeforeFade)
			{
				CanvasGroup.blocksRaycasts = false;
			}
			
			float time = 0;
			// A duration of zero or less skips the loop and leaves alpha unchanged. Lerp clamps
			// its factor, so the final frame lands exactly on to.
			while (time < duration)
			{
				time += Time.deltaTime;
				
				CanvasGroup.alpha = Mathf.Lerp (from, to, time/duration);
				
				yield return null;
			}

			if (enableAfterFade)
			{
				CanvasGroup.blocksRaycasts = true;
			}
		}
	}
}
