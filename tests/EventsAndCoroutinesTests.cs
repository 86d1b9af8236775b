using UnityEngine;
using UnityEngine.Audio;
using WelmeVex.Components;
using WelmeVex.Components.Audio;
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

        [Fact]
        public void TimeTweenAdvancesOnlyWithSimulatedTime()
        {
            Bare.Reset();
            Bare.Add<ComponentManager>("ComponentManager");
            Bare.Add<SoundManager>("Sound", s => s.AudioMixer = new AudioMixer());
            var time = Bare.Add<TimeManager>("Time", t => { t.MinRate = 0.1f; t.AudioMixer = new AudioMixer(); });

            time.ToSlow();
            time.ToNormal(1f);
            Assert.Equal(0.1f, Time.timeScale, 3);

            Bare.Frames(30);
            Assert.InRange(Time.timeScale, 0.5f, 0.6f);

            Bare.Frames(35);
            Assert.Equal(1f, Time.timeScale, 3);
        }
    }
}
