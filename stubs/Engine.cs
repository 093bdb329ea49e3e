// Stand-in for the Unity engine: objects, components, the scene and the frame loop that the host drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    internal bool destroyed;
    public virtual string name { get; set; }

    public static implicit operator bool (Object o) => o != null && !o.destroyed;

    /// <summary>
    /// Removal is immediate here and calls no OnDisable or OnDestroy, while Unity defers
    /// destruction to the end of the frame and calls both.
    /// </summary>
    public static void Destroy (Object o) {
      if (o is GameObject g) {
        g.transform.SetParent (null, false);
        Engine.Remove (g);
      } else if (o is Component c) {
        c.gameObject.components.Remove (c);
        c.destroyed = true;
      }
    }

    /// <summary>
    /// Only a GameObject can be copied here, since a component original hands Copy a null; Unity
    /// also accepts a component and clones its whole object. MemberwiseClone copies fields
    /// shallowly, so cloned components share lists and arrays, which Unity copies.
    /// </summary>
    public static T Instantiate<T> (T original) where T : Object {
      var map = new Dictionary<Object, Object> ();
      var copy = Copy (original as GameObject, map);
      copy.name += "(Clone)";
      // Point the copied references to the copy, as Unity does.
      foreach (var c in map.Values.OfType<Component> ()) {
        foreach (var f in c.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
          if (f.GetValue (c) is Object o && map.TryGetValue (o, out var mapped)) {
            f.SetValue (c, mapped);
          }
        }
      }
      copy.Wake ();
      return (T)map[original];
    }

    static GameObject Copy (GameObject original, Dictionary<Object, Object> map) {
      var copy = new GameObject (original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
      map[original] = copy;
      map[original.transform] = copy.transform;
      copy.transform.localPosition = original.transform.localPosition;
      copy.transform.localRotation = original.transform.localRotation;
      copy.transform.localScale = original.transform.localScale;
      foreach (var c in original.components.Where (c => c is not Transform)) {
        var clone = (Component)c.MemberwiseClone ();
        clone.gameObject = copy;
        clone.awoken = clone.started = false;
        copy.components.Add (clone);
        map[c] = clone;
      }
      foreach (var child in original.transform.children) {
        Copy (child.gameObject, map).transform.SetParent (copy.transform, false);
      }
      return copy;
    }

    public static T FindObjectOfType<T> () where T : Object => Engine.Live<T> ().FirstOrDefault ();
  }

  public class GameObject : Object {
    internal List<Component> components = new List<Component> ();
    public Transform transform { get; }
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf { get; internal set; } = true;
    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject (string name) {
      this.name = name;
      transform = new Transform { gameObject = this };
      components.Add (transform);
      Engine.objects.Add (this);
    }

    /// <summary>
    /// Deactivating calls no OnDisable here, unlike Unity.
    /// </summary>
    public void SetActive (bool value) {
      bool was = activeSelf;
      activeSelf = value;
      if (value && !was) {
        Wake ();
      }
    }

    // Awake (once) and OnEnable for what has just become active.
    internal void Wake () {
      foreach (var c in components.ToList ()) {
        Engine.Wake (c);
      }
      foreach (var child in transform.children.Where (t => t.gameObject.activeSelf).ToList ()) {
        child.gameObject.Wake ();
      }
    }

    public T AddComponent<T> () where T : Component, new () => (T)AddComponent (typeof (T));

    Component AddComponent (Type type) {
      foreach (RequireComponent required in type.GetCustomAttributes (typeof (RequireComponent), true)) {
        if (!components.Any (required.type.IsInstanceOfType)) {
          AddComponent (required.type);
        }
      }
      var c = (Component)Activator.CreateInstance (type);
      c.gameObject = this;
      components.Add (c);
      Engine.Wake (c);
      return c;
    }

    public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

    // Calls the method on every component that has it, enabled or not.
    public void SendMessage (string method, object arg = null) {
      foreach (var c in components.ToList ()) {
        Engine.Call (c, method, arg);
      }
    }
  }

  public class Component : Object {
    internal bool awoken, started;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T> () => gameObject.GetComponent<T> ();

    public T GetComponentInParent<T> () {
      for (var t = transform; t != null; t = t.parent) {
        var c = t.gameObject.GetComponent<T> ();
        if (c != null) {
          return c;
        }
      }
      return default;
    }
  }

  public class Behaviour : Component {
    bool is_enabled = true;

    public bool enabled {
      get => is_enabled;
      // Disabling calls no OnDisable here, unlike Unity.
      set {
        bool was = is_enabled;
        is_enabled = value;
        if (value && !was && awoken && gameObject.activeInHierarchy) {
          Engine.Call (this, "OnEnable");
        }
      }
    }
  }

  public class MonoBehaviour : Behaviour {
  }

  public class Transform : Component {
    internal List<Transform> children = new List<Transform> ();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    public Transform parent { get; private set; }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    // Scale is left out of the chain, here and in TransformVector.
    public Vector3 position {
      get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
      set => localPosition = parent == null ? value : Quaternion.Inverse (parent.rotation) * (value - parent.position);
    }

    public Vector3 TransformVector (Vector3 v) => rotation * v;

    public Quaternion rotation {
      get => parent == null ? localRotation : parent.rotation * localRotation;
      set => localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value;
    }

    public void SetParent (Transform parent, bool worldPositionStays) {
      var world_position = position;
      var world_rotation = rotation;
      this.parent?.children.Remove (this);
      this.parent = parent;
      parent?.children.Add (this);
      if (worldPositionStays) {
        position = world_position;
        rotation = world_rotation;
      }
    }

    public Transform GetChild (int index) => children[index];

    public Transform Find (string path) {
      var t = this;
      foreach (var part in path.Split ('/')) {
        t = t?.children.Find (c => c.name == part);
      }
      return t;
    }
  }

  public class SerializeField : Attribute {
  }

  public class HideInInspector : Attribute {
  }

  public class RangeAttribute : Attribute {
    public RangeAttribute (float min, float max) {
    }
  }

  public class RequireComponent : Attribute {
    public Type type;
    public RequireComponent (Type type) => this.type = type;
  }

  public static class Time {
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
  }

  public static class Application {
    public static bool isPlaying => true;
  }

  // The host's side of the engine: the scene, the frame loop and what a scene file would set.
  public static class Engine {
    internal static List<GameObject> objects = new List<GameObject> ();

    // One frame of dt seconds, in Unity's order.
    public static void Frame (float dt = 0.02f) {
      Time.deltaTime = dt;
      Time.time += dt;
      Input.NextFrame ();
      Each ("Start", b => !b.started && (b.started = true));
      Each ("FixedUpdate");
      foreach (var body in Live<Rigidbody> ()) {
        body.Step (dt);
      }
      Each ("Update");
      Each ("LateUpdate");
      foreach (var text in Live<UI.Text> ()) {
        text.Rebuild ();
      }
    }

    // Empties the scene and restarts the clock.
    public static void Clear () {
      foreach (var g in objects.ToList ()) {
        Remove (g);
      }
      Time.time = 0f;
      Input.NextFrame ();
      Input.NextFrame ();
      Resources.stored.Clear ();
    }

    // Sets a field by name, as loading a scene sets a [SerializeField].
    public static void SetField (object target, string field, object value) {
      target.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue (target, value);
    }

    internal static List<T> Live<T> () => objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components).OfType<T> ().ToList ();

    static void Each (string message, Func<Behaviour, bool> when = null) {
      foreach (var b in Live<Behaviour> ()) {
        if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy && (when == null || when (b))) {
          Call (b, message);
        }
      }
    }

    internal static void Call (object target, string message, object arg = null) {
      var method = target.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      method?.Invoke (target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters ().Length == 0 ? null : new[] { arg }, null);
    }

    internal static void Wake (Component c) {
      if (!c.gameObject.activeInHierarchy) {
        return;
      }
      if (!c.awoken) {
        c.awoken = true;
        Call (c, "Awake");
      }
      if (c is Behaviour b && b.enabled && !c.destroyed) {
        Call (c, "OnEnable");
      }
    }

    internal static void Remove (GameObject g) {
      foreach (var child in g.transform.children.ToList ()) {
        Remove (child.gameObject);
      }
      objects.Remove (g);
      g.destroyed = true;
      g.components.ForEach (c => c.destroyed = true);
    }
  }
}
