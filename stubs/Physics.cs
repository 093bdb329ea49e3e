// Stand-in for the Unity engine's physics: bodies that integrate their velocity (no gravity, no collision
// response), colliders that are points at their position, sphere casts and named layers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public enum ForceMode { Force, Impulse }

  public enum QueryTriggerInteraction { Collide }

  public class Rigidbody : Component {
    public float mass = 1f;
    public Vector3 velocity;
    public bool isKinematic;
    public bool detectCollisions = true;
    public Vector3 worldCenterOfMass => transform.position;

    public void AddForce (Vector3 force, ForceMode mode = ForceMode.Force) {
      if (!isKinematic) {
        velocity += force / mass * (mode == ForceMode.Force ? Time.deltaTime : 1f);
      }
    }

    // No torque in the stand-in.
    public void AddForceAtPosition (Vector3 force, Vector3 position) => AddForce (force);

    internal void Step (float dt) {
      if (!isKinematic) {
        transform.position += velocity * dt;
      }
    }
  }

  public class Collider : Component {
  }

  public class Collision {
  }

  public struct Ray {
    public Vector3 origin, direction;

    public Ray (Vector3 origin, Vector3 direction) {
      this.origin = origin;
      this.direction = direction.normalized;
    }
  }

  public struct RaycastHit {
    public Transform transform;
  }

  public static class Physics {
    // The nearest collider in the mask within radius of the segment that the sphere sweeps.
    public static bool SphereCast (Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) {
      hit = default;
      float nearest = float.MaxValue;
      foreach (var c in Engine.Live<Collider> ().Where (c => (layerMask & 1 << c.gameObject.layer) != 0)) {
        var to = c.transform.position - ray.origin;
        float along = Mathf.Clamp (Vector3.Dot (to, ray.direction), 0f, maxDistance);
        if ((to - ray.direction * along).magnitude <= radius && along < nearest) {
          nearest = along;
          hit.transform = c.transform;
        }
      }
      return hit.transform != null;
    }
  }

  public static class LayerMask {
    // Unity keeps layer names in its project settings; the stand-in learns them from use, from 8 on.
    static Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };

    public static int NameToLayer (string name) {
      if (!layers.TryGetValue (name, out int layer)) {
        layers[name] = layer = 7 + layers.Count;
      }
      return layer;
    }

    public static int GetMask (params string[] names) => names.Aggregate (0, (mask, name) => mask | 1 << NameToLayer (name));
  }
}
