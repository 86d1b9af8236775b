/*
 * Runs a rival racer built from a stored score, as a state machine over Floatable.CharacterState
 * driven from FixedUpdate. In the Dead state, Spawn fetches GhostData for the current distance and
 * places the ghost on the wave. In the Alive state, it moves toward EndPosition in step with the
 * player's progress toward that score. Once the player passes the score, DoCrash switches to
 * Crashed, where TrackCrash spawns splashes, and after CrashDuration it returns to Dead so Spawn
 * can look for the next ghost. A global Respawn event sends a living ghost straight back to Dead.
 */
namespace WelmeVex.Components.Characters {
  using WelmeVex.Components.Audio;
  using WelmeVex.Components.Managers;
  using WelmeVex.Components.Pooling;
  using WelmeVex.Components.UI; 
  using WelmeVex.Components.World;
  using WelmeVex.Data;
  using WelmeVex.Factory;
  using WelmeVex.Helpers;
  using WelmeVex.Helpers.Enums;
  using System.Collections;
  using UnityEngine;
  using UnityEngine.Serialization;

  public class Ghost : BaseComponent {

    private static int[] EventTypes = new int[] { GameEvents.Respawn };

    public Floatable Floatable;
    public Animator SailorAnimator;
    public Animator RaftAnimator;
    public float Velocity;

    public float PlayerDefeatVelocity;

    public Vector3 DeadPosition;
    public Vector3 SpawnPosition;
    public float EndPosition;

    public TextMesh PlayerText;
    public TextMesh ScoreText;
    public float CrashDuration;
    [FormerlySerializedAs("WinnerText")]public string DefeatedText;
    public string TopScoreText;
    public float VictoryTextOffset;
    [PoolKey] public string TextKey;

    /// <summary>
    /// Player distance when this ghost spawned; together with TargetScore it sets the progress
    /// fraction used by UpdatePosition.
    /// </summary>
    protected float StartScore;
    protected float TargetScore;
    /// <summary>
    /// Armed per body part so each plunge below the surface gives one splash; TrackCrash re-arms a
    /// part after it rises over 1 unit above the surface.
    /// </summary>
    protected bool TrackCrashedRaft;
    protected bool TrackCrashedSailor;

    protected GhostData GhostData;
    protected WaitForSeconds WaitForCrash;

    public override void SubscribeEvents() {
      base.SubscribeEvents();
      EventManager.Global.Subscribe(this, EventTypes);
    }

    public override void OnEvent(int eventName, object data) {
      switch (eventName) {
        case GameEvents.Respawn: {
          if (Floatable.CharacterState == CharacterState.Alive) {
            Destroy();
          }
          break;
        }
      }
    }

    protected override void Awake() {
      base.Awake();
      // Built once from CrashDuration, so later changes to that field don't affect crashes.
      WaitForCrash = new WaitForSeconds(CrashDuration);
    }

    protected void FixedUpdate() {
      switch (Floatable.CharacterState) {
        case CharacterState.Dead: {
          Spawn();
          break;
        }
        case CharacterState.Crashed: {
          TrackCrash();
          break;
        }
        case CharacterState.Alive: {
          // The player has beaten this ghost's score while still alive; the crash waits until the
          // ghost is within 2 units of the wave height.
          if (WorldManager.Instance.DistanceInMeters > TargetScore && WorldManager.Instance.Character.CharacterState == CharacterState.Alive) {
            var targetPosition = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(transform.localPosition);
            var dy = targetPosition.y - transform.localPosition.y;
            if (Mathf.Abs(dy) < 2f) {
              // StartCoroutine runs DoCrash up to its first yield at once, so the state is already
              // Crashed and no second crash starts next tick.
              StartCoroutine(DoCrash());
            }
          }
          else {
            UpdatePosition();
          }
          break;
        }
      }
    }

    protected void UpdatePosition() {
      if (WorldManager.Instance.Character.CharacterState == CharacterState.Alive) {
        SailorAnimator.SetFloat(Floatable.VelocityAnimationParameter, Floatable.Velocity);
        // Progress is distance past StartScore over the span to TargetScore; e.g. StartScore 100,
        // TargetScore 200 and 150 m travelled gives 0.5, the midpoint between SpawnPosition.x and
        // EndPosition. Lerp clamps the fraction to 0..1.
        var targetPosition = Mathf.Lerp(SpawnPosition.x, EndPosition, (WorldManager.Instance.Distance * WorldManager.Instance.MetersPerPoint - StartScore) / (TargetScore - StartScore));
        var dx = targetPosition - transform.localPosition.x;
        var direction = dx.Normalize();
        // The ghost only moves leftward; a target to the right leaves its x unchanged.
        if (dx < 0) {
          var targetDx = direction * Velocity * Time.deltaTime;
          // A ratio above 1 means this frame's step would pass the target, so the ghost moves
          // exactly the remaining gap; e.g. gap -0.5 and step -1 give 2, so it moves -0.5.
          if (targetDx / dx > 1f) {
            transform.localPosition += dx * Vector3.right;
          }
          else {
            transform.localPosition += targetDx * Vector3.right;
          }
        }
      }
      else {
        // Once the player is no longer alive, the ghost drifts right at PlayerDefeatVelocity per
        // second.
        transform.localPosition += PlayerDefeatVelocity * Vector3.right * Time.deltaTime;
      }
    }

    protected IEnumerator DoCrash() {
      Floatable.PlayHitSound();
      Floatable.CharacterState = CharacterState.Crashed;
      PlayerText.text = string.Empty;
      ScoreText.text = string.Empty;
      Floatable.Disable = true;
      TrackCrashedRaft = true;
      TrackCrashedSailor = true;
      Floatable.Particles.SpawnHitParticles(transform.localPosition);
      SailorAnimator.SetBool(Floatable.CrashAnimationParameter, true);
      RaftAnimator.SetBool(Floatable.CrashAnimationParameter, true);
      Floatable.Body.transform.localRotation = Quaternion.identity;
      var text = ComponentManager.Instance.GetPooledComponent<RewardText>(PoolableKeyFactory.Get(TextKey)); //spawn reward text
      text.transform.localPosition = transform.localPosition;
      // The reward text reads NewTopScore when GhostData.IsMe, else DefeatPlayer.
      text.Animate(GhostData.IsMe ? LocalizationManager.Instance.CurrentLocalization.NewTopScore : LocalizationManager.Instance.CurrentLocalization.DefeatPlayer);

      yield return WaitForCrash;
      // Setting Dead makes the next FixedUpdate call Spawn.
      transform.localPosition = DeadPosition;
      Floatable.CharacterState = CharacterState.Dead;
    }

    protected void Spawn() {
      // While this returns null the state stays Dead, so the lookup repeats every physics tick.
      GhostData = SocialManager.Instance.GetGhostData(WorldManager.Instance.DistanceInMeters);
      if (GhostData != null) {
        var root = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(SpawnPosition);
        Floatable.Disable = false;

        SailorAnimator.ResetTrigger(Floatable.CrashAnimationParameter);
        RaftAnimator.ResetTrigger(Floatable.CrashAnimationParameter);
        transform.localPosition = SpawnPosition.Y(root.y);
        StartScore = WorldManager.Instance.DistanceInMeters;
        PlayerText.text = GhostData.PlayerName;
        ScoreText.text = GhostData.Score.ToString() + "m";
        TargetScore = GhostData.Score;
        Floatable.CharacterState = CharacterState.Alive;
      }
    }

    protected void TrackCrash() {
      var root = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(RaftAnimator.transform.position);
      if (TrackCrashedRaft) {
        if (root.y > RaftAnimator.transform.position.y) {
          TrackCrashedRaft = false;

          var forward = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(RaftAnimator.transform.position + 2f * Vector3.right);
          // The splash angle follows the wave slope over the next 2 units; e.g. a rise of 2 gives
          // atan(1) = 45 degrees.
          var angle = Mathf.Atan((forward.y - root.y) / 2f) * Mathf.Rad2Deg;
          Floatable.Particles.SpawnCrashParticles(RaftAnimator.transform.position.Y(root.y), angle, 100);
        }
      }
      else if (!TrackCrashedRaft) {
        // Re-arming only above 1 unit stops bobbing near the waterline from firing repeated
        // splashes.
        if (RaftAnimator.transform.position.y - root.y > 1f) {
          TrackCrashedRaft = true;
        }
      }
      root = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(SailorAnimator.transform.position);
      if (TrackCrashedSailor) {
        if (root.y > SailorAnimator.transform.position.y) {
          TrackCrashedSailor = false;

          var forward = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(SailorAnimator.transform.position + 2f * Vector3.right);
          var angle = Mathf.Atan((forward.y - root.y) / 2f) * Mathf.Rad2Deg;
          Floatable.Particles.SpawnCrashParticles(SailorAnimator.transform.position.Y(root.y), angle, 50);
        }
      }
      else if (!TrackCrashedSailor) {
        if (SailorAnimator.transform.position.y - root.y > 1f) {
          TrackCrashedSailor = true;
        }
      }
    }

    /// <summary>
    /// Used on Respawn: it skips the crash and goes straight to Dead, so Spawn runs next physics
    /// tick.
    /// </summary>
    protected void Destroy() {
      Floatable.CharacterState = CharacterState.Dead;
      Floatable.Disable = true;
      transform.localPosition = DeadPosition;
    }

  }
}
