using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pretty gimmicky bit of text adornment.
/// Add to text objects to get 3 curves to affect motion with:
/// <list type="table">
///   <item>Appear - Determines the scale of each letter.</item>
///   <item>Wobble - Determines how much each letter wobbles.</item>
///   <item>Move - Determines how much a letter moves.</item>
/// </list>
/// Note: Essentially broken on 5.2 and a little weird on everything else, doesn't seem to be possible to modify the
///       text mesh in realtime, likely due to async delays across threads. It may be possible to address this
///       issue in the future.
/// </summary>
[RequireComponent (typeof (Text))]
public class FancyText : MonoBehaviour, IMeshModifier {
  /// <summary>
  /// Curve determining letter scale.
  /// </summary>
  [SerializeField]
  public AnimationCurve appearScale;
  /// <summary>
  /// Time to wait between displaying each letter in seconds.
  /// </summary>
  [SerializeField]
  public float appearDelay = 0.1f;
  /// <summary>
  /// Additional delay in seconds amount of time after the special letter until the next letter is displayed.
  /// </summary>
  [SerializeField]
  public float delayCharDelay = 0.2f;
  /// <summary>
  /// Curve determining letter X motion over time.
  /// </summary>
  [SerializeField]
  public AnimationCurve appearX;
  /// <summary>
  /// Curve determining letter y motion over time.
  /// </summary>
  [SerializeField]
  public AnimationCurve appearY;
  /// <summary>
  /// Curve determining letter wobbling over time.
  /// </summary>
  [SerializeField]
  public AnimationCurve wobble;
  /// <summary>
  /// A character to introduce a delay at.
  /// Use this in conjunction for a dialog-reminiscent experience.
  /// </summary>
  [SerializeField]
  public char delayChar;
  /// <summary>
  /// A character to remove the delay between character displays.
  /// Use this in conjunction for a dialog-reminiscent experience.
  /// </summary>
  [SerializeField]
  public char noDelayChar;

  private CanvasRenderer renderer;
  private Text text;
  private Mesh mesh;
  private Vector3[] centers;
  private Vector3[] verts_in;
  private Vector3[] verts_out;

  private float start_time;

  void Awake () {
    renderer = GetComponent<CanvasRenderer> ();
    text = GetComponent<Text> ();
  }

  void Update () {
    // Nothing to animate until ModifyMesh has filled the vertex arrays.
    if (verts_in == null || verts_in.Length == 0) {
      return;
    }

    float extra_delay = 0f;

    int visible_count = 0;
    // Bounded by both the string length and the generator's visible count so indexing text and
    // characters stays in range.
    for (
      int count = Mathf.Min (this.text.text.Length, this.text.cachedTextGenerator.characterCountVisible), i = 0;
      i < count;
      ++i
    ) {
      char character = text.text[i];

      if (character == delayChar) {
        extra_delay += delayCharDelay;
      } else if (character == noDelayChar) {
        extra_delay -= appearDelay;
      }

      // Don't consider non-displaying characters
      if (text.cachedTextGenerator.characters[i].charWidth <= 0f) {
        continue;
      }

      // Each visible letter starts appearDelay later than the previous one; a delayChar pushes
      // every later letter back by delayCharDelay, a noDelayChar pulls them forward by
      // appearDelay. With appearDelay 0.1, the third visible letter starts at 0.2s.
      float t = Time.time - start_time - visible_count * appearDelay - extra_delay;

      var offsets = new Vector3 (this.appearX?.Evaluate (t) ?? 0f, this.appearY?.Evaluate (t) ?? 0f);

      // Each character owns four consecutive vertices, so character i maps to vertices i*4 through
      // i*4+3.
      for (var vert_index = i * 4; vert_index < i * 4 + 4; ++vert_index) {
        var rotation = Quaternion.Euler (0f, 0f, this.wobble?.Evaluate (Time.time) ?? 0f);

        // verts_in holds offsets from the character center, so scaling and rotating here act
        // around each letter's own center.
        verts_out[vert_index] = this.centers[i] + rotation * verts_in[vert_index] * appearScale.Evaluate (t) +
                                offsets;
      }

      ++visible_count;
    }

    mesh.vertices = verts_out;
    renderer.SetMesh (mesh);
  }

  public void ModifyMesh (VertexHelper vh) {
    if (this.mesh == null) {
      this.mesh = new Mesh ();

      // Indicate that the mesh will change
      this.mesh.MarkDynamic ();
    }
    // The mesh is reused across calls; only its contents are replaced.
    vh.FillMesh (this.mesh);

    // The mutatable version of the vertices
    this.verts_in = this.mesh.vertices;
    // The output for each frame
    this.verts_out = new Vector3[this.verts_in.Length];
    // The centers of each character
    this.centers = new Vector3[this.verts_in.Length / 4];

    // Find the center of each character
    for (var i = 0; i < this.verts_in.Length; i += 4) {
      Vector3 center = new Vector3 ();
      for (var j = 0; j < 4; ++j) {
        center += this.verts_in[i + j];
      }
      // Average of the four quad corners.
      this.centers[i / 4] = center / 4f;
    }
    // Compute the displacement of the verts within the character from their center.
    for (int i = 0; i < this.verts_in.Length; ++i) {
      this.verts_in[i] -= this.centers[i / 4];
    }

    // On start playing do not modify the mesh so it displays correctly in editor
    if (Application.isPlaying) {
      // Clearing the helper stops the default text mesh from drawing while playing; Update pushes
      // the animated mesh to the renderer instead.
      vh.Clear ();
    }
  }

  public void ModifyMesh (Mesh mesh) {
  }

  /// <summary>
  /// Note: Must be called before animation can play (mesh must be created first).
  /// </summary>
  public void start () {
    // Letter times are measured from this moment.
    this.start_time = Time.time;
  }
}
