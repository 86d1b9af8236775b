/*
 * Wraps a multicast handler for one numbered event and can keep the last payload for handlers that
 * subscribe later. Fire with cacheData true stores the data and turns on late firing. After that,
 * AddHandler calls each new handler at once with the cached data.
 */
using System;

namespace WelmeVex.Data.EventData
{
    public class DataEvent
    {
        public event Action<int, object> Handler;

        public int EventName { get; set; }
        public object CachedEventData { get; set; }
        public bool ShouldLateFire { get; private set; }

        public void Fire(object data, bool cacheData)
        {
            if (cacheData)
            {
                CachedEventData = data;
                // Late firing, once on, is never turned off. A later Fire with cacheData false
                // reaches current handlers but keeps the older cached data.
                ShouldLateFire = cacheData;
            }

            if (Handler != null)
            {
                Handler(EventName, data);
            }
        }

        public void AddHandler(Action<int, object> handler)
        {
            Handler += handler;
            if (ShouldLateFire)
            {
                handler(EventName, CachedEventData);
            }
        }

        public void RemoveHandler(Action<int, object> handler)
        {
            Handler -= handler;
        }
    }
}
