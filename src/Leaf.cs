using UnityEngine;
using System;
using DigitalRuby.Tween;

public class Leaf : MonoBehaviour {

  // Rigidbody to be controlled.
  Rigidbody body;
  // Determines the period of the sinusoid.
  float sine_frequency;
  // Determines the amplitude of the sinusoid
  float sine_force;
  // Initial rotation of the falling body.
  Quaternion initial_rotation;
  // Something I figured out called "state." Tracks if the body was previously kinematic.
  bool was_kinematic;
  // Denotes if the leaf is falling.
  bool falling;
  // Number of collisions currently colliding.
  int ongoing_collisions;
  // Elapsed falling time.
  float elapsed;

  // Time it takes for the leaf to settle and stop flipeting around.
  [SerializeField]
  private float settlingTime = 5f;
  // Frequency of the sinusoid over time.
  [SerializeField]
  private Vector2 sineFrequencyRange;
  // Amplitude of the sinusoid over time.
  [SerializeField]
  private Vector2 sineForceRange;
  // Amount of time spent sleeping once fallen
  [SerializeField]
  private float sleepTime = 1f;

  // Use this for initialization
  void Start () {
    // Picked once per leaf so each falls with its own sway.
    sine_frequency = UnityEngine.Random.Range (this.sineFrequencyRange.x, this.sineFrequencyRange.y);
    sine_force = UnityEngine.Random.Range (this.sineForceRange.x, this.sineForceRange.y);

    this.body = GetComponent<Rigidbody> ();
    this.was_kinematic = body.isKinematic;
    // A leaf that starts kinematic is treated as hanging until physics takes over.
    this.falling = !this.was_kinematic;
    if (falling) {
      initial_rotation = transform.rotation;
    }
  }

  void FixedUpdate () {
    // Falling detection.
    if (this.was_kinematic && !body.isKinematic) {
      this.was_kinematic = false;
      this.falling = true;
      this.initial_rotation = transform.rotation;
    }
    // Falling logic
    if (this.falling && !body.isKinematic) {
      this.elapsed += Time.deltaTime;

      // Sway strength eases down as time passes, never below CubicEaseIn(0.1) so some motion
      // remains after settlingTime.
      var t = TweenScaleFunctions.CubicEaseIn (Mathf.Max (0.1f, 1f - this.elapsed / this.settlingTime));

      // Continuously apply force in the normal direction to curve the random forces of the ball.
      var sine = Mathf.Sin (this.elapsed * this.sine_frequency);
      body.AddForce (transform.forward * sine * t * this.sine_force, ForceMode.Force);

      // Rotate with velocity 
      transform.rotation = initial_rotation * Quaternion.AngleAxis (sine * t * -50f, Vector3.up);
    }

    // If touching something, sleep
    if (this.ongoing_collisions > 0) {
      // sleepTime is spent cumulatively across all contacts and never restored, so total contact
      // time decides when the script switches off.
      this.sleepTime -= Time.deltaTime;
      if (this.sleepTime <= 0f) {
        this.enabled = false;
      }
    }
  }

  void OnCollisionEnter (Collision collision) {
    ++ongoing_collisions;
  }
  void OnCollisionExit (Collision collision) {
    // Enter and exit are paired, so the count returns to zero once nothing is touching.
    --ongoing_collisions;
  }
}
