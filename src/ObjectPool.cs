using UnityEngine;
using System.Collections.Generic;
using Nito.Collections;

/// <summary>
/// Object pool manager.
/// </summary>
public class ObjectPool {

  Dictionary<string, Deque<GameObject>> free_objects;

  public ObjectPool () {
    this.free_objects = new Dictionary<string, Deque<GameObject>> ();
  }

  Deque<GameObject> get_or_create_deque (string resource_path) {
    Deque<GameObject> deque;
    if (!free_objects.TryGetValue (resource_path, out deque)) {
      deque = new Deque<GameObject> ();
      this.free_objects[resource_path] = deque;
      // Slot 0 always holds the loaded prefab; it serves as the template and is never handed out.
      deque.AddToFront (Resources.Load<GameObject> (resource_path));
    }

    return deque;
  }

  /// <summary>
  /// Retrieve a GameObject from the pool/create new GameObject if not available
  /// </summary>
  /// <returns>The active GameObject.</returns>
  public GameObject pop (string resource_path) {
    var deque = get_or_create_deque (resource_path);
    GameObject go;

    // Do not consume the original object.
    if (deque.Count > 1) {
      go = deque.RemoveFromBack ();
      // The pooled instance is reset against the template before reuse.
      go.GetComponent<Poolable> ().reset (deque[0]);
    } else {
      go = GameObject.Instantiate (deque[0]);
    }

    go.SetActive (true);
    return go;
  }

  /// <summary>
  /// Return GameObject to the pool.
  /// </summary>
  /// <param name="go">The GameObject to return.</param>
  public void put_back (string resource_path, GameObject go) {
    // Deactivated before storing so pooled objects are inactive until popped.
    go.SetActive (false);
    get_or_create_deque (resource_path).AddToBack (go);
  }
}
