/*
 * Defines integer event ids as constants spread over several classes, many of them aliases of one
 * another. Several names resolve to the same number: EventId.OnCleanup, GameEvents.CleanupGame and
 * EventNames.Ended are all 11003, so firing any one reaches subscribers to the others. The leading
 * digits group the ids: 11xxx game flow, 20xxx collisions, 30001 collection, 40xxx screen, 50xxx
 * input, 63xxx quests, 70001 world velocity. Because events travel as plain ints, a new constant
 * that reuses a number becomes an alias of the existing one.
 */
namespace WelmeVex.Helpers.Enums
{
    //// Game flow events (11xxx)
    public static class EventId
    {
        public const int OnGameBegan = 11001;
        public const int OnRestart = 11002;
        public const int OnCleanup = 11003;
        public const int OnContinue = 11004;
        public const int OnDeath = 11005;
    }

    public static class GameEvents
    {
        /// <summary>
        /// Respawn is the continue id 11004 and Defeat the death id 11005, shared with
        /// EventId.OnContinue and OnDeath.
        /// </summary>
        public const int CleanupGame = EventId.OnCleanup;
        public const int Respawn = EventId.OnContinue;
        public const int Defeat = EventId.OnDeath;
        public const int CollisionHit = 20001;
    }

    public static class EventTypes
    {
        public const int CloseCall = 20002;
        public const int CollidableAvoided = 20003;
    }

    public static class EventNames
    {
        public const int Played = EventId.OnGameBegan;
        public const int Retried = EventId.OnRestart;
        public const int Ended = EventId.OnCleanup;
        public const int Died = EventId.OnDeath;
        /// <summary>
        /// 11006 has no EventId alias; it is the only 11xxx id defined outside EventId.
        /// </summary>
        public const int Ended_ScreenShow = 11006;
        public const int CloseCall = EventTypes.CloseCall;
        public const int OrientationChanged = 40001;
        public const int QuestComplete = 63001;
        public const int SpiritPointsEarned = 63002;
    }

    public static class EventType
    {
        public const int CollectableCollected = 30001;
        /// <summary>
        /// ScreenAspectUpdated is 40001 through OrientationChanged, the same id
        /// Events.AspectChanged uses.
        /// </summary>
        public const int ScreenAspectUpdated = EventNames.OrientationChanged;
        public const int ChangeResolution = 40002;
        public const int CaptureScreenshot = 40003;
        public const int ButtonPressed = 50001;
        public const int WorldVelocityUpdated = 70001;

        public static class Game
        {
            /// <summary>
            /// ButtonClick is 50001, the same id as ButtonPressed.
            /// </summary>
            public const int ButtonClick = ButtonPressed;
        }

        public static class Touch
        {
            public const int TouchStart = 50011;
            public const int TouchTap = 50012;
            public const int TouchMove = 50013;
            public const int TouchZoom = 50014;
            public const int TouchEnd = 50015;
            public const int TapHold = 50016;

            public static class UI
            {
                public const int ButtonSubmit = 50021;
                public const int DevButtonTitle = 50022;
                public const int DevButtonRespawn = 50023;
                public const int DevButtonLogs = 50024;
                public const int ButtonCancel = 50025;
                /// <summary>
                /// DevButtonShare is 40003 (CaptureScreenshot), not a 5002x id like its siblings,
                /// so pressing it and capturing a screenshot fire the same event.
                /// </summary>
                public const int DevButtonShare = CaptureScreenshot;
            }
        }
    }
}
