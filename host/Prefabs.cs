/*
 * Builds one template GameObject per pool key and registers each with Resources under "Prefabs"
 * through Prefab, which parents it to the static holder. Build creates and deactivates that holder
 * first, because Prefab reads it. Calling Build again replaces the holder field and builds a
 * second set. Three helpers add the shared parts: Hazard gives a trigger Collider, a close-call
 * Collidable, a Moveable and a MeshRenderer; Collectable gives a trigger Collider, a Collidable of
 * type None, a rewarding Collectable and a Moveable; Scenery gives a renderer, a Themeable, a
 * scale range and an optional cap child. Build then adds each key's own component and fills it
 * through Set.
 */
using System;
using UnityEngine;
using WelmeVex.Components;
using WelmeVex.Components.Animators;
using WelmeVex.Components.Audio;
using WelmeVex.Components.Characters;
using WelmeVex.Components.Pooling;
using WelmeVex.Components.UI;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Host
{
    /// <summary>
    /// The prefabs for every pool key the game asks for, built under an inactive holder (so
    /// they never wake) and registered under Resources "Prefabs" for ComponentManager.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Each constant is both the GameObject name passed to Prefab and, for most prefabs, the
        /// UniqueKey set on its component, so changing one value changes both.
        /// </summary>
        public const string Sound = "sound", WaveSound = "wavesound", RewardText = "rewardtext", Arc = "arc";
        public const string Splash = "splash", Ripple = "ripple", Crash = "crash", Hit = "hit", Collect = "collect";
        public const string Bomb = "bomb", Iceberg = "iceberg", Pentapus = "pentapus", Stingray = "stingray", Fish = "fish", Bird = "bird";
        public const string Mountain = "mountain", BackMountain = "backmountain", Island = "island", Cloud = "cloud";

        /// <summary>
        /// Null until Build runs; Prefab parents every object to it, so Prefab must not be called
        /// first.
        /// </summary>
        static Transform holder;

        public static void Build(Settings settings)
        {
            holder = new GameObject("Prefabs").transform;
            // Deactivated before any child exists, so no later AddComponent in Build finds its
            // object active in the hierarchy.
            holder.gameObject.SetActive(false);

            foreach (var key in new[] { Sound, WaveSound })
            {
                var go = Prefab(key, Vector3.one);
                var source = go.AddComponent<AudioSource>();
                go.AddComponent<Sound>().UniqueKey = key;
                // Only WaveSound gets a clip and looping; the plain Sound prefab keeps an
                // AudioSource with no clip.
                if (key != WaveSound) continue;
                source.clip = settings.WaveSound;
                source.loop = true;
            }

            foreach (var key in new[] { Splash, Ripple, Crash, Hit, Collect })
            {
                var go = Prefab(key, Vector3.one);
                go.AddComponent<ParticleSystem>().duration = 0.8f;
                go.AddComponent<ParticleAnimator>().UniqueKey = key;
            }

            var reward = Prefab(RewardText, Vector3.one);
            Set(reward.AddComponent<Components.UI.RewardText>(), r =>
            {
                r.UniqueKey = RewardText;
                r.TextMesh = reward.AddComponent<TextMesh>();
                r.OffsetPosition = new Vector3(0f, 10f, 0f);
                r.Duration = 1.2f;
            });

            var arc = Prefab(Arc, Vector3.one);
            var arcRenderer = arc.AddComponent<MeshRenderer>();
            arcRenderer.sharedMaterial = Settings.Material("WelmeVex/Flat", "lightning", Color.white);
            Set(arc.AddComponent<LightningArc>(), a => { a.UniqueKey = Arc; a.Renderer = arcRenderer; });

            // Bomb is the only hazard with a close-call trigger position of -8; Iceberg, Pentapus
            // and Stingray use -10, and all four use a close-call distance of 8.
            var bomb = Hazard(Bomb, new Vector3(5f, 5f, 5f), CollidableType.Bomb, 8f, -8f, fireAvoided: true);
            Set(bomb.AddComponent<Components.Characters.Bomb>(), b =>
            {
                b.UniqueKey = Bomb;
                b.Animator = bomb.AddComponent<Animator>();
                b.AudioGroup = settings.WorldGroup;
                b.AttackSound = settings.BombBlast;
            });

            // Iceberg alone has fireAvoided false and a collider center lifted 0.5 on local y;
            // with Hazard's default it keeps Moveable velocity 0, against -20 for Pentapus and -8
            // for Stingray.
            var iceberg = Hazard(Iceberg, Vector3.one, CollidableType.Iceberg, 8f, -10f, fireAvoided: false, center: new Vector3(0f, 0.5f, 0f));
            Set(iceberg.AddComponent<Components.World.Iceberg>(), i => { i.UniqueKey = Iceberg; i.SinkVelocity = new Vector3(0f, -4f, 0f); });

            var pentapus = Hazard(Pentapus, new Vector3(10f, 8f, 10f), CollidableType.Pentapus, 8f, -10f, fireAvoided: true, velocity: -20f);
            Set(pentapus.AddComponent<Components.Characters.Pentapus>(), p =>
            {
                p.UniqueKey = Pentapus;
                p.Animator = pentapus.AddComponent<Animator>();
                p.AttackSound = settings.PentapusAttack;
                p.AudioGroup = settings.WorldGroup;
            });

            var stingray = Hazard(Stingray, new Vector3(10f, 3f, 8f), CollidableType.Stingray, 8f, -10f, fireAvoided: true, velocity: -8f);
            // The Stingray key is built with the Mantaray component, wired to an attack sound and
            // the world mixer group as Pentapus is.
            Set(stingray.AddComponent<Mantaray>(), m =>
            {
                m.UniqueKey = Stingray;
                m.Animator = stingray.AddComponent<Animator>();
                m.AttackSound = settings.StingrayAttack;
                m.AudioGroup = settings.WorldGroup;
            });

            // Fish gets only a KeyedPoolable for its key, while Bird below gets its own Bird
            // component with flight limits; both get reward 10 from Collectable.
            var fish = Collectable(Fish, new Vector3(4f, 3f, 4f), CollectableType.Fish, settings.FishCollect, settings);
            fish.AddComponent<KeyedPoolable>().UniqueKey = Fish;

            var bird = Collectable(Bird, new Vector3(4f, 3f, 4f), CollectableType.Bird, settings.BirdCollect, settings);
            Set(bird.AddComponent<Components.Characters.Bird>(), b =>
            {
                b.UniqueKey = Bird;
                b.Animator = bird.AddComponent<Animator>();
                b.Lookahead = 25f;
                // Velocity, angle and angle-velocity limits are symmetric around zero: ±25, ±30
                // and ±25.
                b.MaxVelocity = 25f; b.MinVelocity = -25f;
                b.ClimbAccelerationFactor = 10f; b.MinClimbAcceleration = 20f; b.MaxClimbAcceleration = 80f;
                b.ClimbDecceleration = -40f; b.DiveAcceleration = -15f;
                b.MaxAngle = 30f; b.MinAngle = -30f; b.MaxAngleVelocity = 25f; b.MinAngleVelocity = -25f; b.RotationSpeed = 90f;
            });

            // Each scenery prefab starts at its minimum scale; Mountain and BackMountain get a cap
            // and Island and Cloud do not, and velocity factors run from 0.15 for BackMountain to
            // 0.9 for Island.
            Scenery(Mountain, new Vector3(40f, 30f, 30f), new Vector3(90f, 70f, 60f), 0.35f, cap: true);
            Scenery(BackMountain, new Vector3(80f, 60f, 40f), new Vector3(160f, 120f, 80f), 0.15f, cap: true);
            Scenery(Island, new Vector3(20f, 6f, 20f), new Vector3(50f, 12f, 40f), 0.9f, cap: false);
            Scenery(Cloud, new Vector3(30f, 8f, 10f), new Vector3(60f, 16f, 20f), 0.2f, cap: false);
        }

        // Sets a new component's fields where it is added.
        internal static T Set<T>(T component, Action<T> set)
        {
            set(component);
            return component;
        }

        /// <summary>
        /// Creates the object, parents it under holder keeping local values (so the given scale
        /// becomes its localScale), and registers it before any component is added; callers add
        /// everything else.
        /// </summary>
        static GameObject Prefab(string name, Vector3 scale)
        {
            var go = new GameObject(name);
            go.transform.SetParent(holder, false);
            go.transform.localScale = scale;
            Resources.Register("Prefabs", go);
            return go;
        }

        static GameObject Hazard(string name, Vector3 scale, CollidableType type, float closeCall, float trigger, bool fireAvoided, float velocity = 0f, Vector3 center = default(Vector3))
        {
            var go = Prefab(name, scale);
            var collider = go.AddComponent<Collider>();
            // Every hazard collider is a trigger; center defaults to the zero vector, so only
            // Iceberg's is offset.
            collider.isTrigger = true;
            collider.center = center;
            Set(go.AddComponent<Collidable>(), c =>
            {
                c.CollidableType = type;
                c.CheckCloseCall = true;
                c.CloseCallDistance = closeCall;
                c.CloseCallTriggerPosition = trigger;
                c.FireAvoided = fireAvoided;
            });
            // WorldVelocityFactor is 1 for every hazard; Velocity is the caller's value, 0 unless
            // given.
            Set(go.AddComponent<Moveable>(), m => { m.WorldVelocityFactor = 1f; m.Velocity = velocity; });
            go.AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject Collectable(string name, Vector3 scale, CollectableType type, AudioClip sound, Settings settings)
        {
            var go = Prefab(name, scale);
            go.AddComponent<Collider>().isTrigger = true;
            go.AddComponent<Collidable>().CollidableType = CollidableType.None;
            Set(go.AddComponent<Components.Characters.Collectable>(), c =>
            {
                c.CollectableType = type;
                c.Reward = 10;
                // Speed and reward text depend on the type: Fish gets 4 and "+FISH", any other
                // type 6 and "+BIRD".
                c.Speed = type == CollectableType.Fish ? 4f : 6f;
                c.RewardText = type == CollectableType.Fish ? "+FISH" : "+BIRD";
                // ParticleKey and TextKey name the Collect and RewardText prefabs, which Build
                // registers before any collectable.
                c.ParticleKey = Collect;
                c.TextKey = RewardText;
                c.Sound = sound;
                c.AudioGroup = settings.WorldGroup;
            });
            go.AddComponent<Moveable>().WorldVelocityFactor = 1f;
            return go;
        }

        static void Scenery(string name, Vector3 minScale, Vector3 maxScale, float velocityFactor, bool cap)
        {
            var go = Prefab(name, minScale);
            var renderer = go.AddComponent<MeshRenderer>();
            // Only Cloud gets the "Sky" theme; Island gets "Mountain" along with the mountains.
            go.AddComponent<Themeable>().ThemeKey = name == Cloud ? "Sky" : "Mountain";
            Set(go.AddComponent<Components.World.Mountain>(), m =>
            {
                m.UniqueKey = name;
                m.Renderer = renderer;
                m.MinScale = minScale;
                m.MaxScale = maxScale;
            });
            go.AddComponent<Moveable>().WorldVelocityFactor = velocityFactor;
            if (!cap) return;
            var top = new GameObject("cap");
            top.transform.SetParent(go.transform, false);
            // The cap sits 0.4 of the parent's local height up and takes 0.4×0.2×0.4 of its scale:
            // on a Mountain at its minimum (40,30,30) that is 12 units up and 16×6×12 in size.
            top.transform.localPosition = new Vector3(0f, 0.4f, 0f);
            top.transform.localScale = new Vector3(0.4f, 0.2f, 0.4f);
            top.AddComponent<MeshRenderer>();
            // The cap has its own Themeable with key "Cap" and tag MountainCap but no Moveable; as
            // a child it follows the parent's transform.
            Set(top.AddComponent<Themeable>(), t => { t.ThemeKey = "Cap"; t.Tag = ThemeableTag.MountainCap; });
        }
    }
}
