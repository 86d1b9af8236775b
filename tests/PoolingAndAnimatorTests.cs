/*
 * Checks pooled components and the animator coroutines that BaseAnimator and AnimatorFactory
 * provide, with every animation advanced by simulated frames. Timings fit 60 frames to a second,
 * so expected values at a frame count can be read as fractions of each duration. NewAnimator
 * resets the scene and adds a ComponentManager before creating the host. Factory animators are
 * reused only after they finish, and chained and parallel runs are checked against each other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelmeVex.Components;
using WelmeVex.Components.Animators;
using WelmeVex.Components.Pooling;
using WelmeVex.Factory;
using WelmeVex.Helpers;
using Xunit;

namespace WelmeVex.Tests
{
    public class PoolingAndAnimatorTests
    {
        /// <summary>
        /// Resets the scene, adds the ComponentManager, and returns a fresh BaseAnimator to host
        /// coroutines.
        /// </summary>
        static BaseAnimator NewAnimator()
        {
            Bare.Reset();
            Bare.Add<ComponentManager>("ComponentManager");
            return Bare.Add<BaseAnimator>("Animated");
        }

        [Fact]
        public void PoolClonesThePrefabFirstThenReusesADeactivatedOne()
        {
            Bare.Reset();
            var holder = new GameObject("Prefabs");
            // The prefab sits under an inactive holder, so it never runs or shows. Pooled copies
            // are clones of it, never the prefab itself.
            holder.SetActive(false);
            var prefab = new GameObject("probe");
            prefab.transform.SetParent(holder.transform, false);
            prefab.AddComponent<KeyedPoolable>().UniqueKey = "probe";
            Resources.Register("Prefabs", prefab);
            var manager = Bare.Add<ComponentManager>("ComponentManager");
            // The string key becomes the int key the manager looks prefabs up by.
            int key = PoolableKeyFactory.Get("probe");

            var first = manager.GetPooledComponent<KeyedPoolable>(key);
            Assert.NotSame(prefab, first.gameObject);
            Assert.True(first.gameObject.activeInHierarchy);
            Assert.Equal(key, first.PoolableKey);
            // While the first copy is still active, a second request must clone another copy.
            var second = manager.GetPooledComponent<KeyedPoolable>(key);
            Assert.NotSame(first, second);

            // With second parented under first, deactivating first also marks the child as pooled.
            second.transform.SetParent(first.transform, false);
            first.Deactivate();
            Assert.True(first.Pooled);
            Assert.True(second.Pooled);
            Assert.False(first.gameObject.activeSelf);
            // The deactivated copy is handed back before any new clone, and it comes back active
            // and unpooled.
            Assert.Same(first, manager.GetPooledComponent<KeyedPoolable>(key));
            Assert.True(first.gameObject.activeSelf);
            Assert.False(first.Pooled);

            // A key with no registered prefab throws instead of returning null.
            Assert.Throws<UnityException>(() => manager.GetPooledComponent<KeyedPoolable>(PoolableKeyFactory.Get("absent")));
        }

        [Fact]
        public void FactoryHandsOutAnAnimatorAgainOnlyOnceItFinished()
        {
            var animator = NewAnimator();
            var wait = AnimatorFactory.Wait;
            animator.StartCoroutine(wait.Run(0.1f));
            // While the Wait animator runs, the factory gives out a different instance.
            Assert.NotSame(wait, AnimatorFactory.Wait);

            // 10 frames is about 0.17 s, past the 0.1 s wait, so the same instance is available
            // again.
            Bare.Frames(10);
            Assert.False(wait.IsRunning);
            Assert.Same(wait, AnimatorFactory.Wait);
        }

        [Fact]
        public void ChainRunsItsPartsInOrderAndAllRunsThemTogether()
        {
            var animator = NewAnimator();
            var t = animator.transform;
            animator.StartCoroutine(AnimatorFactory.Chain.Run(
                animator.DoScale(Vector3.one, 2f * Vector3.one, 0.5f),
                animator.DoPosition(Vector3.up, Vector3.right, 0.5f)));

            // Chain runs the parts one after the other. At 0.25 s the scale is halfway from 1 to
            // 2, and the position part has not yet started.
            Bare.Frames(15);
            Assert.InRange(t.localScale.x, 1.4f, 1.6f);
            Assert.Equal(Vector3.zero, t.localPosition);
            // At 0.75 s the scale is done and the move from up to right is about halfway.
            Bare.Frames(30);
            Assert.Equal(2f, t.localScale.x, 3);
            Assert.InRange(t.localPosition.x, 0.3f, 0.7f);
            Bare.Frames(25);
            Assert.Equal(1f, t.localPosition.x, 3);
            Assert.Equal(0f, t.localPosition.y, 3);

            // All runs both parts at once. At 0.25 s the scale is halfway to 3 over its 0.5 s, and
            // the position is a quarter of the way to 4 over its 1 s.
            animator.StartCoroutine(AnimatorFactory.All.Run(
                animator.DoScale(Vector3.one, 3f * Vector3.one, 0.5f),
                animator.DoPosition(Vector3.zero, 4f * Vector3.right, 1f)));
            Bare.Frames(15);
            Assert.InRange(t.localScale.x, 1.8f, 2.2f);
            Assert.InRange(t.localPosition.x, 0.8f, 1.2f);
            Bare.Frames(50);
            Assert.Equal(3f, t.localScale.x, 3);
            Assert.Equal(4f, t.localPosition.x, 3);
        }

        [Fact]
        public void AnimatorsRunAsCoroutinesOverSimulatedTime()
        {
            var animator = NewAnimator();
            var turner = Bare.Add<BaseAnimator>("Turner");
            var euler = new GameObject("Euler").transform;
            var waited = false;
            // The 2 and −2 arguments fit ease-in and ease-out at 0.5 s: 1 + 2 × 0.25 = 1.5 for
            // scale and 4 × 0.75 = 3 for position. The rotation and the euler run are linear at 45
            // and 30.
            animator.StartCoroutine(animator.DoScale(Vector3.one, 3f * Vector3.one, 1f, 2f));
            animator.StartCoroutine(animator.DoPosition(Vector3.zero, 4f * Vector3.right, 1f, -2f));
            // The expected angles fit a spin rate rising from 0 to 90 degrees a second over 1 s
            // and stopping at 2 s. That gives 11.25 degrees at 0.5 s and 45 + 90 = 135 at the end.
            animator.StartCoroutine(animator.DoSpin(Vector3.up, 0f, 90f, 1f, 2f));
            turner.StartCoroutine(turner.DoRotate(Quaternion.identity, Quaternion.Euler(0f, 0f, 90f), 1f));
            turner.StartCoroutine(AnimatorFactory.AnimateEuler.Run(euler, new Vector3(60f, 0f, 0f), 1f));
            turner.StartCoroutine(Then(AnimatorFactory.Wait.Run(1f), () => waited = true));

            Bare.Frames(30);
            Assert.InRange(animator.transform.localScale.x, 1.45f, 1.55f);
            Assert.InRange(animator.transform.localPosition.x, 2.9f, 3.1f);
            Assert.InRange(turner.transform.localEulerAngles.z, 44f, 46f);
            Assert.InRange(euler.localEulerAngles.x, 29f, 31f);
            Assert.InRange(animator.transform.localEulerAngles.y, 10.5f, 12.5f);
            Assert.False(waited);

            Bare.Frames(35);
            Assert.Equal(3f, animator.transform.localScale.x, 3);
            Assert.Equal(4f, animator.transform.localPosition.x, 3);
            Assert.Equal(90f, turner.transform.localEulerAngles.z, 1);
            Assert.Equal(60f, euler.localEulerAngles.x, 1);
            Assert.True(waited);

            // With no ramp, the turner spins at 90 degrees a second for 0.5 s, adding 45 to its
            // 90.
            turner.StartCoroutine(turner.DoSpin(Vector3.forward, 0f, 90f, 0f, 0.5f));
            Bare.Frames(60);
            float spun = animator.transform.localEulerAngles.y;
            Assert.InRange(spun, 131f, 140f);
            Assert.InRange(turner.transform.localEulerAngles.z, 134f, 137f);
            Bare.Frames(20);
            // No change over 20 more frames shows the spin has ended.
            Assert.Equal(spun, animator.transform.localEulerAngles.y);
        }

        static IEnumerator Then(IEnumerator first, System.Action then)
        {
            yield return first;
            then();
        }

        [Fact]
        public void TaskRunnerRunsActionsWaitsAndAwaitedTasksWithItsArguments()
        {
            var host = NewAnimator();
            var log = new List<string>();
            IEnumerator Step(string name)
            {
                log.Add(name + " start");
                yield return null;
                log.Add(name + " end");
            }
            // The runner holds the context "ctx" and receives 7 from Run. Calls fire at once, a
            // WaitForSeconds holds the queue, and each Await finishes its coroutine before the
            // next item runs.
            var runner = new TaskRunner<string, int>("ctx", new List<object>
            {
                TaskRunner.Call(() => log.Add("call")),
                new WaitForSeconds(0.5f),
                TaskRunner.Await(() => Step("await")),
                TaskRunner<string>.Call(c => log.Add("call " + c)),
                TaskRunner<string>.Await(c => Step(c)),
                TaskRunner<string, int>.Call((c, n) => log.Add("call " + c + n)),
                TaskRunner<string, int>.Await((c, n) => Step(c + n)),
            });
            host.StartCoroutine(runner.Run(7));

            Bare.Frames(20);
            // After 20 frames, about 0.33 s, the 0.5 s wait still blocks everything after the
            // first call.
            Assert.Equal(new[] { "call" }, log);
            Bare.Frames(40);
            Assert.Equal(new[] { "call", "await start", "await end", "call ctx", "ctx start", "ctx end", "call ctx7", "ctx7 start", "ctx7 end" }, log);
        }
    }
}
