/*
 * Collects the game's fixed values in nested static classes grouped by area: resource paths,
 * geometry, ad and social settings, colors, UI timings and thresholds, anchors, cached coroutine
 * waits, camera zoom, input names, storage keys and text fragments. Most members are const or
 * static readonly and are computed once. MaxProgress, RetinaDPI and MaxDimension are plain static
 * fields, so any code can change them at runtime. Inside Constants, the nested Input and Camera
 * classes hide UnityEngine.Input and UnityEngine.Camera. RateVersion is derived lazily from
 * Application.version on first read.
 */
using System;
using UnityEngine;

#pragma warning disable 162

namespace WelmeVex.Helpers
{
    public static class Constants
    {
        public static class Directory
        {
            public const string Prefabs = "Prefabs";
            /// <summary>
            /// Lightmap is LightmapAsset without the Assets/Resources/ prefix and the .exr
            /// extension, which is the form Resources.Load expects. Both take two string.Format
            /// arguments separated by a space.
            /// </summary>
            public const string Lightmap = "Lightmaps/{0} {1}";
            public const string LightmapAsset = "Assets/Resources/Lightmaps/{0} {1}.exr";
            public readonly static string[] LightmapSource = new[]
            {
                "Assets/Scenes/Home/Lightmap-0_comp_light.exr",
                "Assets/Scenes/Home/Lightmap-1_comp_light.exr",
                "Assets/Scenes/Home/Lightmap-2_comp_light.exr",
                "Assets/Scenes/Home/Lightmap-3_comp_light.exr"
            };
        }

        public static class Characters
        {
            /// <summary>
            /// The order puts opposites at mirrored indices: 0 and 3 are forward and back, and 1
            /// and 2 are left and right.
            /// </summary>
            public static readonly Vector3[] Directions = { Vector3.forward, Vector3.left, Vector3.right, Vector3.back };
        }

        public static class Level
        {
            public const float ExtendScale = 0.1f;
            /// <summary>
            /// Half of ExtendScale, that is 0.05.
            /// </summary>
            public const float ExtendPosition = ExtendScale / 2f;
            public static readonly Vector3 TopQuadPosition = Vector3.zero;
            public static readonly Vector3 LeftQuadPosition = new Vector3(0, -0.5f, -0.5f);
            public static readonly Vector3 RightQuadPosition = new Vector3(0.5f, -0.5f, 0f);
            public const int BaseSearchDepth = 4;
        }

        public static class Ads
        {
            /// <summary>
            /// The TimeSpan arguments are days, hours, minutes and seconds, so this is one hour.
            /// </summary>
            public static readonly TimeSpan AdInterval = new TimeSpan(0, 1, 0, 0);
            public const string iOSGameId = "YOUR_IOS_GAME_ID"; 
            public const string AndroidGameId = "YOUR_ANDROID_GAME_ID";
            /// <summary>
            /// 5 * 60 gives 300.
            /// </summary>
            public const float PlayTimeBeforeAd = 5 * 60;
            public const string iOSSuperSonicApplicationKey = "YOUR_IOS_SUPERSONIC_APP_KEY";
            public const string AndroidSuperSonicApplicationKey = "YOUR_ANDROID_SUPERSONIC_APP_KEY";
            public const string DemoSuperSonicApplicationKey = "demoUserUnity";
        }

        public static class Social
        {
            public const string iOSDistanceLeaderboardId = "WelmeVex.DistanceSailed";
            public const string iOSScoreLeaderboardId = "WelmeVex.TopScores";
            public const string DefaultLeaderboardId = "Leaderboard01";
            public const string iOSRateUrl = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";
            public const string AndroidRateUrl = "market://details?id=YOUR_PACKAGE_NAME";
            public const string iOSFacebookPageUrl = "fb://profile/YOUR_PAGE_ID";
            public const string AndroidFacebookPageUrl = "fb://facewebmodal/f?href=https%3A%2F%2Fwww.facebook.com%2FYOUR_PAGE_NAME%2F";
            public static readonly Uri FacebookAppLinkUri = new Uri("http://game.example/download"); // link triggered after the user sees the app install ad
            public static readonly Uri FacebookImageUri = new Uri("http://game.example/public/assets/facebook_invite.png"); // image that appears in the share panel

            /// <summary>
            /// The TimeSpan arguments are hours, minutes and seconds, so this is 15 minutes.
            /// </summary>
            public static readonly TimeSpan LeaderboardReloadInterval = new TimeSpan(0, 15, 0);
            public const string Character = "character";
            public const string Score = "score";
            public const string Ellipsis = "...";
            public const int MaxPlayerNameLength = 10;
            public const int GhostShowScoreDifference = 10;
            public const float SocialInitTimeout = 10f;
            public const int PlayCountBeforeRate = 30;
            public const int MinLevelBeforeShare = 20;
            public const int LosingStreakBeforeShare = 10;
            public const int LevelsBeforeShare = 10;

            private static int _rateVersion;
            public static int RateVersion
            {
                get
                {
                    if (_rateVersion == 0)
                    {
                        // The dots are stripped and the rest parsed as one integer, so a version
                        // of "1.2.3" gives 123. Int32.Parse throws unless only digits remain. Zero
                        // marks "not yet computed", so a version that parses to 0 is parsed again
                        // on every read.
                        _rateVersion = Int32.Parse(Application.version.Replace(".", string.Empty));
                    }

                    return _rateVersion;
                }
            }
        }

        public static class Colors
        {
            public static readonly Color ClearWhite = new Color(1, 1, 1, 0);
            public static readonly Color SemiWhite = new Color(1, 1, 1, 0.5f);
            public static readonly Color ClearRed = new Color(1, 0, 0, 0);
            public static readonly Color PathGizmoGreen = new Color(0, 1f, 0f, 0.7f);
            public static readonly Color PathGizmoPurple = new Color(1f, 0f, 1f, 0.7f);
            public static readonly Color PathGizmoBlue = new Color(0f, 0f, 1f, 0.7f);
            public static readonly Color PathGizmoYellow = new Color(1f, 0.9f, 0f, 0.7f);
            public static readonly Color PathGizmoRed = new Color(1f, 0f, 0f, 0.7f);
            public static readonly Color PathGizmoTeal = new Color(0f, 0.5f, 1f, 0.7f);
        }

        public static class UI
        {
            /// <summary>
            /// A compile-time false, so branches that test it can never run unless the value is
            /// changed here.
            /// </summary>
            public const bool TapToMove = false;
            public const float SwipeDistanceInch = 0.15f;
            public const float MaxTapDuration = 0.25f;
            public const float HoldMinimumDuration = 0.3f;
            public const float MaxSwipeDuration = 0.5f;
            /// <summary>
            /// DefaultSkillSwipeDistance (30) is twice this default.
            /// </summary>
            public const float DefaultSwipeDistance = 15f;
            public const float DefaultSkillSwipeDistance = 30f;
            /// <summary>
            /// Approximately 16:9, and PortraitAspect is exactly 9/16 = 0.5625.
            /// NarrowLandscapeAspect is about 4:3 and NarrowPortraitAspect about 2/3.
            /// </summary>
            public const float LandscapeAspect = 1.77778f;
            public const float PortraitAspect = 9f / 16f;
            public const float NarrowLandscapeAspect = 1.33333f;
            public const float NarrowPortraitAspect = 0.66666f;
            /// <summary>
            /// The four boundaries, 45, 135, 225 and 315 degrees, split the circle into 90-degree
            /// sectors centred on the axes.
            /// </summary>
            public const float SwipeAngleQuad1 = 45f;
            public const float SwipeAngleQuad2 = 45f + 90f;
            public const float SwipeAngleQuad3 = 45f + 180f;
            public const float SwipeAngleQuad4 = 45f + 270f;
            public const float CharacterSelectSwipeFactor = 0.005f;
            public const float CharacterSelectSpeedCap = 10f;
            public const float CharacterSelectSnapSpeed = 4f;
            public const float CharacterSelectSnapDuration = 0.2f;
            public const float CharacterSelectDeceleration = 20f;
            public const float FadeDuration = 0.5f;
            public const float FlashDuration = 0.1f;
            public const float AnimationDuration = 0.25f;
            public const float TileAngle = 68f;
            /// <summary>
            /// The angle is converted from degrees to radians (68 / 360 * 2π), so this holds
            /// tan(68°), about 2.475.
            /// </summary>
            public static readonly float TileAngleRatio = Mathf.Tan(TileAngle / 360f * 2f * Mathf.PI);
            /// <summary>
            /// Also used as a far-away position, like PooledPosition below, which lies 5000 units
            /// along z.
            /// </summary>
            public static readonly Vector2 Offscreen = new Vector2(5000f, 5000f);
            public static float MaxProgress = 1f;
            public static int RetinaDPI = 326;
            public static int MaxDimension = 1920;
        }

        public static class Poolable
        {
            public static readonly Vector3 PooledPosition = new Vector3(0f, 0f, 5000f);
        }

        public static class Anchor
        {
            /// <summary>
            /// On-screen anchors use components between 0 and 1. The Off entries use values such as
            /// 4 and -2, which lie outside that range.
            /// </summary>
            public static readonly Vector2 Center = new Vector2(0.5f, 0.5f);
            public static readonly Vector2 Left = new Vector2(0f, 0.5f);
            public static readonly Vector2 Right = new Vector2(1f, 0.5f);
            public static readonly Vector2 Top = new Vector2(0.5f, 1f);
            public static readonly Vector2 Bottom = new Vector2(0.5f, 0f);
            public static readonly Vector2 TopLeft = new Vector2(0f, 1f);
            public static readonly Vector2 TopRight = new Vector2(1f, 1f);
            public static readonly Vector2 BottomLeft = new Vector2(0f, 0f);
            public static readonly Vector2 BottomRight = new Vector2(1f, 0f);
            public static readonly Vector2 OffTop = new Vector2(0.5f, 4f);
            public static readonly Vector2 OffTopLeft = new Vector2(0f, 4f);
            public static readonly Vector2 OffTopRight = new Vector2(1f, 4f);
            public static readonly Vector2 OffLeft = new Vector2(-2f, 0.5f);
            public static readonly Vector2 OffRight = new Vector2(4f, 0.5f);
            public static readonly Vector2 OffBottom = new Vector2(0.5f, -2f);
            public static readonly Vector2 OffBottomLeft = new Vector2(0f, -2f);
            public static readonly Vector2 OffBottomRight = new Vector2(1f, -2f);
        }

        public static class Wait
        {
            /// <summary>
            /// These are shared static instances, so coroutines that yield them reuse one object
            /// instead of creating a new one each time. WaitForSeconds counts scaled time.
            /// </summary>
            public readonly static WaitForSeconds Twentieth = new WaitForSeconds(0.05f);
            public readonly static WaitForSeconds Tenth = new WaitForSeconds(0.1f);
            public readonly static WaitForSeconds Fifth = new WaitForSeconds(0.2f);
            public readonly static WaitForSeconds Half = new WaitForSeconds(0.5f);
            public readonly static WaitForSeconds One = new WaitForSeconds(1);
            public readonly static WaitForSeconds Two = new WaitForSeconds(2);
            public readonly static WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();
            public readonly static WaitForFixedUpdate FixedUpdate = new WaitForFixedUpdate();
        }

        public static class Planes
        {
            /// <summary>
            /// The horizontal plane y = 0, with its normal pointing up.
            /// </summary>
            public static readonly Plane XZ = new Plane(Vector3.up, Vector3.zero);
        }

        public static class Camera
        {
            /// <summary>
            /// Negative, so GetZoom in the touch handler turns spreading fingers into a positive
            /// zoom delta. ZoomOut (-68) is below ZoomHome (-65), which is below ZoomIn (-40).
            /// </summary>
            public const float TouchZoomFactor = -3f;
            public const float MouseZoomFactor = 2f;
            public const float ScrollWheelZoomFactor = 200f;
            public const float SnapDuration = 0.3f;
            public const float SmoothDuration = 0.7f;
            public const float ZoomOut = -68f;
            public const float ZoomHome = -65f;
            public const float ZoomIn = -40f;
            public const float TiltFactor = 0.85f;
        }

        public static class Input
        {
            /// <summary>
            /// These name axes and buttons configured in Unity's input settings.
            /// </summary>
            public const string MouseScroll = "Mouse ScrollWheel";
            public const string Horizontal = "Horizontal";
            public const string Vertical = "Vertical";
            public const string Menu = "Menu";
            public const string Pause = "Pause";
            public const string Submit = "Submit";
        }

        public static class Layers
        {
            /// <summary>
            /// Unity's built-in UI layer index.
            /// </summary>
            public const int UI = 5;
        }

        public static class MaterialProperties
        {
            /// <summary>
            /// The shader property name for a material's main color.
            /// </summary>
            public const string Color = "_Color";
        }

        public static class ObjectProperties
        {
            public const string ScaleInLightmap = "m_ScaleInLightmap";
        }

        public static class Purchase
        {
            public const string GooglePlayKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
            public const string DefaultPremiumPrice = "$0.99";
            public const string PremiumKey = "galbetropremium";
        }

        public static class Share
        {
            public const string ImageFileName = "/share.png";
            public const string EveryplayFeedPath = "/feed/game";
            public const int MinRateCount = 20;
            public const int RateCount = 10;
            /// <summary>
            /// The pieces end or begin with spaces where they join, so values placed between them
            /// need no padding.
            /// </summary>
            public const string SharePart1 = "I saved ";
            public const string SharePart2 = " #Fenvelia on Level ";
            public const string SharePart3 = " ! www.game.example";
            public const string LevelSharePart1 = "I got to Level ";
        }

        public static class Sound
        {
            public const string MasterVolume = "MasterVolume";
            public const string WorldVolume = "WorldVolume";
            public const string WorldLowpassCutoffFrequency = "WorldLowpassCutoffFrequency";
            /// <summary>
            /// Mixer volumes are in decibels, so -80 is silent and 0 leaves the signal unchanged.
            /// </summary>
            public const float MuteVolume = -80f;
            public const float DefaultVolume = 0f; // default audio mixer volume
        }

        public static class StorageKeys
        {
            /// <summary>
            /// Each value equals its constant's name, so changing a value makes lookups use a
            /// different key from before.
            /// </summary>
            public const string FurthestDistance = "FurthestDistance";
            public const string TopScore = "TopScore";
            public const string Level = "Level";
            public const string QuestProgress1 = "QuestProgress1";
            public const string QuestProgress2 = "QuestProgress2";
            public const string QuestProgress3 = "QuestProgress3";
            public const string LastAd = "LastAd";
            public const string Sound = "Sound";
            public const string Music = "Music";
            public const string PlayCount = "PlayCount";
            public const string OfferReview = "OfferReview";
            public const string Localization = "Localization";
            public const string WaveTutorialComplete = "WaveTutorialComplete";
            public const string RiseTutorialComplete = "RiseTutorialComplete";
            public const string DiveTutorialComplete = "DiveTutorialComplete";
        }

        public static class Tags
        {
            public const string UIBlock = "UIBlock";
        }

        public static class Text
        {
            public const string QuestionMark = "?";
        }
    }
}
