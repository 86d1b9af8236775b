/*
 * Enumerations naming the states, kinds and options the game's scripts share, from character and
 * game states to wave, hazard, quest and language choices. Only one member is given an explicit
 * number, and it is an alias. Every other member's value is therefore its position counted from 0,
 * and a field that is never assigned holds its enum's first member.
 */
namespace WelmeVex.Helpers.Enums
{
    public enum CharacterState
    {
        Dead,
        Alive,
        Crashed,
        Drowned,
        Vulnerable
    }

    public enum GameState
    {
        Loading,
        Spawning,
        Playing,
        GameOver
    }

    public enum FloatableState
    {
        Fall,
        Rise,
        Underwater,
        Freefall
    }

    public enum AccelerationState
    {
        Steady,
        Accelerate,
        Decelerate
    }

    public enum WaveType
    {
        Normal,
        Start,
        Glide,
        Tsunami,
        Swell,
        Rolling,
        Mega,
        Launcher,
        /// <summary>
        /// TutorialLaunch is another name for Tsunami and has the same value, 3. Comparisons
        /// therefore treat the two as one wave type, and a switch cannot have a separate case for
        /// each.
        /// </summary>
        TutorialLaunch = Tsunami
    }

    public enum SharkState
    {
        Submerged,
        Emerging,
        Emerged,
        Attacking,
        Submerging
    }

    /// <summary>
    /// These numbers match DefeatReason only up to Shark (3). After that, Iceberg is 4 and Pentapus
    /// is 5 here, while DefeatReason has them the other way round, so convert between the two enums
    /// by name, not by a numeric cast.
    /// </summary>
    public enum CollidableType
    {
        None,
        Whale,
        Bomb,
        Shark,
        Iceberg,
        Pentapus,
        Stingray
    }

    public enum CollectableType
    {
        Bird,
        Fish
    }

    public enum DefeatReason
    {
        None,
        Whale,
        Bomb,
        Shark,
        Pentapus,
        Iceberg,
        Stingray,
        Drown
    }

    public enum QuestType
    {
        SailDistance,
        GlideDistance,
        DiveDistance,
        GlideOver,
        DiveUnder,
        WavesJumped,
        BirdsCollected,
        FishCollected,
        OverBomb,
        UnderBomb,
        OverShark,
        UnderShark,
        AvoidStingray,
        UnderPentapus,
        AvoidWhale,
        AerialWaveCatch,
        DiveWaveCatch,
        AerialWaveDrop,
        SpiritScoreTotal,
        SpiritScoreChain,
        SpiritChainCount
    }

    public enum ActionType
    {
        Jump,
        JumpEnd,
        GlideStart,
        GlideEnd,
        DiveStart,
        DiveEnd,
        SailWave,
        Sink
    }

    public enum Languages
    {
        English,
        Russian,
        German,
        Spanish,
        Portugese,
        French,
        Italian,
        TraditionalChinese,
        SimplifiedChinese,
        Korean,
        Japanese
    }

    public enum PoolableType
    {
        None,
        Keyed
    }

    public enum ThemeableTag
    {
        None,
        MountainCap
    }

    public enum VelocityMode
    {
        None,
        WorldRelative
    }

    public enum IntervalType
    {
        Time,
        Space
    }

    public enum BlockState
    {
        Unchecked,
        Blocking,
        Unblocked
    }
}
