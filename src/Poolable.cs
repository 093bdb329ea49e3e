using UnityEngine;

/// <summary>
/// An object kept by the ObjectPool, reset against its prefab before it is handed out again.
/// </summary>
public class Poolable : MonoBehaviour {

  public void reset (GameObject template) {
    this.transform.localPosition = template.transform.localPosition;
    this.transform.localRotation = template.transform.localRotation;
    this.transform.localScale = template.transform.localScale;
    var body = GetComponent<Rigidbody> ();
    if (body != null) {
      body.velocity = Vector3.zero;
    }
  }
}
