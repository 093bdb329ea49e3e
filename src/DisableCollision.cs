using UnityEngine;

/// <summary>
/// Disables a rigidbody's collision capability on enabled.
/// You will need to disable your AddForce() etc methods too.
/// </summary>
[RequireComponent (typeof (Rigidbody))]
public class DisableCollision : MonoBehaviour {
  /// <summary>
  /// Runs once: the component destroys itself after turning off collision detection, so re-enabling
  /// the object does not repeat this.
  /// </summary>
  void OnEnable () {
    var body = GetComponent<Rigidbody> ();
    body.detectCollisions = false;
    // Maybe you want to destroy physics components too.
    // Use this with a prefab that still has physics on it to create a radgoll ragdoll you can pose.
    Destroy (this);
  }
}
