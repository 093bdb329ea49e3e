using UnityEngine;

/// <summary>
/// User-controllable player controls.
/// </summary>
public class UserControl : MonoBehaviour {

  // What the player carries, as given to the animator's "carrying" integer.
  public enum Action { EMPTY, BIG }

  // Set when the action key is pressed, kept until cleared.
  [HideInInspector]
  public bool action;

  // Update is called once per frame
  void Update () {
    if (Input.GetKeyDown (KeyCode.Space)) {
      this.action = true;
    }
  }

  // Consumes the action once it has been read.
  public void clear () {
    this.action = false;
  }
}
