using UnityEngine;

/// <summary>
/// Camera that follows the player, shifted by a pivot offset.
/// </summary>
public class PlayerCamera : MonoBehaviour {

  // Shift of the view, set by the player while carrying.
  [HideInInspector]
  public Vector3 pivotOffset;

  // Followed player.
  Transform player;
  // Offset from the player kept from the start.
  Vector3 offset;

  // Use this for initialization
  void Start () {
    this.player = GameObject.FindObjectOfType<Player> ().transform;
    this.offset = this.transform.position - this.player.position;
  }

  void LateUpdate () {
    this.transform.position = this.player.position + this.offset + this.pivotOffset;
  }
}
