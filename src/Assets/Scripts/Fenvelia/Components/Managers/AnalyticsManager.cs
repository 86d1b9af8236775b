/*
 * Collects event data in a dictionary and, when DebugEvents is set, logs the event name followed
 * by one "key: value" line per entry. SubscribeEvents registers only when EnableAnalytics is on,
 * and the id list it passes is empty.
 */
using WelmeVex.Components;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Fenvelia.Components.Managers
{
    public class AnalyticsManager : BaseComponent
    {
        private static int[] EventTypes = new int[] { };

        public bool DebugEvents;
        public bool EnableAnalytics;

        protected Dictionary<string, object> Data = new Dictionary<string, object>();

        public override void SubscribeEvents()
        {
            if (EnableAnalytics)
            {
                EventManager.Global.Subscribe(this, EventTypes);
            }
        }

        public override void OnEvent(int eventName, object data)
        {
        }

        private void PrepareAndFireEvent(string eventName)
        {
            // Clears Data before firing, so each log shows only the current event's entries.
            PrepareData();
            FireEvent(eventName);
        }

        private void FireEvent(string eventName)
        {
            if (DebugEvents)
            {
                Debug.Log($"{eventName}{Environment.NewLine}{string.Join(Environment.NewLine, Data.Select(d => $"{d.Key}: {d.Value}").ToArray())}");
            }
        }

        private void PrepareData()
        {
            Data.Clear();
        }
    }
}
