/*
 * Routes integer-keyed events to subscribers. Each event id maps to an EventSubscriberList that is
 * created on the first subscription. Subscribers also keep their own record of ids, split into
 * global and local lists by IsGlobal; Subscribe uses that record to skip repeats and Unsubscribe
 * uses it to find what to remove. The manager flagged IsGlobal installs itself as Global in Awake,
 * and until then Global returns a DummyEventManager.
 */
using System.Collections.Generic;
using WelmeVex.Helpers;
using System;

namespace WelmeVex.Components.Managers
{
	/// <summary>
	/// Fire reads the Subscribers buffer, while Add and Remove change the primary list and set a
	/// flag. A change made by a handler therefore reaches the buffer the next time Subscribers is
	/// read, which rebuilds it; an empty buffer is always rebuilt.
	/// </summary>
	internal class EventSubscriberList
	{
		private IList<IEventSubscriber> _subscribers;
		private bool _subscribersChanged;
		private IList<IEventSubscriber> _subscriberBuffer;

		public EventSubscriberList ()
		{
			_subscribers = new List<IEventSubscriber>(30);
			_subscriberBuffer = new List<IEventSubscriber>(30);
		}

		public void Add(IEventSubscriber subscriber)
		{
			_subscribers.Add(subscriber);
			_subscribersChanged = true;
		}

		public void Remove(IEventSubscriber subscriber)
		{
			_subscribers.QRemove(subscriber);
			_subscribersChanged = true;
		}

		public bool Contains(IEventSubscriber subscriber)
		{
			return _subscribers.QContains(subscriber);
		}

		public IList<IEventSubscriber> Subscribers
		{
			get
			{
				if (_subscribersChanged || _subscriberBuffer.Count == 0)
				{
					_subscriberBuffer.Clear();

					for (int i = 0; i < _subscribers.Count; ++i)
					{
						_subscriberBuffer.Add(_subscribers[i]);
					}

					_subscribersChanged = false;
				}

				return _subscriberBuffer;
			}
		}
	}

	/// <summary>
	/// Equality and hash are the int value itself; EventManager uses this as its dictionary
	/// comparer.
	/// </summary>
	public class IntComparer : IEqualityComparer<int>
	{
		public bool Equals (int x, int y)
		{
			return x == y;
		}

		public int GetHashCode (int obj)
		{
			return obj;
		}
	}

	public class EventManager : BaseComponent, IEventManager
	{
		private static IEventManager _global;
		private static IEventManager DummyEventManager = new DummyEventManager();
		private IDictionary<int, EventSubscriberList> _events = new Dictionary<int, EventSubscriberList>(30, EventComparer);
		private static IntComparer EventComparer = new IntComparer();

		public bool IsGlobal;

		/// <summary>
		/// Never null: falls back to the shared do-nothing manager when no global has been set.
		/// </summary>
		public static IEventManager Global
		{
			get
			{
				if (_global == null)
				{
					return DummyEventManager;
				}
				else
				{
					return _global;
				}
			}
			set 
			{
				_global = value;			
			}
		}

		protected override void Awake ()
		{
			if (IsGlobal)
			{
				Global = this;
			}
		}

		#region IEventManager implementation
		public void Subscribe (IEventSubscriber subscriber, params int[] events)
		{
			// Ids already on the subscriber's record are skipped, so subscribing twice registers
			// only once.
			IList<int> subscribedEvents = IsGlobal? subscriber.GlobalSubscribedEvents : subscriber.SubscribedEvents;

			for (int i = 0; i < events.Length; ++i)
			{
				if (!subscribedEvents.QContains(events[i]))
				{
					AddSubscription(events[i], subscriber);
					subscribedEvents.Add(events[i]);
				}
			}
		}

		public void Fire (int eventName)
		{
			Fire(eventName, null);
		}

		public void Fire (int eventName, object eventData)
		{
			Fire(eventName, eventData, false);
		}

		public void Fire (int eventName, object eventData, bool allowLateFire)
		{
			// An event nobody subscribed to has no list, and none is created here, so firing it
			// does nothing.
			EventSubscriberList subscribers = GetSubscribers(eventName, false);
			
			if (subscribers != null)
			{
				IList<IEventSubscriber> events = subscribers.Subscribers;

				for (int i = 0; i < events.Count; ++i)
				{
					events[i].OnEvent (eventName, eventData);
				}
			}
		}

		/// <summary>
		/// Removes the subscriber from every event on its record, then clears the record.
		/// </summary>
		public void Unsubscribe(IEventSubscriber subscriber)
		{
			EventSubscriberList list;
			IList<int> subscribedEvents = IsGlobal ? subscriber.GlobalSubscribedEvents : subscriber.SubscribedEvents;

			for (int i = 0; i < subscribedEvents.Count; ++i)
			{
				list = GetSubscribers(subscribedEvents[i], false);

				if (list != null)
				{
					list.Remove(subscriber);
				}
			}

			subscribedEvents.Clear();
		}

		/// <summary>
		/// Only ids that have a subscriber list are taken off the subscriber's record.
		/// </summary>
		public void Unsubscribe (IEventSubscriber subscriber, params int[] events)
		{
			if (events.Length > 0)
			{
				EventSubscriberList list;
				IList<int> subscribedEvents = IsGlobal ? subscriber.GlobalSubscribedEvents : subscriber.SubscribedEvents;

				for (int i = 0; i < events.Length; ++i)
				{
					list = GetSubscribers(events[i], false);

					if (list != null)
					{
						subscribedEvents.QRemove(events[i]);
						list.Remove(subscriber);
					}
				}
			}
		}
		#endregion
		
		private EventSubscriberList GetSubscribers (int eventName, bool autoCreate = true)
		{
			if (_events.ContainsKey (eventName))
			{
				return _events[eventName];
			}
			else if (autoCreate)
			{
				EventSubscriberList newEvent = new EventSubscriberList ();
				_events.Add(eventName, newEvent);
				return newEvent;
			}

			return null;
		}

		private void AddSubscription(int eventName, IEventSubscriber subscriber)
		{
			EventSubscriberList subscribers = GetSubscribers (eventName);

			if (!subscribers.Contains(subscriber))
			{
				subscribers.Add(subscriber);
			}
		}
	}
}
