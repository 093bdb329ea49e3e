using UnityEngine;

/// <summary>
/// Holds an unused Animator field and empty callbacks.
/// </summary>
public class Frog : MonoBehaviour {

  Animator animator;

  // Use this for initialization
  void Start () {
    
  }
  
  // Update is called once per frame
  void Update () {
    
  }
}
