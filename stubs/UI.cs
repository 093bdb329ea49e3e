// Stand-in for Unity's UI: a Text laid out on one line, its mesh, the mesh modifiers and animation curves.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class CanvasRenderer : Component {
    // The vertices last drawn, for the host to read.
    public Vector3[] vertices = new Vector3[0];
    public void SetMesh (Mesh mesh) => vertices = mesh.vertices;
  }

  public class Mesh : Object {
    Vector3[] held = new Vector3[0];
    public Vector3[] vertices { get => (Vector3[])held.Clone (); set => held = (Vector3[])value.Clone (); }
    public void MarkDynamic () {
    }
  }

  public struct Keyframe {
    public float time, value;

    public Keyframe (float time, float value) {
      this.time = time;
      this.value = value;
    }
  }

  // Linear between keys, flat past the first and the last.
  public class AnimationCurve {
    Keyframe[] keys;

    public AnimationCurve (params Keyframe[] keys) => this.keys = keys;

    /// <summary>
    /// Unity interpolates with each key's tangents, and the Keyframe(time, value) constructor sets
    /// them to zero, so Unity eases in and out between two keys. This stub moves at a constant
    /// rate.
    /// </summary>
    public float Evaluate (float time) {
      int next = System.Array.FindIndex (keys, k => k.time > time);
      if (next <= 0) {
        return next == 0 ? keys[0].value : keys[^1].value;
      }
      var a = keys[next - 1];
      return Mathf.Lerp (a.value, keys[next].value, Mathf.InverseLerp (a.time, keys[next].time, time));
    }
  }
}

namespace UnityEngine.UI {
  public interface IMeshModifier {
    void ModifyMesh (VertexHelper vh);
    void ModifyMesh (Mesh mesh);
  }

  public class VertexHelper {
    internal List<Vector3> vertices = new List<Vector3> ();
    public void FillMesh (Mesh mesh) => mesh.vertices = vertices.ToArray ();
    public void Clear () => vertices.Clear ();
  }

  public struct UICharInfo {
    public float charWidth;
  }

  public class TextGenerator {
    public int characterCountVisible;
    public IList<UICharInfo> characters = new List<UICharInfo> ();
  }

  [RequireComponent (typeof (CanvasRenderer))]
  public class Text : MonoBehaviour {
    string shown = "";
    bool dirty = true;
    public TextGenerator cachedTextGenerator { get; } = new TextGenerator ();

    public string text {
      get => shown;
      set {
        shown = value;
        dirty = true;
      }
    }

    // Each character a quad (bottom-left, top-left, top-right, bottom-right) 10 wide and 20 tall; '\n' none.
    internal void Rebuild () {
      if (!dirty) {
        return;
      }
      dirty = false;
      var vh = new VertexHelper ();
      var characters = new List<UICharInfo> ();
      float x = 0f;
      foreach (char c in shown) {
        float width = c == '\n' ? 0f : 10f, height = c == '\n' ? 0f : 20f;
        vh.vertices.AddRange (new[] { new Vector3 (x, 0f), new Vector3 (x, height), new Vector3 (x + width, height), new Vector3 (x + width, 0f) });
        characters.Add (new UICharInfo { charWidth = width });
        x += width;
      }
      cachedTextGenerator.characters = characters;
      cachedTextGenerator.characterCountVisible = shown.Length;
      foreach (var modifier in gameObject.components.OfType<IMeshModifier> ().ToList ()) {
        modifier.ModifyMesh (vh);
      }
      var mesh = new Mesh ();
      vh.FillMesh (mesh);
      GetComponent<CanvasRenderer> ().SetMesh (mesh);
    }
  }
}
