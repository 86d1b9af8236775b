/*
 * Subscribes to integer event ids, fires them with optional data and a late-fire flag, and
 * unsubscribes all or some ids.
 */
namespace WelmeVex.Components.Managers
{
	public interface IEventManager
	{
		void Subscribe(IEventSubscriber subscriber, params int[] events);
		void Fire(int eventName);
		void Fire(int eventName, object eventData);
		void Fire(int eventName, object eventData, bool allowLateFire);
		void Unsubscribe(IEventSubscriber subscriber);
		void Unsubscribe(IEventSubscriber subscriber, params int[] events);
	}
}
