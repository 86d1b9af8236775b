/*
 * Gathers short aliases for ids in Helpers.Enums and adds its own 6000x ids for locale and
 * authentication. GameOver is the restart id 11002, not the death id 11005.
 */
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Helpers
{
    public static class Events
    {
        public const int GameOver = EventId.OnRestart;
        public const int Collidable = EventTypes.CollidableAvoided;
        public const int Collectable = EventType.CollectableCollected;
        public const int AspectChanged = EventNames.OrientationChanged;
        public const int LocaleChanged = 60001;
        public const int Authenticated = 60002;
        public const int QuestCompleted = EventNames.QuestComplete;
        public const int QuestAction = EventNames.SpiritPointsEarned;
    }
}
