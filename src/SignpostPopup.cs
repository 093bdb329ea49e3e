/*
 * Pops a target transform up and shrinks it away as the player enters or leaves this object's
 * trigger, and can play a sound for each. pop_up and hide each flip the visible flag, cancel any
 * running size tween and start a new one, so repeated calls in the same state do nothing. The text
 * starts only on the first entry.
 */
using UnityEngine;
using DigitalRuby.Tween;
using UnityEngine.UI;

public class SignpostPopup : MonoBehaviour {
	[SerializeField] float duration = 0.8f;
	[SerializeField] float targetScale = 1f;
	[SerializeField] bool startHidden = true;
	[SerializeField] Transform target;
	[SerializeField] FancyText text;
	[SerializeField] AudioClip popupSound;
	[SerializeField] AudioClip hideSound;
	AudioSource source;
	FloatTween size_tween;
	
	bool seen_once = false;
	
	bool visible;
	
	/// <summary>
	/// Quartic that runs from 0 at t=0 to 1 at t=1 but overshoots in between: t=0.5 gives
	/// -0.125+1.25-3.75+4 = 1.375.
	/// </summary>
	static float size_ease_out(float t) {
		float t2 = t*t;
		float t3 = t2*t;
		return t2*t2*-2 + t3*10 + t2*-15  + t*8;
	}
	
	void Awake() {
		source = GetComponent<AudioSource>();
	}
	
	void Start() {
		visible = !startHidden;
		// Collapses the target to zero so it stays invisible until the first pop_up.
		if (!visible){ target.localScale = Vector3.zero; }
	}
	
	public void pop_up() {

		if (visible) { return; }

		visible = true;
		
		// STOP ANY PLAYING TWEENS
        if (size_tween != null && size_tween.State == TweenState.Running)
        {
            // Stops the old tween from writing scale; the new tween always starts from its own
            // fixed start value.
            TweenFactory.RemoveTween(size_tween, TweenStopBehavior.DoNotModify);
		}
		
		size_tween = TweenFactory.Tween(null, 0, targetScale, duration, TweenScaleFunctions.CubicEaseInOut, t => {
			// Size interpolation
			float vert_scale = size_ease_out(t.CurrentProgress) * targetScale;
			// Width and depth follow the eased value, while height uses the overshooting curve, so
			// the sign stretches taller before settling.
			target.localScale = new Vector3(t.CurrentValue, vert_scale, t.CurrentValue);
		}, t => {
		});
		
		if (source != null && popupSound != null) {
			source.PlayOneShot(popupSound);
		}
	}
	
	public void hide() {
		
		if (!visible) { return; }
		
		visible = false;
		
		// STOP ANY PLAYING TWEENS
        if (size_tween != null && size_tween.State == TweenState.Running)
        {
            TweenFactory.RemoveTween(size_tween, TweenStopBehavior.DoNotModify);
		}
		
		size_tween = TweenFactory.Tween(null, targetScale, 0, duration, TweenScaleFunctions.CubicEaseOut, t => {
			// Size interpolation
			float other_scale = TweenScaleFunctions.CubicEaseIn(1.0f - t.CurrentProgress) * targetScale;
			target.localScale = new Vector3(other_scale, t.CurrentValue, other_scale);
		}, t => {
		});
		
		if (source != null && hideSound != null) {
			source.PlayOneShot(hideSound);
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (!enabled) { return; }
		
		if (other.tag == "Player") {
			pop_up();
			// Starts the text only on the first player entry.
			if (!seen_once) {
				text.start();
				seen_once = true;
			}
		}
	}

	void OnTriggerExit(Collider other) {
		if (!enabled) { return; }

		// ignore while this popup is attached to the player
		if (transform.GetComponentInParent<Player>() != null)
		{
			return;
		}

		if (other.tag == "Player") {
			hide();
		}
	}
}
