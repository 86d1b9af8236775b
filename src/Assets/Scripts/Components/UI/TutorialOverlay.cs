/*
 * Runs a chain of one-time in-game tutorials: tap on a wave, slide down a wave, hold to jump,
 * swipe to dive and tap to rise. Each Respawn event calls CheckTutorials, which saves finished
 * steps to LocalDataHelper and starts the coroutine for the first step not yet done. That
 * coroutine polls the world until its situation occurs, slows time, shows a hint and waits for the
 * player's input. It then restores time, marks its flag and calls CheckTutorials to chain the next
 * step. A Defeat event stops the running step and hides every hint.
 */
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using WelmeVex.Components.Characters;
using WelmeVex.Components.Managers;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Helpers;
using Wait = WelmeVex.Helpers.Constants.Wait;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.UI
{
  public class TutorialOverlay : BaseComponent
  {
    /// <summary>
    /// Every one of these Animator bools is cleared before a new step starts and again on Defeat,
    /// so no hint from an earlier step stays visible.
    /// </summary>
    private static string StartedParameter = "Started";
    private static string ShowTapParameter = "ShowTap";
    private static string ShowHoldParameter = "ShowHold";
    private static string ShowSwipeParameter = "ShowSwipe";

    public Animator Animator;
    public Text TutorialText;

    public bool ForceTutorial;

    public float TapLookahead;
    public float DiveLookahead;

    public float DiveFishMinX;
    public float DiveFishMaxX;

    public float GlideHeight;
    public float DiveDepth;

    protected Coroutine TutorialCoroutine;

    /// <summary>
    /// WaitForSecondsRealtime counts unscaled time, so the 0.1 s polling and the 1 s pauses keep
    /// their pace whatever Time.timeScale is set to.
    /// </summary>
    private WaitForSecondsRealtime WaitStep;
    private WaitForSecondsRealtime WaitOne;
    private WaitForSecondsRealtime WaitTwo;

    /// <summary>
    /// Progress for this session only. The first three flags all start from the single saved wave
    /// flag, so the wave steps are stored only as a group.
    /// </summary>
    private bool TapWaveDone;
    private bool SlideWaveDone;
    private bool JumpDone;
    private bool DiveDone;
    private bool RiseDone;

    private static int[] EventTypes = new int[] { GameEvents.Respawn, GameEvents.Defeat };
    public override void SubscribeEvents()
    {
      EventManager.Global.Subscribe(this, EventTypes);
    }
    public override void OnEvent(int eventName, object data)
    {
      switch (eventName)
      {
        case GameEvents.Respawn:
          CheckTutorials();
          break;
        case GameEvents.Defeat:
          // Stopping the coroutine keeps an interrupted step from later restoring time or calling
          // CheckTutorials. Its flag stays false, so the next Respawn starts that same step again.
          if (TutorialCoroutine != null)
          {
            StopCoroutine(TutorialCoroutine);
            TutorialCoroutine = null;
          }

          // The step may have been cut off while time was slowed, so time is returned to normal
          // here.
          TimeManager.Instance.ToNormal(0f);
          Animator.SetBool(StartedParameter, false);
          Animator.SetBool(ShowTapParameter, false);
          Animator.SetBool(ShowHoldParameter, false);
          Animator.SetBool(ShowSwipeParameter, false);
          break;
      }
    }

    protected override void Start()
    {
      base.Start();
      WaitStep = new WaitForSecondsRealtime(0.1f);
      WaitOne = new WaitForSecondsRealtime(1f);
      // ForceTutorial clears the saved flags, so every step plays again.
      if (ForceTutorial)
        ResetTutorial();
      InitializeTutorial();
    }

    public void ResetTutorial()
    {
      LocalDataHelper.WaveTutorialComplete = false;
      LocalDataHelper.RiseTutorialComplete = false;
      LocalDataHelper.DiveTutorialComplete = false;

      InitializeTutorial();
    }

    protected void InitializeTutorial()
    {
      // Tap, slide and jump share WaveTutorialComplete, so they are either all skipped or all
      // replayed together.
      TapWaveDone = SlideWaveDone = JumpDone = LocalDataHelper.WaveTutorialComplete;
      DiveDone = LocalDataHelper.DiveTutorialComplete;
      RiseDone = LocalDataHelper.RiseTutorialComplete;
    }
    protected void CheckTutorials()
    {
      // The wave flag is saved only once all three wave steps are done, so quitting partway
      // through replays all three.
      if (TapWaveDone && SlideWaveDone && JumpDone)
        LocalDataHelper.WaveTutorialComplete = true;
      if (DiveDone)
        LocalDataHelper.DiveTutorialComplete = true;
      if (RiseDone)
        LocalDataHelper.RiseTutorialComplete = true;

      Animator.SetBool(StartedParameter, false);
      Animator.SetBool(ShowHoldParameter, false);
      Animator.SetBool(ShowTapParameter, false);
      Animator.SetBool(ShowSwipeParameter, false);

      // Only the first unfinished step starts, in the fixed order tap, slide, jump, dive, rise.
      // When every step is done, nothing starts.
      if (!TapWaveDone)
        TutorialCoroutine = StartCoroutine(DoTapWaveTutorial());
      else if (!SlideWaveDone)
        TutorialCoroutine = StartCoroutine(DoSlideWaveTutorial());
      else if (!JumpDone)
        TutorialCoroutine = StartCoroutine(DoGlideTutorial());
      else if (!DiveDone)
        TutorialCoroutine = StartCoroutine(DoDiveTutorial());
      else if (!RiseDone)
        TutorialCoroutine = StartCoroutine(DoRiseTutorial());
    }

    protected IEnumerator DoTapWaveTutorial()
    {
      // trackPosition is computed once, as the character's position at start with y zeroed plus
      // TapLookahead along x. It is not updated while polling.
      Vector3 playerPosition = WorldManager.Instance.Character.transform.localPosition.Y(0);
      Vector3 trackPosition = playerPosition + TapLookahead * Vector3.right;

      WaveData wave = null;
      while (true)
      {
        wave = WaveManager.Instance.GetWavesAtAbsolutePosition(trackPosition).FirstOrDefault();

        if (wave != null)
        {
          // This is the distance from trackPosition to the wave's left edge, taken as peak x minus
          // half the width. For example, peak 50, width 40 and track 20 give 50 - 20 - 20 = 10.
          float leftOffset = wave.WavePeakPosition.x - 0.5f * wave.WaveDimension.x - trackPosition.x;
          // The loop breaks only for a non-Normal wave taller than 10 whose left edge is closer
          // than TapLookahead.
          if (wave.WaveType != WaveType.Normal && leftOffset < TapLookahead && wave.WaveDimension.y > 10f)
            break;
        }

        yield return WaitStep;
      }

      TutorialText.text = LocalizationManager.Instance.CurrentLocalization.TapTutorial;
      Animator.SetBool(StartedParameter, true);
      Animator.SetBool(ShowTapParameter, true);
      TimeManager.Instance.ToSlow(0f);

      // A change of LastTap away from the captured value counts as the player's tap.
      float lastTap = WorldManager.Instance.Character.LastTap;
      while (WorldManager.Instance.Character.LastTap == lastTap)
        yield return WaitStep;

      yield return WaitOne;
      TimeManager.Instance.ToNormal(0.5f);

      Animator.SetBool(StartedParameter, false);
      Animator.SetBool(ShowTapParameter, false);

      TapWaveDone = true;
      CheckTutorials();
    }
    protected IEnumerator DoSlideWaveTutorial()
    {
      Vector3 playerPosition = WorldManager.Instance.Character.transform.localPosition.Y(0);
      Vector3 trackPosition = playerPosition + TapLookahead * Vector3.right;

      WaveData wave = null;
      while (true)
      {
        wave = WaveManager.Instance.GetWavesAtAbsolutePosition(trackPosition).FirstOrDefault();

        if (wave != null)
        {
          // Here the peak is shifted by the ocean's FlowOffset. The step starts once that peak is
          // less than 20 units ahead of trackPosition, or anywhere behind it.
          float leftOffset = WaveManager.Instance.Ocean.FlowOffset.x + wave.WavePeakPosition.x - trackPosition.x;
          if (wave.WaveType != WaveType.Normal && leftOffset < 20f)
            break;
        }

        yield return WaitStep;
      }

      TutorialText.text = LocalizationManager.Instance.CurrentLocalization.SlideDownTutorial;
      Animator.SetBool(StartedParameter, true);
      TimeManager.Instance.ToSlow(0f);

      // No input is awaited; the hint stays up for two real-time seconds.
      yield return new WaitForSecondsRealtime(2.0f);
      TimeManager.Instance.ToNormal(0.5f);

      Animator.SetBool(StartedParameter, false);

      SlideWaveDone = true;
      CheckTutorials();
    }
    protected IEnumerator DoGlideTutorial()
    {
      Raft character = WorldManager.Instance.Character;

      Vector3 playerPosition = WorldManager.Instance.Character.transform.localPosition.Y(0);
      Vector3 trackPosition = playerPosition;

      WaveData wave = null;
      while (true)
      {
        // Waves are sampled only while CharacterVelocity exceeds 40.
        if (WorldManager.Instance.CharacterVelocity > 40f)
        {
          wave = WaveManager.Instance.GetWavesAtAbsolutePosition(trackPosition).FirstOrDefault();

          if (wave != null)
          {
            if (wave.WaveType == WaveType.TutorialLaunch)
            {
              float peakPosition = wave.WavePeakPosition.x + WaveManager.Instance.Ocean.FlowOffset.x;
              Vector3 frontOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(trackPosition + Vector3.left);
              Vector3 backOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(trackPosition + Vector3.right);
              // The slope comes from two samples one unit to either side: the height difference
              // over a 2-unit span, converted to degrees. For example, a rise of 2 gives atan(1) =
              // 45.
              float waveAngle = Mathf.Atan((backOffset.y - frontOffset.y) / 2f) * Mathf.Rad2Deg;
              float characterAngle = WorldManager.Instance.Character.BodyAngle - waveAngle;

              // The step starts when the raft is within 10 degrees of the slope and trackPosition
              // lies between 3/8 and 1/8 of the wave width before the peak. For example, peak 100
              // and width 80 mean x between 70 and 90.
              if (Mathf.Abs(characterAngle) < 10f && trackPosition.x > peakPosition - wave.WaveDimension.x / 8f * 3f && trackPosition.x < peakPosition - wave.WaveDimension.x / 8f)
                break;
            }
          }
        }

        yield return WaitStep;
      }

      TutorialText.text = LocalizationManager.Instance.CurrentLocalization.JumpTutorial;
      Animator.SetBool(StartedParameter, true);
      Animator.SetBool(ShowHoldParameter, true);
      TimeManager.Instance.ToSlow(0f);


      while (!character.Jump)
        yield return WaitStep;

      TimeManager.Instance.ToNormal(0.5f);

      // The hint stays up until Jump ends or the character is floating.
      while (WorldManager.Instance.Character.Jump && !WorldManager.Instance.Character.IsFloating)
        yield return WaitStep;

      Animator.SetBool(StartedParameter, false);
      Animator.SetBool(ShowHoldParameter, false);

      JumpDone = true;
      yield return Wait.One;
      CheckTutorials();
    }

    protected IEnumerator DoDiveTutorial()
    {
      Raft character = WorldManager.Instance.Character;

      Vector3 characterPosition = character.transform.localPosition.Y(0);
      Vector3 trackPostion = characterPosition + DiveLookahead * Vector3.right;

      while (true)
      {
        // The step needs the character floating with fish on screen between DiveFishMinX and
        // DiveFishMaxX. No wave at the lookahead point also counts as a trigger.
        if (WorldManager.Instance.Character.IsFloating && WorldManager.Instance.FishOnScreen(DiveFishMinX, DiveFishMaxX))
        {
          WaveData wave = WaveManager.Instance.GetWavesAtAbsolutePosition(trackPostion).FirstOrDefault();

          if (wave != null)
          {
            Vector3 peakPosition = wave.WavePeakPosition + WaveManager.Instance.Ocean.FlowOffset;
            // characterPosition is the value captured at start; it is compared with the current
            // flow-shifted peak.
            if (characterPosition.x > peakPosition.x)
              break;
          }
          else break;
        }

        yield return WaitStep;
      }

      TutorialText.text = LocalizationManager.Instance.CurrentLocalization.GlideDiveTutorial;
      Animator.SetBool(StartedParameter, true);
      Animator.SetBool(ShowSwipeParameter, true);
      TimeManager.Instance.ToSlow(0f);

      Vector3 touchPosition = WorldManager.Instance.Character.TouchPosition;
      // The hint ends when the touch has moved down more than 10 units from where it was when the
      // hint appeared, or when the character stops floating.
      while (character.IsFloating && (touchPosition.y - WorldManager.Instance.Character.TouchPosition.y) < 10f)
        yield return WaitStep;

      TimeManager.Instance.ToNormal(0.5f);

      Animator.SetBool(StartedParameter, false);
      Animator.SetBool(ShowSwipeParameter, false);

      DiveDone = true;
      yield return Wait.One;
      CheckTutorials();
    }
    protected IEnumerator DoRiseTutorial()
    {
      while (true)
      {
        if (WorldManager.Instance.Character.transform.localPosition.y < DiveDepth)
          break;

        yield return WaitStep;
      }

      TutorialText.text = LocalizationManager.Instance.CurrentLocalization.DiveRiseTutorial;
      Animator.SetBool(StartedParameter, true);
      Animator.SetBool(ShowTapParameter, true);
      TimeManager.Instance.ToSlow(0f);

      float lastTap = WorldManager.Instance.Character.LastTap;
      while (WorldManager.Instance.Character.LastTap == lastTap)
        yield return WaitStep;

      // Time returns to normal right after the tap. The hint stays for two real-time seconds and
      // then until the character's y is back at 0 or above.
      TimeManager.Instance.ToNormal(0.5f);
      yield return new WaitForSecondsRealtime(2f);

      while (WorldManager.Instance.Character.transform.localPosition.y < 0f)
        yield return WaitStep;

      Animator.SetBool(StartedParameter, false);
      Animator.SetBool(ShowTapParameter, false);

      RiseDone = true;
      CheckTutorials();
    }
  }
}
