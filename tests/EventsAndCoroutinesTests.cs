/*
 * Checks the global event bus in a bare scene: a subscriber that unsubscribes inside its own
 * callback does not keep the intro layer from getting the same event, and a deactivated layer no
 * longer reacts.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeVex.Components;
using WelmeVex.Components.Managers;
using WelmeVex.Components.UI;
using WelmeVex.Helpers.Enums;
using Xunit;

namespace WelmeVex.Tests
{
    public class EventsAndCoroutinesTests
    {
        // A subscriber that leaves in the middle of the event it hears.
        class Leaver : IEventSubscriber
        {
            public IList<int> SubscribedEvents { get; } = new List<int>();
            public IList<int> GlobalSubscribedEvents { get; } = new List<int>();

            /// <summary>
            /// Unsubscribing here changes the subscriber list while Fire is still delivering the
            /// event.
            /// </summary>
            public void OnEvent(int eventName, object data) => EventManager.Global.Unsubscribe(this);
        }

        [Fact]
        public void GlobalEventReachesEachSubscriberUntilItLeaves()
        {
            Bare.Reset();
            Bare.Add<ComponentManager>("ComponentManager");
            Bare.Add<EventManager>("Events", e => e.IsGlobal = true);
            var leaver = new Leaver();
            EventManager.Global.Subscribe(leaver, EventNames.Played);
            EventManager.Global.Subscribe(leaver, EventNames.Played);
            // Subscribing twice to the same event leaves a single entry.
            Assert.Single(leaver.GlobalSubscribedEvents);
            var intro = Bare.Add<IntroLayer>("Intro", i => i.Animator = i.gameObject.AddComponent<Animator>());

            EventManager.Global.Fire(EventNames.Played);
            Assert.True(intro.Animator.GetTrigger("Started"));

            intro.Animator.ResetTrigger("Started");
            intro.Deactivate();
            EventManager.Global.Fire(EventNames.Played);
            Assert.False(intro.Animator.GetTrigger("Started"));
        }
    }
}
