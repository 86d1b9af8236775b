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
        [Fact]
        public void GlobalEventReachesSubscriberUntilItDeactivates()
        {
            Bare.Reset();
            Bare.Add<ComponentManager>("ComponentManager");
            Bare.Add<EventManager>("Events", e => e.IsGlobal = true);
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
