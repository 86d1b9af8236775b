/*
 * Each physics step, while the world's character is alive and avoidance or close-call checking is
 * on, this component tracks the smallest distance from the character to this object's collider
 * bounds. Once the object's x position is at or below CloseCallTriggerPosition, it fires an
 * avoided event and a close-call event, each at most once until Reset clears its flag. Reset also
 * seeds MinDistance, so it should run before tracking starts.
 */
using UnityEngine;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Components.World;

namespace WelmeVex.Components.Characters
{
public class Collidable : BaseComponent
{
	public CollidableType CollidableType;
	public bool CheckCloseCall;
	public float CloseCallDistance;
	public float CloseCallTriggerPosition;
	public bool FireAvoided;

	protected bool WasCloseCall;

	protected Collider Collider;
	protected bool DidFireAvoided;

	public float MinDistance { get; protected set; }
	
	public Vector3 MinDistanceDelta { get; protected set; }

	protected override void Awake ()
	{
		base.Awake ();
		// Cached once here; FixedUpdate calls ClosestPointOnBounds on it, so the object needs a
		// Collider.
		this.Collider = this.GetComponent<Collider> ();
	}

	protected void FixedUpdate ()
	{
		if (this.FireAvoided || this.CheckCloseCall)
		{
			if (WorldManager.Instance.Character.CharacterState == CharacterState.Alive)
			{
				// ClosestPointOnBounds works on the axis-aligned bounds box, so a character inside
				// that box gives a distance of 0.
				Vector3 closestPoint = this.Collider.ClosestPointOnBounds (WorldManager.Instance.Character.transform.position);
				Vector3 delta = WorldManager.Instance.Character.transform.position - closestPoint;

				float distance = delta.magnitude;
			
				// Keeps a running minimum: samples of 3.0, then 1.2, then 2.5 leave MinDistance at
				// 1.2 with the delta from that step.
				if (distance < this.MinDistance)
				{
					this.MinDistance = distance;
					this.MinDistanceDelta = delta;
				}
			
				// Check if it's presumably safe to trigger the close call check
				if (this.transform.position.x <= this.CloseCallTriggerPosition)
				{
					// The x check stays true on later steps, so DidFireAvoided is what stops this
					// event from firing again before Reset.
					if (this.FireAvoided && !this.DidFireAvoided)
					{
						EventManager.Global.Fire (EventTypes.CollidableAvoided, this);
						this.DidFireAvoided = true;
					}

					if (this.CheckCloseCall)
					{
						// Tests the smallest distance seen on any step so far, not the current
						// one; a CloseCallDistance of 0 or less turns the check off.
						if (this.MinDistance <= this.CloseCallDistance && this.CloseCallDistance > 0f && !this.WasCloseCall)
						{
							this.WasCloseCall = true;
							EventManager.Global.Fire (EventTypes.CloseCall, this.CollidableType);
						}
					}
				}
			}	
		}


	}
	
	public override void Reset ()
	{
		base.Reset ();

		this.WasCloseCall = false;
		// The first measured distance below 1000 replaces this starting value.
		this.MinDistance = 1000f;
		this.DidFireAvoided = false;
		this.MinDistanceDelta = Vector3.zero;
	}
}
}
