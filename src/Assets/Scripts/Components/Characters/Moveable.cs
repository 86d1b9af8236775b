/*
 * Moves an object along x each physics tick at the world velocity scaled by WorldVelocityFactor
 * plus its own Velocity.
 */
namespace WelmeVex.Components.Characters {
  using WelmeVex.Components.Managers;
  using WelmeVex.Components.Pooling;
  using WelmeVex.Components.World;
  using WelmeVex.Helpers;
  using UnityEngine;

  public class Moveable : MonoBehaviour {

    public float WorldVelocityFactor;
    public float Velocity;

    protected Rigidbody Rigidbody;

    protected void Awake() {
      Rigidbody = GetComponent<Rigidbody>();
    }

    public void FixedUpdate() {
      if (isActiveAndEnabled) {
        if (Rigidbody != null) {
          // With a Rigidbody, only the x part of the velocity is set; without one, the transform
          // moves by that speed times the frame time.
          Rigidbody.velocity = Rigidbody.velocity.X(WorldManager.Instance.WorldVelocity * WorldVelocityFactor + Velocity);
        }
        else {
          transform.localPosition += Time.deltaTime * (WorldManager.Instance.WorldVelocity * WorldVelocityFactor + Velocity) * Vector3.right;
        }
      }
    }
  }
}
