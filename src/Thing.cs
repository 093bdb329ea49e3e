using UnityEngine;

/// <summary>
/// Something the player can grab, carry and throw.
/// Carries a child transform named "attachpoint" where it is held.
/// </summary>
[RequireComponent (typeof (Rigidbody))]
public class Thing : MonoBehaviour {

  // Whether the player may grab it at all.
  public bool canBeGrabbed = true;
  // Strength needed to grab it; zero counts as not grabbable.
  public int weight = 1;
  // Degrees above forward that it is thrown at.
  public float throwAngle = 30f;
  // Impulse it is thrown with.
  public float throwForce = 5f;
  // Camera pivot offset while carried.
  public Vector3 carryingCameraOffset;
  // Played once the pickup completes.
  [SerializeField]
  private AudioClip grabSound;

  AudioSource source;

  void Awake () {
    this.source = GetComponent<AudioSource> ();
  }

  // Called by the player once the pickup completes.
  public void on_grab () {
    if (this.source != null && this.grabSound != null) {
      this.source.PlayOneShot (this.grabSound);
    }
  }
}
