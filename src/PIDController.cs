using UnityEngine;

/// <summary>
/// Simple Proportional Integral Differential (PID) controller that uses physics
/// forces to move a rigidbody towards the goal destination without thrusting straight at it.
/// This means the object will oscillate back and forth around the target if
/// too strong of a force is applied.
/// 
/// Note: Does not include handling for using the controller to move a structure
///       of joints. For cases of moving a character, if it is possible to use
///       a launch rigidbody/joint with the character, it may be better to restrict
///       it to the porition of the character first which would provide a more
///       consistent movement path.
/// </summary>
public class PIDController : MonoBehaviour {

  // Rigidbody that will be moved.
  [SerializeField]
  public Rigidbody body;
  // Goal with local/world coordinate selectin. If worldCoordinates is true
  // it is world coordinates, otherwise local coordinates.
  [SerializeField]
  public Vector3 targetPosition;
  // Use the calculated center of mass to propel the object instead.
  [SerializeField]
  public bool applyAtCenterOfMass;
  // Determines if goal is in world or local space (if parented).
  [SerializeField]
  public bool worldCoordinates = true;
  // Maximum force that will be applied by the controller.
  [SerializeField]
  public float maximumForce = 100f;
  // Controller parameters.
  [SerializeField]
  public float proportionalGain = 20f;
  [SerializeField]
  public float integralGain = 0.5f;
  [SerializeField]
  public float differentialGain = 0.5f;

  Vector3 integrator;
  Vector3 last_error;

  void Start () {
    if (this.body == null) {
      this.body = GetComponent<Rigidbody> ();
    }
    // The target starts at the current position, so the body holds still until targetPosition is
    // changed.
    this.targetPosition = this.worldCoordinates ? this.transform.position : this.transform.localPosition;
  }

  void FixedUpdate () {
    Vector3 position = this.worldCoordinates ? this.transform.position : this.transform.localPosition;

    // Calculate PID vectors.
    var error = this.targetPosition - position;
    // Accumulates error over time; it has no limit and persists across target changes.
    this.integrator += error * Time.deltaTime;
    // On the first step last_error is zero, so the whole initial error appears as a one-step
    // derivative spike.
    var differential = (error - this.last_error) / Time.deltaTime;
    this.last_error = error;

    var force = error * this.proportionalGain +
                this.integrator * this.integralGain +
                differential * this.differentialGain;
    // A local error is in the parent's space: turn the force into world space.
    if (!this.worldCoordinates && this.transform.parent != null) {
      force = this.transform.parent.TransformVector (force);
    }
    // Scale magnitude down if too large.
    force = Vector3.ClampMagnitude (force, this.maximumForce);

    // Apply the force to the rigidbody
    body.AddForceAtPosition (force, this.applyAtCenterOfMass ? body.worldCenterOfMass : transform.position);
  }
}
