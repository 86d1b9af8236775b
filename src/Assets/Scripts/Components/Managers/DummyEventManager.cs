/*
 * Implements IEventManager with every method empty, so subscribing, firing and unsubscribing have
 * no effect; EventManager.Global returns it until a global manager has set itself.
 */
namespace WelmeVex.Components.Managers
{
	public class DummyEventManager : IEventManager
	{
		public DummyEventManager()
		{
		}

		#region IEventManager implementation

		public void Subscribe (IEventSubscriber subscriber, params int[] events)
		{
		}

		public void Fire (int eventName)
		{
		}

		public void Fire (int eventName, object eventData)
		{
		}

		public void Fire (int eventName, object eventData, bool allowLateFire)
		{
		}

		public void Unsubscribe (IEventSubscriber subscriber)
		{
		}

		public void Unsubscribe (IEventSubscriber subscriber, params int[] events)
		{
		}


		#endregion
	}
}
