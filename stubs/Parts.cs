// Stand-in for the Unity engine's input, animator, particles, renderer, camera, audio and resources.
// Nothing is drawn or heard: what would be is kept where the host can read it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public enum KeyCode { Space, E }

  public static class Input {
    static HashSet<KeyCode> pressed = new HashSet<KeyCode> (), down = new HashSet<KeyCode> ();

    // The host presses a key: GetKeyDown sees it during the next frame.
    public static void Press (KeyCode key) => pressed.Add (key);

    public static bool GetKeyDown (KeyCode key) => down.Contains (key);

    internal static void NextFrame () {
      down = pressed;
      pressed = new HashSet<KeyCode> ();
    }
  }

  // The host plays the animator controller's part: it sets each layer's state with Play.
  public class Animator : Behaviour {
    Dictionary<string, int> integers = new Dictionary<string, int> ();
    Dictionary<int, string> states = new Dictionary<int, string> ();

    public void SetInteger (string name, int value) => integers[name] = value;
    public int GetInteger (string name) => integers.GetValueOrDefault (name);
    public void Play (string stateName, int layer) => states[layer] = stateName;
    public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layer) => new AnimatorStateInfo { state = states.GetValueOrDefault (layer) };
    // No transitions in the stand-in.
    public AnimatorTransitionInfo GetAnimatorTransitionInfo (int layer) => new AnimatorTransitionInfo ();
  }

  public struct AnimatorStateInfo {
    internal string state;
    public bool IsName (string name) => state == name;
  }

  public struct AnimatorTransitionInfo {
    public bool IsName (string name) => false;
  }

  public class ParticleSystem : Component {
    public bool isPlaying { get; private set; }
    public void Play () => isPlaying = true;
  }

  public class Renderer : Component {
    Material made;
    public Material material => made ??= new Material ();
  }

  public class Material : Object {
    Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2> ();
    public void SetTextureOffset (string name, Vector2 value) => offsets[name] = value;
    public Vector2 GetTextureOffset (string name) => offsets.GetValueOrDefault (name);
  }

  public class Camera : Behaviour {
    public static Camera main => Engine.Live<Camera> ().FirstOrDefault (c => c.enabled && c.tag == "MainCamera");
  }

  public class AudioClip : Object {
  }

  public class AudioSource : Behaviour {
    // The clips played so far.
    public List<AudioClip> played = new List<AudioClip> ();
    public void PlayOneShot (AudioClip clip) => played.Add (clip);
  }

  public static class Resources {
    internal static Dictionary<string, Object> stored = new Dictionary<string, Object> ();

    // The host stores an asset under a path, as Unity's asset database would hold it.
    public static void Store (string path, Object asset) => stored[path] = asset;

    public static T Load<T> (string path) where T : Object => stored.GetValueOrDefault (path) as T;
  }
}
