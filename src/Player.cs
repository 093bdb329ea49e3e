using UnityEngine;
using System;
using DigitalRuby.Tween;

/// <summary>
/// Main player behaviour.
/// Handles carrying and expressions.
/// </summary>
[RequireComponent (typeof (UserControl))]
public class Player : MonoBehaviour {

  // How far in front of the player to pickup things.
  [SerializeField]
  private float pickupRadius = 3f;
  // How close an object has to be to be picked-
  [SerializeField]
  private float pickupRange = 5f;
  // How much grabbing power the player has.
  [SerializeField]
  [Range(0f, 3f)]
  public int strength = 3;

  // Player animator.
  Animator animator;
  // User-controllable player controls.
  UserControl control;
  // Non-User-controllable player functions.
  Character character;
  // Currently held object attach point.
  Transform thing_attachpoint;
  // Currently held object.
  [HideInInspector]
  public Thing thing = null;
  // Reference to camera
  [HideInInspector]
  public PlayerCamera camera;

  // Use this for initialization
  void Start () {
    this.animator = GetComponent<Animator> ();
    this.control = GetComponent<UserControl> ();
    this.character = GetComponent<Character> ();
    this.camera = GameObject.FindObjectOfType<PlayerCamera> ();
  }

  // Update is called once per frame
  void Update () {
    if (Input.GetKeyDown (KeyCode.E)) {
      // Hearts!
      transform.Find ("heartemitter").GetComponent<ParticleSystem> ().Play ();
    }
  }

  void FixedUpdate () {
    if (control.action) {
      // Grab if standing.
      if (thing == null && is_standing ()) {
        // The cast starts one unit up and one unit behind the player so objects right in front are
        // not missed by starting inside them.
        Ray ray = new Ray (this.transform.position + Vector3.up * 1f -
                           this.transform.forward * 1f, this.transform.forward);
        Debug.DrawRay (ray.origin, ray.direction * pickupRange, Color.blue, 2f, false);
        RaycastHit hit;
        if (Physics.SphereCast (ray, pickupRadius, out hit, pickupRange, LayerMask.GetMask ("Action Zones"), QueryTriggerInteraction.Collide)) {
          Thing thing = hit.transform.GetComponent<Thing>();
          // Weight zero counts as not grabbable; otherwise the player's strength must meet the
          // weight.
          if (thing != null && thing.canBeGrabbed && thing.weight > 0 && this.strength >= thing.weight) {
            this.thing = thing;
            // Movement stays locked until the pickup animation calls PickupEnd.
            character.canMove = false;
          }
        }
      }
      // Drop if carrying
      else if (thing != null && is_carrying ()) {
        // The attach point is detached from the bone and goes back under the thrown object, ready
        // for the next pickup.
        this.thing.transform.SetParent (null, true);
        this.thing_attachpoint.SetParent (this.thing.transform, true);
        var body = this.thing.GetComponent<Rigidbody> ();
        body.isKinematic = false;
        body.detectCollisions = true;
        // Tilts forward upward by throwAngle degrees around the player's right axis.
        Vector3 direction = Quaternion.AngleAxis (-this.thing.throwAngle, this.transform.right) * this.transform.forward;
        body.AddForce (direction * thing.throwForce, ForceMode.Impulse);
        this.thing = null;
        this.thing_attachpoint = null;
        camera.pivotOffset = Vector3.zero;
      }
    }

    // Drives the carry animation; the grab only takes effect once this state leads to the
    // PickupEnd event.
    animator.SetInteger ("carrying", this.thing != null ? (int)UserControl.Action.BIG : (int)UserControl.Action.EMPTY);
    // The action flag is consumed every physics step so one press triggers one grab or throw.
    control.clear ();
  }

  bool is_standing () {
    // Standing means idle or leaving walk on the base layer and nothing on the upper layer.
    return (animator.GetCurrentAnimatorStateInfo (0).IsName ("idle") ||
            animator.GetAnimatorTransitionInfo (0).IsName ("walk->idle")) &&
           animator.GetCurrentAnimatorStateInfo (1).IsName ("empty");
  }

  bool is_carrying () {
    return animator.GetCurrentAnimatorStateInfo (1).IsName ("carrybig") ||
           animator.GetCurrentAnimatorStateInfo (1).IsName ("deliverholdbig");
  }

  // Callback from animation events to start pickup.
  public void PickupBegin () {
  }

  // Callback from animation events to end pickup.
  public void PickupEnd () {
    // Skips when nothing is pending, or when the item is already attached so a repeated event does
    // nothing.
    if (this.thing == null || this.thing_attachpoint != null) {
      return;
    }

    this.thing.on_grab ();

    var object_transform = this.thing.transform;
    var body = this.thing.GetComponent<Rigidbody> ();
    // Carried objects are kinematic and non-colliding so they follow the bone without pushing the
    // player.
    body.isKinematic = true;
    body.detectCollisions = false;
    this.thing_attachpoint = object_transform.Find ("attachpoint");
    // Configure destination for carried item when picked up.
    this.thing_attachpoint.SetParent (this.transform.Find ("model/rig/neckcontrolbone/attachbig"), true);
    object_transform.SetParent (this.thing_attachpoint, true);

    // Animatedly shift the item to the front of the character.
    TweenFactory.Tween (null, this.thing_attachpoint.localPosition, Vector3.zero, 0.1f, TweenScaleFunctions.CubicEaseOut, (t) => {
      // Jesus this is ugly.
      if (this.thing_attachpoint) {
        this.thing_attachpoint.localPosition = t.CurrentValue;
      }
    }, (t) => { return; });
    // Animatedly shift the item to be in the correct orientation.
    TweenFactory.Tween (null, this.thing_attachpoint.localRotation, Quaternion.identity, 0.1f, TweenScaleFunctions.Linear, (t) => {
      // Jesus this is ugly.
      if (this.thing_attachpoint) {
        this.thing_attachpoint.localRotation = t.CurrentValue;
      }
    }, (t) => { return; });

    // Configure camera on pickup
    this.camera.pivotOffset = thing.carryingCameraOffset;
    // A player controller from another behaviour would be better here.
    this.character.canMove = true;
  }

  public void ExpressionSmile () {
    Transform face = this.transform.GetChild (0).Find ("face");
    // Shifts the face texture by a quarter of its width to show another expression.
    face.GetComponent<Renderer> ().material.SetTextureOffset ("_MainTex", new Vector2 (-0.25f, 0f));
  }
}
