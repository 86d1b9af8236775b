/*
 * Checks the shared helper library one area per test: list and keyed collections, easing and math
 * functions, random helpers, geometry extensions, caches, coroutine waits, an object pool, cached
 * player prefs, screen mapping, data events and a few scene components. Tests that build scene
 * objects or depend on time start with Bare.Reset and advance with Bare.Frames. The expected
 * values fit 60 simulated frames to a second, so 15 frames is 0.25 s and 30 frames is 0.5 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Scripts.WelmeVex.Helpers;
using UnityEngine;
using WelmeVex.Components;
using WelmeVex.Components.Animators;
using WelmeVex.Components.Characters;
using WelmeVex.Components.Managers;
using WelmeVex.Components.Pooling;
using WelmeVex.Components.UI;
using WelmeVex.Components.World;
using WelmeVex.Data.EventData;
using WelmeVex.Helpers;
using Xunit;

namespace WelmeVex.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void ListHelpersAndQListKeepOrderAndRemoveWhatTheyName()
        {
            // A starting capacity of 2 followed by six adds makes the list grow past its initial
            // size before any order is checked.
            var list = new QList<int>(2);
            foreach (var n in new[] { 1, 2, 2, 3, 2, 4 }) list.Add(n);
            list.Insert(0, 5);
            Assert.Equal(new[] { 5, 1, 2, 2, 3, 2, 4 }, list);
            Assert.Equal(3, list.QCount(n => n == 2));
            // QIndexOf finds the first match. Index 0 holds 5 and index 1 holds 1, so the first 2
            // sits at index 2.
            Assert.Equal(2, list.QIndexOf(2));
            // With a predicate the first value between 2 and 5 exclusive is the 3 at index 4.
            // QFind below returns that value rather than its index.
            Assert.Equal(4, list.QIndexOf(n => n > 2 && n < 5));
            // QLast scans for the final element passing the predicate, which is the trailing 4,
            // not the 3.
            Assert.Equal(4, list.QLast(n => n > 2));
            Assert.Equal(3, list.QFind(n => n > 2 && n < 5));
            Assert.True(list.QAny(n => n == 4) && !list.QAny(n => n == 9) && list.QContains(3));
            var picked = new List<string>();
            list.QSelectTo(picked, n => n.ToString());
            Assert.Equal("5122324", string.Concat(picked));
            var twos = new List<int>();
            list.QAddWhere(twos, n => n == 2);
            Assert.Equal(new[] { 2, 2, 2 }, twos);

            // Only the last 2, at index 5, is expected to go. The two earlier 2s stay in place.
            list.QRemoveReverse(2);
            Assert.Equal(new[] { 5, 1, 2, 2, 3, 4 }, list);
            list.QRemoveAll(n => n == 2);
            list.QRemove(5);
            Assert.Equal(new[] { 1, 3, 4 }, list);
            // Dropping the trailing 4 leaves {1, 3}. Remove(1) then reports success and leaves
            // {3}, while Remove(9) reports failure.
            list.QRemoveLast();
            Assert.True(list.Remove(1) && !list.Remove(9));
            var copy = new int[2];
            // Copying starts at destination index 1, so copy[0] keeps its default 0 and the single
            // remaining 3 lands in copy[1].
            list.CopyTo(copy, 1);
            Assert.Equal(new[] { 0, 3 }, copy);
            Assert.Equal(3, list.QFirst());
            list.Clear();
            // On an empty list QLast returns the element default, 0, instead of throwing.
            Assert.Equal(0, list.QLast());
            Assert.Empty(list);
            // A capacity of 0 must still accept an add through the collection initializer.
            var grown = new QList<int>(0) { 7 };
            Assert.Equal(new[] { 7 }, grown);

            var deck = new List<int> { 0, 1, 2, 3, 4, 5 };
            // The expected order is fixed, so DeckShuffle is deterministic for this input: only
            // positions 1 and 4 change places.
            Assert.Equal(new[] { 0, 4, 2, 3, 1, 5 }, deck.DeckShuffle());
            var points = new List<Vector3> { Vector3.up, Vector3.right };
            Assert.True(points.QVectorContains(Vector3.right));
            points.QVectorRemove(Vector3.up);
            Assert.Equal(new[] { Vector3.right }, points);

            // The same seed must give the same permutation. Sorting a copy then proves no element
            // was lost or duplicated.
            var a = new List<int> { 1, 2, 3, 4, 5, 6, 7 }.Shuffle(42);
            var b = new List<int> { 1, 2, 3, 4, 5, 6, 7 }.Shuffle(42);
            Assert.Equal(a, b);
            var sorted = new List<int>(a);
            sorted.Sort();
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, sorted);
            var pair = new List<string> { "x", "y" };
            // Random with an excluded value can only return "y" from a two-item list, and 20 draws
            // give that a chance to fail.
            for (int i = 0; i < 20; i++) Assert.Equal("y", pair.Random("x"));
        }

        [Fact]
        public void KeyListFindsKeysThroughItsComparer()
        {
            // The ignore-case comparer makes "a" and "A" the same key, so the second assignment
            // overwrites the first.
            var keys = new KeyList<string, int>(2, StringComparer.OrdinalIgnoreCase);
            keys["a"] = 1;
            keys["A"] = 2;
            keys.Add("b", 3);
            Assert.Equal(2, keys["a"]);
            // "B" removes the entry stored as "b". Reading a missing key then yields 0, the value
            // default, rather than throwing.
            keys.Remove("B");
            Assert.Equal(0, keys["b"]);
            Assert.Equal(2, keys["A"]);
        }

        [Fact]
        public void EasingLerpAndQuadraticGiveTheirCurves()
        {
            // The curves fit t squared: EaseIn at 0.5 gives 0.25 × 10 = 2.5, and EaseOut gives (1
            // − 0.25) × 10 = 7.5.
            Assert.Equal(2.5f, MathfExtensions.EaseIn(0f, 10f, 0.5f), 4);
            Assert.Equal(7.5f, MathfExtensions.EaseOut(0f, 10f, 0.5f), 4);
            // t outside 0..1 is clamped: 2 gives the end value 10 and −1 gives the start value 0.
            Assert.Equal(10f, MathfExtensions.EaseIn(0f, 10f, 2f), 4);
            Assert.Equal(0f, MathfExtensions.EaseOut(0f, 10f, -1f), 4);
            // EaseInOut eases in over the first half: 2 × 0.25² = 0.125 of the range, or 1.25. The
            // second half mirrors it, so 0.75 gives 8.75.
            Assert.Equal(1.25f, MathfExtensions.EaseInOut(0f, 10f, 0.25f), 4);
            Assert.Equal(8.75f, MathfExtensions.EaseInOut(0f, 10f, 0.75f), 4);
            // EaseOutIn starts with ease-out: 0.5 × (1 − (1 − 2 × 0.25)²) = 0.375 of the range, or
            // 3.75.
            Assert.Equal(3.75f, MathfExtensions.EaseOutIn(0f, 10f, 0.25f), 4);
            // With the extra 0.25 argument, t = 0.625 yields the value that plain EaseInOut gives
            // at 0.75. With 0.75 as the extra argument, EaseOutIn still ends at 10 when t = 1.
            Assert.Equal(8.75f, MathfExtensions.EaseInOut(0f, 10f, 0.625f, 0.25f), 4);
            Assert.Equal(10f, MathfExtensions.EaseOutIn(0f, 10f, 1f, 0.75f), 4);
            // Vector overloads apply the curve per component: 0.25 × (10, 0, 30) = (2.5, 0, 7.5).
            Assert.Equal(new Vector3(2.5f, 0f, 7.5f), MathfExtensions.EaseIn(Vector3.zero, new Vector3(10f, 0f, 30f), 0.5f));
            Assert.Equal(new Vector2(5f, 10f), MathfExtensions.EaseInOut(Vector2.zero, new Vector2(10f, 20f), 0.5f));

            // 15 lies halfway between 10 and 20, so the result is halfway from 0 to 10, which is
            // 5.
            Assert.Equal(5f, MathfExtensions.LerpBetween(0f, 10f, 15f, 10f, 20f), 4);
            // The three-point form maps t 0..0.5 onto 0..10 and 0.5..1 onto 10..30. So 0.25 gives
            // 5, 0.75 gives 20, and 2 clamps to 30.
            Assert.Equal(5f, MathfExtensions.LerpBetween(0f, 10f, 30f, 0.25f), 4);
            Assert.Equal(20f, MathfExtensions.LerpBetween(0f, 10f, 30f, 0.75f), 4);
            Assert.Equal(30f, MathfExtensions.LerpBetween(0f, 10f, 30f, 2f), 4);

            // x² − 4 = 0 has roots ±2, and the positive root is expected.
            Assert.Equal(2f, MathfExtensions.SolveQuadratic(1f, 0f, -4f), 4);
            // With −10 as gravity and 10 as upward speed, height 10t − 5t² returns to 0 at t = 2.
            Assert.Equal(2f, MathfExtensions.SolveFlightTime(-10f, 10f, 0f), 4);
            // Step moves toward the target by at most the given amount: 0 becomes 0.3, 0.9 stops
            // at 1 without overshooting, and a descending 1 becomes 0.7.
            Assert.Equal(0.3f, MathfExtensions.Step(0f, 1f, 0.3f), 4);
            Assert.Equal(1f, MathfExtensions.Step(0.9f, 1f, 0.3f), 4);
            Assert.Equal(0.7f, MathfExtensions.Step(1f, 0f, 0.3f), 4);
            // 630 − 720 = −90 is expected, not the 0..360 form, which would be 270.
            Assert.Equal(-90f, MathfExtensions.DenormalizeAngle(630f), 4);
            Assert.Equal(-1f, (-3f).Normalize());
        }

        [Fact]
        public void RandomHelpersStayInRangeAndUniqueRandomRepeatsNoneInAPass()
        {
            // A fixed seed makes the draws repeatable across runs.
            UnityEngine.Random.seed = 3;
            for (int i = 0; i < 50; i++)
            {
                // Below(3) yields 0..2 and Between(5, 8) yields 5..7, so the upper bound is
                // exclusive for both.
                Assert.InRange(RandomExtensions.Below(3), 0, 2);
                Assert.InRange(RandomExtensions.Between(5, 8), 5, 7);
            }
            // A second pass of seven draws must again cover 0..6 exactly once, so UniqueRandom
            // starts over after using up all values.
            for (int pass = 0; pass < 2; pass++)
            {
                var seen = new List<int>();
                for (int i = 0; i < 7; i++) seen.Add(RandomExtensions.UniqueRandom(7));
                seen.Sort();
                Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, seen);
            }
        }

        [Fact]
        public void RectTransformVectorAndQuaternionHelpers()
        {
            // The inner rect spans y 1..10 and touches the outer edge, which still counts as
            // inside. At height 9.5 it reaches 10.5 and falls outside.
            Assert.True(new Rect(0f, 0f, 10f, 10f).Contains(new Rect(1f, 1f, 2f, 9f)));
            Assert.False(new Rect(0f, 0f, 10f, 10f).Contains(new Rect(1f, 1f, 2f, 9.5f)));

            Bare.Reset();
            var box = new GameObject("Box").transform;
            // At the origin with scale 10 the box spans −5..5 on x and y.
            box.localScale = new Vector3(10f, 10f, 1f);
            var item = new GameObject("Item").transform;
            // At (3, −3) with scale 2 the item spans x 2..4 and y −4..−2, which lies inside the
            // box. Its z of 5 plays no part.
            item.position = new Vector3(3f, -3f, 5f);
            item.localScale = new Vector3(2f, 2f, 1f);
            Assert.True(box.Contains(item) && item.ContainedIn(box));
            // Centred at x 4.5 the item reaches x 5.5, past the box edge at 5, so both directions
            // of the check fail.
            item.position = new Vector3(4.5f, 0f, 0f);
            Assert.False(box.Contains(item) || item.ContainedIn(box));
            // GetRect gives the lower-left corner and size: 4.5 − 1 = 3.5 and 0 − 1 = −1, with
            // width and height both 2.
            Assert.Equal(new Rect(3.5f, -1f, 2f, 2f), item.GetRect());

            Assert.Equal(0f, Vector2.right.GetAngle(), 3);
            Assert.Equal(90f, Vector2.up.GetAngle(), 3);
            Assert.Equal(180f, new Vector2(-1f, 0f).GetAngle(), 3);
            // Angles run counterclockwise from +x in 0..360, so straight down is 270 rather than
            // −90.
            Assert.Equal(270f, new Vector2(0f, -1f).GetAngle(), 3);
            Assert.Equal(new Vector3(1f, 2f, 3f), new Vector2(1f, 2f).ToVector3(3f));
            Assert.Equal(new Vector2(1f, 5f), new Vector2(1f, 2f).Y(5f));

            var data = Quaternion.Euler(10f, 20f, 30f).ToVectorData();
            Assert.Equal(20f, data.y, 2);
            var turned = Quaternion.Euler(0f, 45f, 0f);
            // An up normal leaves the rotation unchanged. The tilted normal (2, 5, 0) is expected
            // to turn the 45 degree yaw into 90.
            Assert.Equal(turned, QuaternionExtensions.CalcCartesianRotation(Vector3.up, turned));
            Assert.Equal(90f, QuaternionExtensions.CalcCartesianRotation(new Vector3(2f, 5f, 0f), turned).eulerAngles.y, 2);
        }

        [Fact]
        public void NumberCacheAndInRangeComparer()
        {
            Assert.Equal("12", NumberCache.Get(12));
            Assert.Equal("3", NumberCache.Get(3));
            // Repeated lookups must return the very same string instance.
            Assert.Same(NumberCache.Get(12), NumberCache.Get(12));

            var ranges = new List<Vector2> { new Vector2(2f, 0f), new Vector2(1f, 1f), new Vector2(1f, 3f) };
            // The expected order sorts by x ascending and, for equal x, by y descending, which
            // puts (1, 3) before (1, 1).
            ranges.Sort(new InRangeComparer());
            Assert.Equal(new[] { new Vector2(1f, 3f), new Vector2(1f, 1f), new Vector2(2f, 0f) }, ranges);
            Assert.Equal(0, new InRangeComparer().Compare(ranges[0], ranges[0]));
        }

        [Fact]
        public void RealTimeWaitIgnoresTimeScale()
        {
            Bare.Reset();
            var host = Bare.Add<ComponentManager>("ComponentManager");
            bool done = false;
            // Then only sets done after the RealTime.Wait enumerator has run to its end.
            host.StartCoroutine(Then(RealTime.Wait(0.5f), () => done = true));
            // At 0.1 scale, game time would reach only 0.055 s after 33 frames. Unscaled, 27
            // frames is 0.45 s, short of 0.5, and 33 frames is 0.55 s.
            Time.timeScale = 0.1f;
            Bare.Frames(27);
            Assert.False(done);
            Bare.Frames(6);
            Assert.True(done);
        }

        /// <summary>
        /// Chains an action after a nested coroutine, which runs to completion first because it is
        /// yielded.
        /// </summary>
        static IEnumerator Then(IEnumerator first, Action then)
        {
            yield return first;
            then();
        }

        [Fact]
        public void ObjectPoolReturnsPushedObjectsBeforeCreating()
        {
            var pool = ObjectPool<StringBuilder>.Instance;
            Assert.Same(pool, ObjectPool<StringBuilder>.Instance);
            // With the pool empty, Pop calls the factory. With a null factory it returns null.
            var made = pool.Pop(() => new StringBuilder("new"));
            Assert.Equal("new", made.ToString());
            Assert.Null(pool.Pop(null));
            pool.Push(made);
            // A pushed object is handed back ahead of the factory.
            Assert.Same(made, pool.Pop(() => new StringBuilder()));
        }

        [Fact]
        public void CachedPrefsKeepValuesUntilFlushWithLongsAsStrings()
        {
            Bare.Reset();
            // Unset prefs read as defaults: level 1, sound on, and a zero-tick date.
            Assert.Equal(1, LocalDataHelper.Level);
            Assert.True(LocalDataHelper.Sound);
            Assert.Equal(new DateTime(0), LocalDataHelper.LastAd);

            var ad = new DateTime(2020, 5, 6, 7, 8, 9);
            LocalDataHelper.TopScore = 50;
            LocalDataHelper.LastAd = ad;
            LocalDataHelper.Sound = false;
            LocalDataHelper.QuestProgress1 = 0.5f;
            Assert.Equal(50, LocalDataHelper.TopScore);
            // Setters only change the cache, and nothing reaches PlayerPrefs until Flush.
            Assert.False(PlayerPrefs.HasKey("TopScore"));

            CachedPlayerPrefs.Flush();
            Assert.Equal(50, PlayerPrefs.GetInt("TopScore"));
            // The date is stored as its tick count in string form, and the bool as int 0 for
            // false.
            Assert.Equal(ad.Ticks.ToString(), PlayerPrefs.GetString("LastAd"));
            Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1));

            // After the statics reset, each value must come back from PlayerPrefs. The float 0.5
            // survives too.
            Host.Game.ResetStatics();
            Assert.Equal(50, LocalDataHelper.TopScore);
            Assert.Equal(ad, LocalDataHelper.LastAd);
            Assert.False(LocalDataHelper.Sound);
            Assert.Equal(0.5f, LocalDataHelper.QuestProgress1);

            PlayerPrefs.SetString("Stamp", "not a number");
            // A stored string that does not parse as a number falls back to the supplied default.
            Assert.Equal(9L, CachedPlayerPrefs.GetLong("Stamp", 9L));
        }

        [Fact]
        public void UIHelperMapsScreenPointsOntoTheZeroPlane()
        {
            Bare.Reset();
            Screen.SetResolution(1920, 1080, false);
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 0f, -10f);
            // Unity's default 60 degree vertical field of view gives a half height of 10 × tan 30°
            // at distance 10. Multiplying by the 1920/1080 aspect gives the half width.
            float halfWidth = 10f * Mathf.Tan(30f * Mathf.Deg2Rad) * 1920f / 1080f;

            // The screen centre maps to the world origin on the z = 0 plane.
            Assert.Equal(0f, UIHelper.ScreenToZeroPlanePoint(new Vector3(960f, 540f, 0f)).magnitude, 3);
            Assert.Equal(halfWidth, UIHelper.ScreenToZeroPlanePoint(new Vector3(1920f, 540f, 0f)).x, 3);
            Assert.Equal(halfWidth, UIHelper.ScreenPixelsToWorldDistance(960f), 3);
            // Passing −20 doubles the expected distance for the same 960 pixels.
            Assert.Equal(2f * halfWidth, UIHelper.ScreenPixelsToWorldDistance(960f, -20f), 3);
            // The helpers must not move the camera.
            Assert.Equal(-10f, camera.transform.position.z);
            // Fractions scale by 1920 × 1080: 0.5 becomes x 960, 0.25 becomes y 270, and the 0.5
            // size becomes 960 × 540.
            Assert.Equal(new Rect(960f, 270f, 960f, 540f), UIHelper.RelativeRect(0.5f, 0.25f, 0.5f, 0.5f));
            Assert.Equal(480f, UIHelper.RelativeX(0.25f));
        }

        [Fact]
        public void DataEventFiresLateToHandlersAddedAfterACachedFire()
        {
            var dataEvent = new DataEvent { EventName = 7 };
            var got = new List<string>();
            // Handlers receive the event's name as id, which is why the expected entries read "7a"
            // and "7b".
            dataEvent.AddHandler((id, data) => got.Add("first " + id + data));
            // This fire is not cached, so it is never replayed to the handler added next.
            dataEvent.Fire("a", false);
            dataEvent.AddHandler((id, data) => got.Add("second " + data));
            // The cached fire reaches both handlers and is kept, so the handler added afterward is
            // called at once with "b".
            dataEvent.Fire("b", true);
            dataEvent.AddHandler((id, data) => got.Add("late " + data));
            Assert.Equal(new[] { "first 7a", "first 7b", "second b", "late b" }, got);
        }

        [Fact]
        public void OverlayGroupShowsHidesAndFades()
        {
            Bare.Reset();
            var overlay = Bare.Add<OverlayGroup>("Overlay", o => o.gameObject.AddComponent<CanvasGroup>());
            var group = overlay.CanvasGroup;
            overlay.Hide();
            Assert.True(group.alpha == 0f && !group.blocksRaycasts);
            overlay.Show();
            Assert.True(group.alpha == 1f && group.blocksRaycasts);

            // disableBeforeFade stops raycasts before the first frame runs. After 15 frames, 0.25
            // of 0.5 s, alpha is near 0.5.
            overlay.StartCoroutine(overlay.Fade(1f, 0f, 0.5f, disableBeforeFade: true));
            Assert.False(group.blocksRaycasts);
            Bare.Frames(15);
            Assert.InRange(group.alpha, 0.45f, 0.55f);
            Bare.Frames(16);
            // After 31 frames in total the fade has ended at 0, with raycasts still off.
            Assert.True(group.alpha == 0f && !group.blocksRaycasts);

            // enableAfterFade turns raycasts back on only once alpha reaches 1.
            overlay.StartCoroutine(overlay.Fade(0f, 1f, 0.5f, enableAfterFade: true));
            Bare.Frames(31);
            Assert.True(group.alpha == 1f && group.blocksRaycasts);
        }

        [Fact]
        public void SortableSetsItsRendererAndMoveableFollowsTheWorld()
        {
            Bare.Reset();
            Bare.Add<ComponentManager>("ComponentManager");
            var sortable = Bare.Add<Sortable>("Sorted", s =>
            {
                s.gameObject.AddComponent<MeshRenderer>();
                // The layer and order set in the setup callback must reach the MeshRenderer.
                s.SortingLayer = "UI";
                s.SortOrder = 3;
            });
            var renderer = sortable.GetComponent<MeshRenderer>();
            Assert.Equal(3, renderer.sortingOrder);
            Assert.Equal("UI", renderer.sortingLayerName);

            var world = new GameObject("World");
            // The world object stays inactive, so the WorldManager runs no update of its own.
            // Instance and CharacterVelocity are set through reflection instead.
            world.SetActive(false);
            var manager = world.AddComponent<WorldManager>();
            typeof(WorldManager).GetProperty("Instance").SetValue(null, manager);
            typeof(WorldManager).GetProperty("CharacterVelocity").SetValue(manager, 10f);
            // World speed 10 × factor 0.5 moves the object left at 5, and its own velocity 2 moves
            // it right, for a net −3 per second.
            var free = Bare.Add<Moveable>("Free", m => { m.WorldVelocityFactor = 0.5f; m.Velocity = 2f; });
            var body = Bare.Add<Moveable>("Body", m =>
            {
                m.WorldVelocityFactor = 1f;
                m.gameObject.AddComponent<Rigidbody>().velocity = new Vector3(0f, 1.5f, 0f);
            });

            // After 60 frames, or 1 s, the free object is near x = −3. The Rigidbody gets x
            // velocity −10 × 1 and keeps its own y of 1.5.
            Bare.Frames(60);
            Assert.InRange(free.transform.localPosition.x, -3.05f, -2.95f);
            Assert.Equal(new Vector3(-10f, 1.5f, 0f), body.GetComponent<Rigidbody>().velocity);
        }
    }
}
