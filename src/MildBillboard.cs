using UnityEngine;

/// <summary>
/// Cheap billboard-like component based on a direction and a maximum angle
/// towards it.
/// 
/// More complex use-cases would be better served by shaders, but this is intended
/// to be used on low-amount-of-billboards cases and therefore should have minor
/// performance impact.
/// </summary>
public class MildBillboard : MonoBehaviour {

  float last_dot;

  [SerializeField]
  public float closeCameraDistance = 2f;
  [SerializeField]
  public float farCameraDistance = 10f;
  [Range (0f, 1f)]
  [SerializeField]
  public float close = 0.6f;
  [Range (0f, 1f)]
  [SerializeField]
  public float far = 1f;
  [SerializeField]
  public float flipSpeed = 8f;

  void OnValidate () {
    // Keeps the far distance positive and the close distance no greater than it.
    farCameraDistance = Mathf.Max (0.01f, farCameraDistance);
    closeCameraDistance = Mathf.Min (closeCameraDistance, farCameraDistance);
  }

  // Update is called once per frame
  void Update () {
    Transform parent = transform.parent;

    // Camera to direction vector
    Vector3 toCamera = Vector3.ProjectOnPlane (Camera.main.transform.position - parent.position, parent.up);
    float dist = toCamera.magnitude;
    toCamera.Normalize ();

    // Similarity to forward
    bool facingParent = Vector3.Dot (parent.forward, toCamera) > 0f;
    // Curve based on distance
    float power = Mathf.Lerp (close, far, Mathf.InverseLerp (closeCameraDistance, farCameraDistance, dist));
    // Dot with the right direction (normal + reverse)
    float dot = Vector3.Dot (facingParent ? parent.right : -parent.right, toCamera) * power;
    // Clamped so Asin stays defined.
    dot = Mathf.Clamp (dot, -1f, 1f);
    // Get angle to camera
    Quaternion goal = Quaternion.AngleAxis (Mathf.Asin (dot) * Mathf.Rad2Deg, parent.up);
    transform.localRotation = goal;

    // Determine X direction based on where the object is facing.
    float dot2 = Vector3.Dot (transform.forward, toCamera);
    // Keep track of X scale
    Vector3 scale = transform.localScale;
    // Flip direction immediately on a direction change.
    if (Mathf.Sign (dot2) != Mathf.Sign (last_dot)) {
      // On a side change the X scale jumps to the new sign, shrunk by power cubed; with power 0.6
      // that is 0.216, then the lerp below grows it back toward full size.
      scale.x = -Mathf.Sign (dot2) * power * power * power;
    }
    // Gently flip direction around.
    scale.x = Mathf.Lerp (scale.x, -Mathf.Sign (dot2), Time.deltaTime * flipSpeed);
    transform.localScale = scale;

    // Stored so the next frame can detect a change of side.
    last_dot = dot2;
  }
}
