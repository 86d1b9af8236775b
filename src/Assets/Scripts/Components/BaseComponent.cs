/*
 * Base for the game's MonoBehaviours. On Awake it registers itself once with ComponentManager,
 * then Reset rewires events by unsubscribing and calling the overridable SubscribeEvents. Activate
 * repeats that rewiring, and Deactivate stops coroutines and unsubscribes, so each activation
 * unsubscribes before subscribing again. Events reach subclasses through the explicit
 * IEventSubscriber.OnEvent, which forwards to the virtual OnEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeVex;
using WelmeVex.Components.Managers;
using UnityEngine;

namespace WelmeVex.Components
{
    public class BaseComponent : MonoBehaviour, IEventSubscriber
    {
        private IEventManager _eventManager = null;
        private bool _componentRegistered = false;

        /// <summary>
        /// Event ids this component listens to on its local manager and on the global manager. The
        /// Unsubscribe calls below are skipped while the matching list is empty.
        /// </summary>
        private IList<int> _subscribedEvents = new List<int>(30);
        private IList<int> _globalSubscribedEvents = new List<int>(30);

        public IList<int> SubscribedEvents {
            get {
                return _subscribedEvents;
            }
        }

        public IList<int> GlobalSubscribedEvents {
            get {
                return _globalSubscribedEvents;
            }
        }

        /// <summary>
        /// Call and Await return their argument unchanged; they only fix a lambda or method group
        /// to a concrete Action type or a Func that produces a coroutine.
        /// </summary>
        public static Action Call(Action task) { return task; }
        public static Action<T> Call<T>(Action<T> task) { return task; }
        public static Action<T,U> Call<T,U>(Action<T,U> task) { return task; }

        public static Func<IEnumerator> Await(Func<IEnumerator> task) { return task; }
        public static Func<T,IEnumerator> Await<T>(Func<T,IEnumerator> task) { return task; }
        public static Func<T,U,IEnumerator> Await<T,U>(Func<T,U,IEnumerator> task) { return task; }

        protected virtual void Awake()
        {
            RegisterComponent();

            // Reset specific state
            Reset();
        }

        /// <summary>
        /// An override that skips base.Reset() leaves event wiring untouched, both on Awake and on
        /// Activate.
        /// </summary>
        public virtual void Reset()
        {
            ResetEvents();
        }

        public void ResetEvents() {
            UnsubscribeEvents();
            SubscribeEvents();
        }

        public virtual void Activate()
        {
            Reset();
        }

        public virtual void Deactivate()
        {
            StopAllCoroutines();
            UnsubscribeEvents();
        }

        public virtual void SubscribeEvents() {
            
        }

        public virtual void UnsubscribeEvents() {
            UnsubscribeGlobalEvents();
            UnsubscribeLocalEvents();
        }
 
        public void UnsubscribeGlobalEvents() {
            if (GlobalSubscribedEvents.Count > 0) {
                EventManager.Global.Unsubscribe(this);
            }
        }

        public void UnsubscribeLocalEvents() {
            if (SubscribedEvents.Count > 0) {
                LocalEventManager.Unsubscribe(this);
            }
        }
        
        protected virtual void Start()
        {
        }

        protected void RegisterComponent()
        {
            // The flag stops a second call, for instance from a subclass, from registering the
            // component again.
            if (!_componentRegistered) {
                ComponentManager.Instance.RegisterComponent<BaseComponent>(this);
                _componentRegistered = true;
            }
        }

        /// <summary>
        /// Looks for an EventManager on the same GameObject, adds one if none exists, and caches
        /// the result. Assigning a value replaces the cached manager.
        /// </summary>
        public IEventManager LocalEventManager
        {
            get
            {
                if (_eventManager == null)
                {
                    _eventManager = gameObject.GetComponent<EventManager>();
                }

                if (_eventManager == null)
                {
                    _eventManager = gameObject.AddComponent<EventManager>();
                }

                return _eventManager;
            }
            
            set
            {
                _eventManager = value;
            }
        }

        /// <summary>
        /// Explicit implementation, so the event manager's call lands on the virtual OnEvent that
        /// subclasses override.
        /// </summary>
        void IEventSubscriber.OnEvent(int eventName, object data) {
            OnEvent(eventName, data);
        }

        public virtual void OnEvent(int eventName, object data)
        {
        }
    }
}
