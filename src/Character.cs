using UnityEngine;

/// <summary>
/// Non-User-controllable player functions.
/// </summary>
public class Character : MonoBehaviour {

  // Cleared while a pickup is under way.
  [HideInInspector]
  public bool canMove = true;
}
