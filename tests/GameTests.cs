/*
 * Runs the example's behaviours end to end through a Demo built for each test, since xUnit makes a
 * new GameTests for every case. Each test changes the scene through key presses, messages sent to
 * objects, trigger calls and Demo.frames steps, then reads back transforms, rigidbodies, animator
 * values, sounds and tween state. Frame counts matter: they decide how far a tween, timer or
 * physics body has moved when an assertion runs. Private state with no public member, such as
 * SignpostPopup's size_tween, is read by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using DigitalRuby.Tween;
using UnityEngine;
using Xunit;

// The stand-in's scene is static: one test at a time, each on the example's scene, built anew.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {

  Demo demo = new Demo ();

  Rigidbody crate_body => demo.crate.GetComponent<Rigidbody> ();

  /// <summary>
  /// True while the Character lets the player walk. A grab clears it, and PickupEnd sets it again.
  /// </summary>
  bool can_move => demo.player.GetComponent<Character> ().canMove;

  // A grab, and the reasons it is refused.
  [Theory]
  [InlineData ("")]
  [InlineData ("too heavy")]
  [InlineData ("weight 0")]
  [InlineData ("cannot be grabbed")]
  [InlineData ("walking")]
  [InlineData ("out of range")]
  public void grab (string refusal) {
    // An empty refusal leaves the setup as built, so that case must grab. Each other case changes
    // one condition before Space is pressed.
    switch (refusal) {
      case "too heavy": demo.thing.weight = 4; break;
      case "weight 0": demo.thing.weight = 0; break;
      case "cannot be grabbed": demo.thing.canBeGrabbed = false; break;
      case "walking": demo.animator.Play ("walk", 0); break;
      case "out of range": demo.crate.transform.position = new Vector3 (0f, 0f, 9f); break;
    }
    Demo.press (KeyCode.Space);
    // Refused: nothing is held, the player can still move and carrying stays 0. Grabbed: the thing
    // is held, movement is locked and carrying is 1.
    bool grabbed = refusal == "";
    Assert.Equal (grabbed ? demo.thing : null, demo.hero.thing);
    Assert.Equal (!grabbed, can_move);
    Assert.Equal (grabbed ? 1 : 0, demo.animator.GetInteger ("carrying"));
  }

  // A repeated PickupEnd does nothing.
  [Fact]
  public void pickup_end_attaches_the_thing_to_the_bone_once () {
    Demo.press (KeyCode.Space);
    demo.player.SendMessage ("PickupEnd");
    // The crate hangs from an attach point, and that point is a child of the attachbig bone rather
    // than of the bone itself.
    var attachpoint = demo.crate.transform.parent;
    Assert.Same (demo.player.transform.Find ("model/rig/neckcontrolbone/attachbig"), attachpoint.parent);
    Assert.True (crate_body.isKinematic);
    Assert.False (crate_body.detectCollisions);
    Assert.Equal (Vector3.up, demo.hero.camera.pivotOffset);
    Assert.True (can_move);
    // After four frames the attach point is still off the bone's origin. It reaches it within
    // three decimals on the fifth frame.
    Demo.frames (4);
    Assert.NotEqual (0f, attachpoint.localPosition.magnitude, 3);
    Demo.frames (1);
    Assert.Equal (0f, attachpoint.localPosition.magnitude, 3);
    // A second PickupEnd must not play the sound again or reparent the crate.
    demo.player.SendMessage ("PickupEnd");
    Assert.Single (demo.crate.GetComponent<AudioSource> ().played);
    Assert.Same (attachpoint, demo.crate.transform.parent);
  }

  // A throw, only from a carrying state of the upper layer.
  [Fact]
  public void throw_from_carrying_states_only () {
    Demo.press (KeyCode.Space);
    demo.pick_up ();
    // pickupbig on layer 1 is not a carrying state, so this Space press keeps the thing.
    // deliverholdbig, set next, is a carrying state, so the press after it throws.
    demo.animator.Play ("pickupbig", 1);
    Demo.press (KeyCode.Space);
    Assert.NotNull (demo.hero.thing);
    demo.animator.Play ("deliverholdbig", 1);
    Demo.press (KeyCode.Space);
    Assert.Null (demo.hero.thing);
    Assert.Null (demo.crate.transform.parent);
    Assert.False (crate_body.isKinematic);
    Assert.True (crate_body.detectCollisions);
    // The velocity has length 5 and rises at 30 degrees: 5·sin 30° = 2.5 upward and 5·cos 30° ≈
    // 4.33 along z.
    Assert.Equal ("(0.00, 2.50, 4.33)", crate_body.velocity.ToString ());
    Assert.Equal (Vector3.zero, demo.hero.camera.pivotOffset);
  }

  [Fact]
  public void e_plays_hearts () {
    Demo.press (KeyCode.E);
    Assert.True (demo.player.transform.Find ("heartemitter").GetComponent<ParticleSystem> ().isPlaying);
  }

  [Fact]
  public void smile_shifts_the_face_texture () {
    demo.player.SendMessage ("ExpressionSmile");
    var face = demo.player.transform.Find ("model/face").GetComponent<Renderer> ();
    Assert.Equal (new Vector2 (-0.25f, 0f), face.material.GetTextureOffset ("_MainTex"));
  }

  // A pop-up cut short by hide stops its tween.
  [Fact]
  public void signpost_pops_up_and_hides () {
    var board = demo.board.transform;
    Assert.Equal (Vector3.zero, board.localScale);
    demo.trigger ("OnTriggerEnter");
    Demo.frames (20);
    // Twenty frames in, the pop-up is partway: the scale is not yet Vector3.one, the value
    // signpost_trigger_rules sees once it has settled.
    Assert.Equal ("(0.50, 1.38, 0.50)", board.localScale.ToString ());
    // Read by field name through reflection, so renaming size_tween fails this test only when it
    // runs.
    var size_tween = (FloatTween)typeof (SignpostPopup).GetField ("size_tween", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (demo.popup);
    demo.trigger ("OnTriggerExit");
    // Leaving stops the pop-up tween at once, before any frame, so it cannot fight the hide.
    Assert.Equal (TweenState.Stopped, size_tween.State);
    Demo.frames (45);
    Assert.Equal (Vector3.zero, board.localScale);
    Assert.Equal ("popup hide", Demo.played (demo.sign));
  }

  // The text starts on the first entry only; the sign ignores leaving while carried and triggers while disabled.
  [Fact]
  public void signpost_trigger_rules () {
    demo.trigger ("OnTriggerEnter");
    Demo.frames (50);
    // Parenting the sign to the player makes it carried. The exit that follows must leave the
    // board at full size.
    demo.sign.transform.SetParent (demo.player.transform, true);
    demo.trigger ("OnTriggerExit");
    Demo.frames (50);
    Assert.Equal (Vector3.one, demo.board.transform.localScale);
    demo.sign.transform.SetParent (null, true);
    demo.trigger ("OnTriggerExit");
    // A second entry must not restart the text: one frame later every letter is still at scale 1.
    demo.trigger ("OnTriggerEnter");
    Demo.frames (1);
    Assert.All (demo.letter_scales (), s => Assert.Equal (1f, s));
    // A disabled popup ignores the exit, so the board stays full size.
    demo.popup.enabled = false;
    demo.trigger ("OnTriggerExit");
    Demo.frames (50);
    Assert.Equal (Vector3.one, demo.board.transform.localScale);
  }

  // ',' delays the later letters, '!' shows with the letter before it, '\n' is skipped.
  [Fact]
  public void fancy_text_letters_appear_one_after_another () {
    // Past the wobble, which plays in the first second.
    Demo.frames (50);
    demo.trigger ("OnTriggerEnter");
    Demo.frames (37);
    // Rounded to two places so small float differences in the letter tweens do not fail the
    // comparison.
    Assert.Equal (new[] { 1, 1, 1, 1, 0.7, 0.2, 0.2 }, demo.letter_scales ().Select (s => Math.Round (s, 2)));
  }

  // Still while hanging; it switches off after sleepTime of contact in all.
  [Fact]
  public void leaf_falls_sways_and_sleeps () {
    var leaf = demo.leaf.transform;
    var hanging = leaf.position;
    // While the leaf is kinematic, twenty frames leave its position unchanged.
    Demo.frames (20);
    Assert.Equal (hanging, leaf.position);
    demo.leaf.GetComponent<Rigidbody> ().isKinematic = false;
    // Select is lazy. The 50 frames run only when Distinct().Count() enumerates facings on the
    // next line, and enumerating it again would step 50 more.
    var facings = Enumerable.Range (0, 50).Select (i => { Demo.frames (1); return leaf.forward; });
    Assert.True (facings.Distinct ().Count () > 1);
    Assert.NotEqual (hanging, leaf.position);
    demo.leaf.SendMessage ("OnCollisionEnter", new Collision ());
    Demo.frames (30);
    demo.leaf.SendMessage ("OnCollisionExit", new Collision ());
    // Thirty frames of contact, then fifty frames apart from the ground, leave the leaf enabled.
    Demo.frames (50);
    Assert.True (demo.leaf.GetComponent<Leaf> ().enabled);
    demo.leaf.SendMessage ("OnCollisionEnter", new Collision ());
    // Contact now totals 30 + 19 = 49 frames, and the leaf is still on. At 30 + 21 = 51 it is off,
    // so the time counts across separate contacts.
    Demo.frames (19);
    Assert.True (demo.leaf.GetComponent<Leaf> ().enabled);
    Demo.frames (2);
    Assert.False (demo.leaf.GetComponent<Leaf> ().enabled);
  }

  // The turn shrinks with distance; a change of side flips the X scale at once.
  [Fact]
  public void billboard_turns_and_flips () {
    var billboard = demo.billboard.transform;
    Demo.frames (30);
    // A forward of (0.31, 0, 0.95) is turned about 18 degrees (sin⁻¹ 0.31).
    Assert.Equal ("(0.31, 0.00, 0.95)", billboard.forward.ToString ());
    Assert.Equal (1f, billboard.localScale.x, 2);
    demo.player.transform.position = new Vector3 (0f, 0f, 12f);
    Demo.frames (2);
    // With the player at z = 12 the turn goes to the other side, about 30 degrees (sin⁻¹ 0.5).
    Assert.Equal ("(-0.50, 0.00, 0.86)", billboard.forward.ToString ());
    // Two frames after the switch the X scale is already negative. It settles at -1 within 30 more
    // frames.
    Assert.Equal (-0.46f, billboard.localScale.x, 2);
    Demo.frames (30);
    Assert.Equal (-1f, billboard.localScale.x, 2);
  }

  [Fact]
  public void billboard_on_validate_keeps_distances_consistent () {
    var billboard = demo.billboard.GetComponent<MildBillboard> ();
    billboard.farCameraDistance = -1f;
    demo.billboard.SendMessage ("OnValidate");
    // A negative far distance is raised to 0.01, and the close distance ends equal to it, so close
    // never exceeds far.
    Assert.Equal (0.01f, billboard.farCameraDistance);
    Assert.Equal (0.01f, billboard.closeCameraDistance);
  }

  // In world coordinates and in those of a turned parent.
  [Theory]
  [InlineData (true)]
  [InlineData (false)]
  public void pid_reaches_its_target (bool world) {
    // The carrier is moved by 5 along x and turned 90 degrees about y, so world and local
    // coordinates differ. The target is then reached in whichever space worldCoordinates picks.
    demo.drone.transform.SetParent (new GameObject ("carrier").transform, true);
    demo.drone.transform.parent.position = new Vector3 (5f, 0f, 0f);
    demo.drone.transform.parent.rotation = Quaternion.Euler (0f, 90f, 0f);
    demo.pid.worldCoordinates = world;
    demo.pid.targetPosition = new Vector3 (2f, 2f, -4f);
    Demo.frames (250);
    var reached = world ? demo.drone.transform.position : demo.drone.transform.localPosition;
    Assert.True ((reached - new Vector3 (2f, 2f, -4f)).magnitude < 0.05f);
  }

  [Fact]
  public void pid_force_never_exceeds_maximum () {
    demo.pid.maximumForce = 1f;
    // The target is far away, so the force is at its cap of 1 throughout. The speed after ten
    // frames then follows from that cap alone.
    demo.pid.targetPosition = new Vector3 (100f, 1f, -4f);
    Demo.frames (10);
    Assert.Equal (0.2f, demo.drone.GetComponent<Rigidbody> ().velocity.magnitude, 4);
  }

  // The prefab kept in slot 0 is never handed out.
  [Fact]
  public void pool_reuses_what_is_put_back () {
    var first = demo.pool.pop (Demo.crate_path);
    first.transform.position = new Vector3 (5f, 0f, 5f);
    // Putting an object back deactivates it. The next pop returns that same object, active again
    // and moved back to the prefab's position.
    demo.pool.put_back (Demo.crate_path, first);
    Assert.False (first.activeSelf);
    Assert.Same (first, demo.pool.pop (Demo.crate_path));
    Assert.True (first.activeSelf);
    Assert.Equal (demo.prefab.transform.position, first.transform.position);
    // With first still out, the pool must make a new object rather than hand out first or the
    // prefab.
    var second = demo.pool.pop (Demo.crate_path);
    Assert.NotSame (demo.prefab, second);
    Assert.NotSame (first, second);
  }

  [Fact]
  public void disable_collision_removes_itself () {
    // No frames are stepped before these checks. By the time Demo is built, the ragdoll's
    // collisions are off and DisableCollision has removed itself.
    Assert.False (demo.ragdoll.GetComponent<Rigidbody> ().detectCollisions);
    Assert.Null (demo.ragdoll.GetComponent<DisableCollision> ());
  }
}
