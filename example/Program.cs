// The start. It plays Unity's part: builds one scene in code, as a scene file would hold it, runs frames,
// does what the player and the engine would, and prints what each job ends on.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Demo {

  public const string crate_path = "Prefabs/Crate";

  public GameObject player, crate, sign, board, leaf, billboard, drone, ragdoll, prefab;
  public Animator animator;
  public Player hero;
  public Thing thing;
  public SignpostPopup popup;
  public PIDController pid;
  public ObjectPool pool = new ObjectPool ();

  public Demo () {
    // Clear empties Engine.objects, sets Time.time to 0, flushes pending and held keys and drops
    // stored resources, so every GameObject made below lands in an empty scene and every timing in
    // run counts from zero.
    Engine.Clear ();

    // The player at the origin, facing +z.
    player = new GameObject ("player") { tag = "Player" };
    var model = child (player, "model", Vector3.zero);
    child (model, "face", new Vector3 (0f, 1.6f, 0.2f)).AddComponent<Renderer> ();
    var neck = child (child (model, "rig", Vector3.up), "neckcontrolbone", new Vector3 (0f, 0.4f, 0f));
    child (neck, "attachbig", new Vector3 (0f, 0.3f, 0.5f));
    child (player, "heartemitter", new Vector3 (0f, 2f, 0f)).AddComponent<ParticleSystem> ();
    animator = player.AddComponent<Animator> ();
    player.AddComponent<Character> ();
    player.AddComponent<Collider> ();
    // AddComponent calls Awake and OnEnable at once, so Player wakes with the Animator, Character
    // and Collider above already on the object; Start waits for the first frame.
    hero = player.AddComponent<Player> ();

    var camera = new GameObject ("camera") { tag = "MainCamera" };
    // PlayerCamera's Start keeps its offset from the player, here (0, 3, -6) since the player
    // stands at the origin, and each LateUpdate puts the camera at the player's position plus that
    // offset plus pivotOffset.
    camera.transform.position = new Vector3 (0f, 3f, -6f);
    camera.AddComponent<Camera> ();
    camera.AddComponent<PlayerCamera> ();

    // A crate in front of the player, held by a handle on its top.
    crate = new GameObject ("crate") { layer = LayerMask.NameToLayer ("Action Zones") };
    crate.transform.position = new Vector3 (0f, 0f, 2f);
    child (crate, "attachpoint", new Vector3 (0f, 0.5f, 0f));
    // Added before Thing, whose Awake caches the AudioSource; added after it, on_grab would find
    // none and play no sound.
    crate.AddComponent<AudioSource> ();
    crate.AddComponent<Collider> ();
    // Thing carries RequireComponent(Rigidbody), so AddComponent adds a Rigidbody first, and run
    // relies on it when it reads the crate's body.
    thing = crate.AddComponent<Thing> ();
    thing.carryingCameraOffset = Vector3.up;
    // grabSound is private, so it is set by reflection as a scene load would; played(crate) later
    // lists it by this clip name once on_grab has played it.
    Engine.SetField (thing, "grabSound", new AudioClip { name = "grab" });

    // A signpost whose board pops up with a fancy text on it.
    sign = new GameObject ("signpost");
    sign.AddComponent<AudioSource> ();
    popup = sign.AddComponent<SignpostPopup> ();
    board = child (sign, "board", new Vector3 (0f, 2f, 0f));
    var fancy = board.AddComponent<FancyText> ();
    board.GetComponent<Text> ().text = "Hi,\nyou!";
    fancy.appearScale = new AnimationCurve (new Keyframe (0f, 0f), new Keyframe (0.2f, 1f));
    fancy.appearX = new AnimationCurve (new Keyframe (0f, -5f), new Keyframe (0.2f, 0f));
    fancy.appearY = new AnimationCurve (new Keyframe (0f, -10f), new Keyframe (0.2f, 0f));
    fancy.wobble = new AnimationCurve (new Keyframe (0f, 0f), new Keyframe (0.5f, 15f), new Keyframe (1f, 0f));
    fancy.delayChar = ',';
    fancy.noDelayChar = '!';
    // SetField looks the field up by its exact name; a misspelt name makes GetField return null,
    // and SetValue then throws.
    Engine.SetField (popup, "target", board.transform);
    Engine.SetField (popup, "text", fancy);
    Engine.SetField (popup, "popupSound", new AudioClip { name = "popup" });
    Engine.SetField (popup, "hideSound", new AudioClip { name = "hide" });

    // A leaf hanging from a tree.
    leaf = new GameObject ("leaf");
    leaf.transform.position = new Vector3 (-3f, 4f, 0f);
    // Kinematic, so Rigidbody.Step and AddForce leave it where it hangs until run clears the flag.
    leaf.AddComponent<Rigidbody> ().isKinematic = true;
    var sway = leaf.AddComponent<Leaf> ();
    Engine.SetField (sway, "sineFrequencyRange", new Vector2 (2f, 4f));
    Engine.SetField (sway, "sineForceRange", new Vector2 (1f, 2f));

    billboard = child (new GameObject ("stand"), "billboard", Vector3.zero);
    // Moving the parent carries the child: the billboard's world position is derived from the
    // stand's, giving (3, 0, 3) with its zero local offset.
    billboard.transform.parent.position = new Vector3 (3f, 0f, 3f);
    billboard.AddComponent<MildBillboard> ();

    drone = new GameObject ("drone");
    drone.transform.position = new Vector3 (0f, 1f, -4f);
    drone.AddComponent<Rigidbody> ();
    pid = drone.AddComponent<PIDController> ();
    pid.differentialGain = 6f;

    ragdoll = new GameObject ("ragdoll");
    ragdoll.AddComponent<Rigidbody> ();
    ragdoll.AddComponent<DisableCollision> ();

    // A prefab is an asset, not a live object of the scene.
    prefab = new GameObject ("crate prefab");
    // Made inactive before its components are added, so Engine.Wake gives them no Awake or
    // OnEnable, and Engine.Live leaves it out of every frame's Start, updates and body steps.
    prefab.SetActive (false);
    prefab.transform.position = new Vector3 (1f, 0f, 1f);
    prefab.AddComponent<Rigidbody> ();
    prefab.AddComponent<Poolable> ();
    Resources.Store (crate_path, prefab);

    new GameObject ("frog").AddComponent<Frog> ();

    // The animator controller starts standing with empty hands.
    animator.Play ("idle", 0);
    animator.Play ("empty", 1);
    // One frame of 0.02 s runs every Start before run presses the first key.
    frames (1);
  }

  /// <summary>
  /// SetParent with worldPositionStays false keeps the local values, so the position given is an
  /// offset from the parent; the face, for one, sits at (0, 1.6, 0.2) from model, which sits at the
  /// player's origin.
  /// </summary>
  static GameObject child (GameObject parent, string name, Vector3 position) {
    var go = new GameObject (name);
    go.transform.SetParent (parent.transform, false);
    go.transform.localPosition = position;
    return go;
  }

  /// <summary>
  /// Each Engine.Frame advances Time.time by 0.02 s, so frames(50) is one second of play.
  /// </summary>
  public static void frames (int count) {
    for (int i = 0; i < count; ++i) {
      Engine.Frame ();
    }
  }

  // Seen by Update in the next frame, by FixedUpdate in the one after.
  public static void press (KeyCode key) {
    Input.Press (key);
    // The pressed key moves into the held set when the first of these frames starts and out of it
    // when the second starts.
    frames (2);
  }

  // The pickup animation's event, then the controller's carrying state.
  public void pick_up () {
    player.SendMessage ("PickupEnd");
    // Layer 1 is the one the constructor set to empty; the host plays the controller's part in
    // moving it to the carrying state.
    animator.Play ("carrybig", 1);
    frames (10);
  }

  /// <summary>
  /// Physics here raises no trigger events, so the host calls the signpost's handler by name,
  /// passing the player's collider as its one argument.
  /// </summary>
  public void trigger (string message) => sign.SendMessage (message, player.GetComponent<Collider> ());

  // Each shown letter's height over its full height of 20.
  public float[] letter_scales () {
    // Four vertices per quad: a quad whose first and fourth vertex share an x has no width and is
    // skipped, and each other gives the y span from its first to its second vertex over 20, so a
    // letter 10 high yields 0.50.
    var v = board.GetComponent<CanvasRenderer> ().vertices;
    return Enumerable.Range (0, v.Length / 4).Where (i => v[i * 4 + 3].x != v[i * 4].x)
      .Select (i => (v[i * 4 + 1].y - v[i * 4].y) / 20f).ToArray ();
  }

  /// <summary>
  /// Clip names in the order played, joined by spaces, such as "popup hide"; go must have an
  /// AudioSource, or GetComponent yields null and reading played throws.
  /// </summary>
  public static string played (GameObject go) => string.Join (" ", go.GetComponent<AudioSource> ().played.Select (c => c.name));

  static void Main () {
    new Demo ().run ();
  }

  /// <summary>
  /// The steps share one scene and one clock, so each relies on what the earlier ones left, such as
  /// the pickup being done before the second Space press.
  /// </summary>
  void run () {
    var character = player.GetComponent<Character> ();
    var body = crate.GetComponent<Rigidbody> ();
    var attachpoint = crate.transform.Find ("attachpoint");

    press (KeyCode.Space);
    Console.WriteLine ($"grab: thing {hero.thing.name}, canMove {character.canMove}, carrying {animator.GetInteger ("carrying")}");
    pick_up ();
    Console.WriteLine ($"pickup: attachpoint under {attachpoint.parent.name} at {attachpoint.localPosition}, kinematic {body.isKinematic}, " +
                       $"collisions {body.detectCollisions}, camera pivot {hero.camera.pivotOffset}, canMove {character.canMove}, sound {played (crate)}");
    press (KeyCode.Space);
    Console.WriteLine ($"throw: parent {crate.transform.parent?.name ?? "none"}, kinematic {body.isKinematic}, velocity {body.velocity} " +
                       $"(5 along forward, 30 deg up), camera pivot {hero.camera.pivotOffset}");
    press (KeyCode.E);
    Console.WriteLine ($"hearts: playing {player.transform.Find ("heartemitter").GetComponent<ParticleSystem> ().isPlaying}");
    player.SendMessage ("ExpressionSmile");
    Console.WriteLine ($"smile: face offset {player.transform.Find ("model/face").GetComponent<Renderer> ().material.GetTextureOffset ("_MainTex")}");

    var hidden = board.transform.localScale;
    trigger ("OnTriggerEnter");
    // 20 frames are 0.4 s after the player enters; 17 more bring it to 0.74 s, when the letters
    // are measured, and 13 more to one full second.
    frames (20);
    var midway = board.transform.localScale;
    frames (17);
    var letters = letter_scales ();
    frames (13);
    var shown = board.transform.localScale;
    trigger ("OnTriggerExit");
    // 50 frames, one second, for the board to settle after the player leaves.
    frames (50);
    Console.WriteLine ($"signpost: hidden {hidden}, player enters: midway {midway}, up {shown}, player leaves: {board.transform.localScale}, sounds {played (sign)}");
    Console.WriteLine ($"fancy text \"Hi,\\nyou!\" 0.74 s in, letter scales {string.Join (" ", letters.Select (s => s.ToString ("F2")))}");

    var hanging = leaf.transform.position;
    // Time.time when the leaf is let go; the 100 frames below carry it 2 s further.
    var released = Time.time;
    leaf.GetComponent<Rigidbody> ().isKinematic = false;
    frames (100);
    var fallen = leaf.transform.position;
    // Contact is delivered by message, as the physics here raises no collision events; the 45
    // frames after it are 0.9 s of contact, and 10 more make 1.1 s.
    leaf.SendMessage ("OnCollisionEnter", new Collision ());
    frames (45);
    bool awake = leaf.GetComponent<Leaf> ().enabled;
    frames (10);
    Console.WriteLine ($"leaf: still at {hanging} until {released:F2} s, released: swayed to {fallen} facing {leaf.transform.forward}, " +
                       $"enabled after 0.9 s of contact {awake}, after 1.1 s {leaf.GetComponent<Leaf> ().enabled}");

    var behind = billboard.transform.localScale.x;
    var facing = billboard.transform.forward;
    // The camera follows in LateUpdate at its (0, 3, -6) offset, so it moves from z -6 to z 6,
    // from one side of the billboard at z 3 to the other.
    player.transform.position = new Vector3 (0f, 0f, 12f);
    frames (2);
    var flipped = billboard.transform.localScale.x;
    frames (30);
    Console.WriteLine ($"billboard: camera behind: facing {facing}, scale.x {behind:F2}; camera in front: facing {billboard.transform.forward}, " +
                       $"scale.x {flipped:F2}, then {billboard.transform.localScale.x:F2}");

    var start = drone.transform.position;
    pid.targetPosition = start + new Vector3 (2f, 1f, 0f);
    // 250 frames of 0.02 s are the 5 s that the output reports.
    frames (250);
    Console.WriteLine ($"pid: from {start} to {pid.targetPosition}, after 5 s at {drone.transform.position}");

    var first = pool.pop (crate_path);
    first.transform.position = new Vector3 (5f, 0f, 5f);
    pool.put_back (crate_path, first);
    bool active = first.activeSelf;
    var second = pool.pop (crate_path);
    Console.WriteLine ($"pool: popped {first.name}, put back (active {active}), popped the same {second == first} at {second.transform.position}");
    Console.WriteLine ($"disable collision: collisions {ragdoll.GetComponent<Rigidbody> ().detectCollisions}, " +
                       $"removed {ragdoll.GetComponent<DisableCollision> () == null}");
  }
}
