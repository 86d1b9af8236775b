/*
 * Lists a subscriber's local and global event ids and receives each fired event with data.
 */
using System.Collections.Generic;

namespace WelmeVex.Components.Managers
{
	public interface IEventSubscriber
	{
		IList<int> SubscribedEvents { get; }
		IList<int> GlobalSubscribedEvents { get; }

		void OnEvent(int eventName, object data);
	}
}
