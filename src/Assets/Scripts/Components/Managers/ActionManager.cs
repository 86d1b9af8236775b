/*
 * Turns the raft's motion into scored tricks on every physics tick. FixedUpdate checks the raft
 * against the last wave under it. It then runs an ordered state machine that records jumps,
 * glides, dives, wave landings and sinks as CharacterAction entries. Each new or still-running
 * entry goes to OnAction, which turns it into chain bonuses on GameLayer and quest events. A chain
 * stays open while actions keep arriving within MaxChainInterval, and it closes on a sink, a
 * Defeat event or the expiry passing. Action objects are recycled through a pool: Respawn moves
 * the whole history into it, and GetAction takes from it before allocating.
 */
using WelmeVex.Components.Characters;
using WelmeVex.Components.Characters.Config;
using WelmeVex.Components.UI;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using UnityEngine;
using System.Collections.Generic;

namespace WelmeVex.Components.Managers
{
    public class ActionManager : BaseComponent
    {
        /// <summary>
        /// The global events handled in OnEvent; SubscribeEvents registers for exactly these two.
        /// </summary>
        private static int[] EventTypes = new int[] { GameEvents.Respawn, GameEvents.Defeat };

        public bool Log;
        /// <summary>
        /// SinkDepth and SinkOffsetHeight gate the Sink action: the raft must sit lower than
        /// SinkDepth relative to the wave surface while that surface is higher than
        /// SinkOffsetHeight.
        /// </summary>
        public float SinkDepth;
        public float SinkOffsetHeight;
        public float MinDiveDuration;
        /// <summary>
        /// DiveDepth is the local height at or below which a dive starts; DiveEndDepth is the
        /// height the raft must rise above for the dive to end, so a DiveEndDepth above DiveDepth
        /// leaves a band in which an open dive keeps running.
        /// </summary>
        public float DiveDepth;
        public float DiveEndDepth;
        public float DiveDistanceFactor;
        public float DiveDepthFactor;
        public float MinGlideDuration;
        public float GlideDistanceFactor;
        public float GlideDurationFactor;
        /// <summary>
        /// The jump factors weight distance, height gain and clearance in the bonus OnAction pays
        /// at JumpEnd.
        /// </summary>
        public float JumpHeightFactor;
        public float JumpDistanceFactor;
        public float JumpClearanceFactor;
        /// <summary>
        /// Seconds after the latest action before an open chain expires; ExtendChain moves the
        /// deadline forward by this much.
        /// </summary>
        public float MaxChainInterval;
        /// <summary>
        /// Time and angle tolerances for each landing kind, used by the SailWave case in OnAction;
        /// MinHeightWaveLink is the minimum wave peak height for the glide and jump links.
        /// </summary>
        public float GlideLinkWaveInterval;
        public float GlideLinkWaveAngle;
        public float DropLinkWaveInterval;
        public float DropLinkWaveAngle;
        public float DiveLinkWaveInterval;
        public float DiveLinkWaveAngle;
        public float MinHeightWaveLink;
        /// <summary>
        /// Set while the raft is crossing a wave above or below it; FixedUpdate arms, cancels or
        /// rewards these each tick.
        /// </summary>
        protected bool GlideWaveClearing;
        protected bool DiveWaveClearing;
        /// <summary>
        /// Time.time at which the open chain ends; zero means no deadline is pending.
        /// </summary>
        protected float ChainExpiry;
        /// <summary>
        /// Actions recorded this life, newest last; the state machine reads only the last entry.
        /// </summary>
        protected List<CharacterAction> Actions = new List<CharacterAction>(100);
        /// <summary>
        /// Pool of spare action objects; recycled objects keep the field values they last had.
        /// </summary>
        protected List<CharacterAction> CachedActions = new List<CharacterAction>(100);

        public static ActionManager Instance
        {
            get;
            private set;
        }

        public override void SubscribeEvents()
        {
            EventManager.Global.Subscribe(this, EventTypes);
        }

        public override void OnEvent(int eventName, object data)
        {
            // Respawn moves the history into the pool so the next life starts with no last action;
            // Defeat closes any open chain and zeroes its deadline.
            switch (eventName)
            {
                case GameEvents.Respawn:
                    CacheAllActions();
                    break;
                case GameEvents.Defeat:
                    CompleteChain();
                    break;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The most recently awakened ActionManager becomes Instance.
            Instance = this;
        }

        protected void FixedUpdate()
        {
            // Nothing is tracked unless the character is alive, so a pending chain deadline is not
            // checked while dead either.
            if (WorldManager.Instance.Character.CharacterState == CharacterState.Alive)
            {
                CharacterAction action = GetAction();
                Raft raft = WorldManager.Instance.Character;
                CharacterAction lastAction = Actions.QLast();
                Vector3 characterPosition = raft.transform.localPosition;
                // Only the last wave reported at the raft's position is used; its surface offsets
                // one unit to the left and right give the slope.
                WaveData wave = WaveManager.Instance.GetWavesAtAbsolutePosition(characterPosition).QLast();
                Vector3 waveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(characterPosition, wave);
                Vector3 leftWaveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(characterPosition + Vector3.left, wave);
                Vector3 rightWaveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(characterPosition + Vector3.right, wave);
                // Slope across the two-unit span, in degrees: a right sample at y 1 and a left
                // sample at y -1 give atan(2 / 2) = 45 degrees.
                float waveAngle = Mathf.Atan((rightWaveOffset.y - leftWaveOffset.y) / 2) * Mathf.Rad2Deg;
                // Height above the wave surface; negative when the raft is under it.
                float actualWaveHeight = characterPosition.y - waveOffset.y;
                float peakHeight = 0;
                float positionOnWave = 0;

                // Without a wave, positionOnWave and peakHeight stay zero.
                if (wave != null)
                {
                    Vector3 peakPosition = wave.WavePeakPosition + WaveManager.Instance.Ocean.FlowOffset;
                    float waveStartX = peakPosition.x - wave.WaveDimension.x / 2;
                    // Fraction across the wave from its left edge: 0 at the left edge, 0.5 at the
                    // peak, 1 at the right edge. Example: a peak at x 100 after the flow offset
                    // with width 20 puts the start at 90, and a raft at x 95 gives (95 - 90) / 20
                    // = 0.25.
                    positionOnWave = (raft.transform.localPosition.x - waveStartX) / wave.WaveDimension.x;
                    peakHeight = wave.WaveDimension.y;
                }

                // A glide-over is armed when the raft is above a raised surface in the wave's
                // first tenth. It is cancelled if the raft touches or goes below the surface, and
                // pays 20 once the raft passes the last tenth still airborne.
                if (GlideWaveClearing)
                {
                    if (actualWaveHeight <= 0)
                    {
                        GlideWaveClearing = false;
                    }
                    else if (positionOnWave > 0.9f)
                    {
                        GlideWaveClearing = false;
                        GameLayer.Instance.AddChain(LocalizationManager.Instance.CurrentLocalization.GlideOver + "20", 20);
                        EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.GlideOver });
                    }
                }
                else if (waveOffset.y > 0 && actualWaveHeight > 0 && positionOnWave < 0.1f)
                {
                    GlideWaveClearing = true;
                }

                // A dive-under works the same way below world height zero: it is armed in the
                // first tenth of a raised wave, cancelled once the raft comes up to y 0, and pays
                // 20 past 0.9.
                if (DiveWaveClearing)
                {
                    if (characterPosition.y >= 0)
                    {
                        DiveWaveClearing = false;
                    }
                    else if (positionOnWave > 0.9f)
                    {
                        DiveWaveClearing = false;
                        GameLayer.Instance.AddChain(LocalizationManager.Instance.CurrentLocalization.DiveUnder + "20", 20);
                        EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.DiveUnder });
                    }
                }
                else if (waveOffset.y > 0 && positionOnWave < 0.1f && characterPosition.y < 0)
                {
                    DiveWaveClearing = true;
                }

                // The branches form an ordered state machine keyed on the last action's type, and
                // the first match wins; for example, an open jump is followed through to JumpEnd
                // before any glide or dive can start. Assigning lastAction to action marks a
                // running entry whose start snapshot must stay intact.
                if (raft.Jump && raft.Jumping && raft.Velocity > 0 && (lastAction == null || lastAction.Type != ActionType.Jump))
                {
                    action.Type = ActionType.Jump;
                }
                else if (lastAction != null && lastAction.Type == ActionType.Jump)
                {
                    // The jump ends once upward velocity stops; until then the same entry keeps,
                    // in Peak, the greatest height above the surface seen so far.
                    if (raft.Velocity <= 0)
                    {
                        action.Type = ActionType.JumpEnd;
                        action.Peak = actualWaveHeight;
                    }
                    else
                    {
                        action = lastAction;
                        action.Peak = Mathf.Max(action.Peak, actualWaveHeight);
                    }
                }
                else if (raft.IsFloating && (lastAction == null || lastAction.Type != ActionType.GlideStart))
                {
                    action.Type = ActionType.GlideStart;
                }
                else if (lastAction != null && lastAction.Type == ActionType.GlideStart)
                {
                    if (!raft.IsFloating)
                    {
                        action.Type = ActionType.GlideEnd;
                    }
                    else
                    {
                        action = lastAction;
                        // Progress is the metres covered since the glide started, because the
                        // reused entry keeps its starting Distance. An unchanged value yields no
                        // action this tick, so OnAction is skipped and only the chain deadline is
                        // checked.
                        float progress = WorldManager.Instance.DistanceInMeters - action.Distance;

                        if (progress != action.Progress)
                        {
                            action.Progress = progress;
                        }
                        else
                        {
                            action = null;
                        }
                    }
                }
                else if (raft.transform.localPosition.y <= DiveDepth && (lastAction == null || lastAction.Type != ActionType.DiveStart))
                {
                    action.Type = ActionType.DiveStart;
                    // Peak holds the lowest height seen. It is seeded from the smaller of the
                    // previous action's Peak and the current height, so it is never above
                    // DiveDepth.
                    action.Peak = lastAction != null ? Mathf.Min(lastAction.Peak, raft.transform.localPosition.y) : raft.transform.localPosition.y;
                }
                else if (raft.transform.localPosition.y <= DiveEndDepth && lastAction != null && lastAction.Type == ActionType.DiveStart)
                {
                    // While the raft is still at or below DiveEndDepth the dive continues,
                    // updating its progress and deepest point.
                    action = lastAction;
                    float progress = WorldManager.Instance.DistanceInMeters - action.Distance;

                    if (progress != action.Progress)
                    {
                        action.Progress = progress;
                        action.Peak = Mathf.Min(lastAction.Peak, raft.transform.localPosition.y);
                    }
                    else
                    {
                        action = null;
                    }
                }
                else if (raft.transform.localPosition.y > DiveEndDepth && lastAction != null && lastAction.Type == ActionType.DiveStart)
                {
                    // Rising above DiveEndDepth ends the dive; the deepest point carries over for
                    // the depth bonus.
                    action.Type = ActionType.DiveEnd;
                    action.Peak = lastAction.Peak;
                }
                else if (Mathf.Abs(actualWaveHeight) < 2 && (lastAction == null || lastAction.Type != ActionType.SailWave))
                {
                    // Being within two units of the surface counts as riding the wave; OnAction
                    // judges how the raft got there.
                    action.Type = ActionType.SailWave;
                }
                else if (waveOffset.y > SinkOffsetHeight && actualWaveHeight < SinkDepth && (lastAction == null || lastAction.Type != ActionType.Sink))
                {
                    action.Type = ActionType.Sink;
                }
                else
                {
                    // No state changed, so the fetched object goes back to the pool.
                    CacheAction(action);
                    action = null;
                }

                if (action != null)
                {
                    // Only newly created entries get the snapshot and join the history. A reused
                    // running entry keeps its start time and distance, and the duration and
                    // progress sums in OnAction depend on them.
                    if (action != lastAction)
                    {
                        action.Time = Time.time;
                        action.CharacterAngle = raft.BodyAngle;
                        action.CharacterHeight = characterPosition.y;
                        action.CharacterVelocity = new Vector2(WorldManager.Instance.CharacterVelocity, WorldManager.Instance.Character.Velocity);
                        action.WaveAngle = waveAngle;
                        action.WaveHeight = waveOffset.y;
                        action.Distance = WorldManager.Instance.DistanceInMeters;
                        action.Chained = false;
                        action.WavePeakHeight = peakHeight;
                        action.PositionOnWave = positionOnWave;
                        Actions.Add(action);

                        if (Log)
                        {
                            Debug.Log(Time.time + " " + action.Type);
                        }
                    }

                    OnAction(action, lastAction);

                    // A sink ends the chain at once; any other action keeps it open for
                    // MaxChainInterval more seconds.
                    if (action.Type == ActionType.Sink)
                    {
                        CompleteChain();
                    }
                    else
                    {
                        ExtendChain();
                    }
                }
                else if (ChainExpiry > 0 && Time.time >= ChainExpiry)
                {
                    CompleteChain();
                }
            }
        }

        /// <summary>
        /// Scores an action against the one before it. For running glides and dives, action and
        /// lastAction are the same object, so the Chained flag set on lastAction is read back on
        /// the next tick: the first qualifying tick adds an active chain entry and later ticks
        /// update it.
        /// </summary>
        protected void OnAction(CharacterAction action, CharacterAction lastAction)
        {
            switch (action.Type)
            {
                case ActionType.JumpEnd:
                    if (lastAction.Type == ActionType.Jump)
                    {
                        float distance = (action.Distance - lastAction.Distance);
                        float heightGain = action.CharacterHeight - lastAction.CharacterHeight;
                        float clearance = action.CharacterHeight - lastAction.WaveHeight;
                        // Weighted sum of distance, height gained since take-off and height above
                        // the take-off wave surface. Example: distance 10, heightGain 1 and
                        // clearance 4 with factors 2, 3 and 1.5 give 20 + 3 + 6 = 29.
                        int bonus = Mathf.RoundToInt(distance * JumpDistanceFactor + heightGain * JumpHeightFactor + clearance * JumpClearanceFactor);

                        // Pays only when the raft is more than 2 units above the take-off surface
                        // and also more than 2 units above the surface under it on the tick the
                        // jump ends.
                        if (clearance > 2 && action.Peak > 2)
                        {
                            GameLayer.Instance.AddChain(LocalizationManager.Instance.CurrentLocalization.Jump + bonus, bonus);
                            EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.WavesJumped });
                        }
                    }
                    break;
                case ActionType.GlideStart:
                    // On the tick that creates the action the elapsed time is zero, so with a
                    // positive MinGlideDuration the bonus starts on a later tick, when the running
                    // entry is passed as both arguments. Example: GlideDistanceFactor 5 and
                    // Progress 3.2 give 16.
                    if (Time.time - action.Time >= MinGlideDuration)
                    {
                        int bonus = Mathf.RoundToInt((GlideDistanceFactor * action.Progress));

                        if (lastAction.Type == ActionType.GlideStart)
                        {
                            if (lastAction.Chained)
                            {
                                GameLayer.Instance.UpdateActiveChain(LocalizationManager.Instance.CurrentLocalization.Glide + bonus, bonus);
                            }
                            else
                            {
                                GameLayer.Instance.AddActiveChain(LocalizationManager.Instance.CurrentLocalization.Glide + bonus, bonus);
                                lastAction.Chained = true;
                            }
                        }
                        else
                        {
                            GameLayer.Instance.AddActiveChain(LocalizationManager.Instance.CurrentLocalization.Glide + bonus, bonus);
                        }
                    }
                    break;
                case ActionType.GlideEnd:
                    // At the end, the active glide entry is updated with distance and duration
                    // terms, with the duration measured from the glide's start.
                    if (lastAction.Type == ActionType.GlideStart && Time.time - lastAction.Time >= MinGlideDuration)
                    {
                        float distance = (action.Distance - lastAction.Distance);
                        float duration = (action.Time - lastAction.Time);
                        int bonus = Mathf.RoundToInt(GlideDistanceFactor * distance + GlideDurationFactor * duration);
                        GameLayer.Instance.UpdateActiveChain(LocalizationManager.Instance.CurrentLocalization.Glide + bonus, bonus);
                        EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.GlideDistance, Amount = lastAction.Progress });
                    }
                    break;
                case ActionType.DiveStart:
                    if (Time.time - action.Time >= MinDiveDuration)
                    {
                        int bonus = Mathf.RoundToInt(DiveDistanceFactor * action.Progress);

                        if (lastAction.Type == ActionType.DiveStart)
                        {
                            if (lastAction.Chained)
                            {
                                GameLayer.Instance.UpdateActiveChain(LocalizationManager.Instance.CurrentLocalization.Dive + bonus, bonus);
                            }
                            else
                            {
                                GameLayer.Instance.AddActiveChain(LocalizationManager.Instance.CurrentLocalization.Dive + bonus, bonus);
                                lastAction.Chained = true;
                            }
                        }
                        else
                        {
                            GameLayer.Instance.AddActiveChain(LocalizationManager.Instance.CurrentLocalization.Dive + bonus, bonus);
                        }
                    }
                    break;
                case ActionType.DiveEnd:
                    if (lastAction.Type == ActionType.DiveStart && Time.time - lastAction.Time >= MinDiveDuration)
                    {
                        float distance = (action.Distance - lastAction.Distance);
                        float peak = action.Peak;
                        // Peak is the deepest height and is never above DiveDepth, so peak -
                        // DiveDepth is zero or negative, and the sign of DiveDepthFactor decides
                        // whether depth adds to the bonus. Example: distance 12 with factor 2,
                        // DiveDepth -3, peak -8 and DiveDepthFactor -4 give 24 + 20 = 44.
                        int bonus = Mathf.RoundToInt(DiveDistanceFactor * distance + DiveDepthFactor * (peak - DiveDepth));
                        GameLayer.Instance.UpdateActiveChain(LocalizationManager.Instance.CurrentLocalization.Dive + bonus, bonus);
                        // The quest amount is the dive's progress truncated to whole metres.
                        EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.DiveDistance, Amount = (int)lastAction.Progress });
                    }
                    break;
                case ActionType.SailWave:
                    // The time since the previous action and how closely the raft's angle matches
                    // the wave slope decide whether this landing links to it; each kind of
                    // previous action uses its own tolerances.
                    if (lastAction != null)
                    {
                        bool fastGlideEnd = action.Time - lastAction.Time < GlideLinkWaveInterval;
                        bool steadyWaveGlideEnd = Mathf.Abs(action.CharacterAngle - action.WaveAngle) < GlideLinkWaveAngle;
                        bool fastDropEnd = action.Time - lastAction.Time < DropLinkWaveInterval;
                        bool steadyWaveDropEnd = Mathf.Abs(action.CharacterAngle - action.WaveAngle) < DropLinkWaveAngle;
                        bool fastDiveEnd = action.Time - lastAction.Time < DiveLinkWaveInterval;
                        bool steadyWaveDiveEnd = Mathf.Abs(action.CharacterAngle - action.WaveAngle) < DiveLinkWaveAngle;
                        bool highWavePeak = action.WavePeakHeight >= MinHeightWaveLink;

                        switch (lastAction.Type)
                        {
                            case ActionType.GlideEnd:
                                // After a glide onto a tall enough wave, a landing up to 0.35 pays
                                // a front catch and one below 0.6 pays a top catch. A landing from
                                // 0.6 up to 0.85 with the drop tolerances pays a drop instead, so
                                // the position ranges keep the two apart.
                                if (fastGlideEnd && steadyWaveGlideEnd && highWavePeak)
                                {
                                    if (action.PositionOnWave <= 0.35f)
                                    {
                                        GameLayer.Instance.AddChain(LocalizationManager.Instance.CurrentLocalization.GlideToWaveFront + "20", 20);
                                        EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.AerialWaveCatch });
                                    }
                                    else if (action.PositionOnWave < 0.6f)
                                    {
                                        GameLayer.Instance.AddChain(LocalizationManager.Instance.CurrentLocalization.GlideToWaveTop + "20", 20);
                                        EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.AerialWaveCatch });
                                    }
                                }
                                if (fastDropEnd && steadyWaveDropEnd && action.PositionOnWave >= 0.6f && action.PositionOnWave < 0.85f)
                                {
                                    GameLayer.Instance.AddChain(LocalizationManager.Instance.CurrentLocalization.DropOnWave + "50", 50);
                                    EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.AerialWaveDrop });
                                }
                                break;
                            case ActionType.JumpEnd:
                                // After a jump the glide tolerances apply, and only a landing past
                                // 0.65 on a tall wave pays.
                                if (fastGlideEnd && steadyWaveGlideEnd && action.PositionOnWave > 0.65f && highWavePeak)
                                {
                                    GameLayer.Instance.AddChain(LocalizationManager.Instance.CurrentLocalization.DropOnWave + "50", 50);
                                    EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.AerialWaveDrop });
                                }
                                break;
                            case ActionType.DiveEnd:
                                // After a dive, only a landing in the front 40 percent of the wave
                                // pays, and no wave height minimum applies.
                                if (fastDiveEnd && steadyWaveDiveEnd && action.PositionOnWave < 0.4f)
                                {
                                    GameLayer.Instance.AddChain(LocalizationManager.Instance.CurrentLocalization.DiveToWave + "50", 50);
                                    EventManager.Global.Fire(Events.QuestAction, new Quest() { Type = QuestType.DiveWaveCatch });
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        protected void CacheAction(CharacterAction action)
        {
            // Removes the object from the history if it is there and returns it to the pool.
            Actions.QRemove(action);
            CachedActions.Add(action);
        }

        protected void CacheAllActions()
        {
            // Every recorded action goes back to the pool, emptying the history.
            CachedActions.AddRange(Actions);
            Actions.Clear();
        }

        protected void ExtendChain()
        {
            ChainExpiry = Time.time + MaxChainInterval;
        }

        protected void CompleteChain()
        {
            ChainExpiry = 0;
            GameLayer.Instance.CompleteChain();
        }

        protected CharacterAction GetAction()
        {
            // Takes from the end of the pool so removal needs no shifting, and makes a new object
            // only when the pool is empty. A recycled object keeps its previous values until the
            // caller overwrites them.
            if(CachedActions.Count > 0)
            {
                CharacterAction action = CachedActions.QLast();
                CachedActions.QRemoveLast();
                return action;
            }

            return new CharacterAction();
        }
    }
}
