using WelmeVex.Helpers.Enums;
using WelmeVex.Helpers;

using UnityEngine;

namespace WelmeVex.Components.Characters
{
    /// <summary>
    /// Relays CollisionHit to Whale.OnCollided, which marks the character destroyed so OnAttackEnd
    /// skips the close-call events.
    /// </summary>
    public class WhaleCollider : BaseComponent
    {
      //// Constants
      static int[] EventTypes = new[] {
        GameEvents.CollisionHit
      };

      //// Fields

      //// Events

      //// Properties

      //// Component references
      public Whale Whale;

      //// Shared component references

      //// Initialization and cleanup
      public override void SubscribeEvents()
      {
        // Listens on the local event manager, not the global one.
        LocalEventManager.Subscribe(this, EventTypes);
      }

      //// Role-specific methods
      public override void OnEvent(int eventName, object data)
      {
        switch(eventName) {
          case GameEvents.CollisionHit:
            Whale.OnCollided();
            break;
        }
      }

      //// Event responders

      //// Event handlers

      //// Internal component event managers

      //// Methods
    }
}
