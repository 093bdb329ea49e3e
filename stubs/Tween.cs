// Replacement for the DigitalRuby.Tween library, written from its callers: tweens of floats, vectors and
// rotations that the engine's frame loop advances.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DigitalRuby.Tween {
  public enum TweenState { Running, Stopped }

  /// <summary>
  /// The library's TweenStopBehavior also has Complete, which moves a stopped tween to its end
  /// value; this stub offers only DoNotModify.
  /// </summary>
  public enum TweenStopBehavior { DoNotModify }

  public interface ITween<T> {
    T CurrentValue { get; }
    float CurrentProgress { get; }
    TweenState State { get; }
  }

  public abstract class TweenBase {
    public TweenState State { get; internal set; } = TweenState.Running;
    internal abstract void Advance (float dt);
  }

  public class Tween<T> : TweenBase, ITween<T> {
    internal T start, end;
    internal float duration, time;
    internal Func<float, float> scale;
    internal Func<T, T, float, T> blend;
    internal Action<ITween<T>> progress, completion;
    public T CurrentValue { get; private set; }
    public float CurrentProgress { get; private set; }

    internal override void Advance (float dt) {
      time += dt;
      CurrentProgress = scale (Mathf.Clamp01 (time / duration));
      CurrentValue = blend (start, end, CurrentProgress);
      progress?.Invoke (this);
      if (time >= duration) {
        TweenFactory.RemoveTween (this, TweenStopBehavior.DoNotModify);
        completion?.Invoke (this);
      }
    }
  }

  public class FloatTween : Tween<float> {
  }

  public class Vector3Tween : Tween<Vector3> {
  }

  public class QuaternionTween : Tween<Quaternion> {
  }

  public static class TweenFactory {
    static List<TweenBase> running = new List<TweenBase> ();
    static GameObject runner;

    // A behaviour of the factory's own, whose Update advances every tween.
    class Runner : MonoBehaviour {
      void Update () {
        foreach (var tween in running.ToList ().Where (t => t.State == TweenState.Running)) {
          tween.Advance (Time.deltaTime);
        }
      }
    }

    static W Add<W, T> (W tween, T start, T end, float duration, Func<float, float> scale, Action<ITween<T>> progress,
                        Action<ITween<T>> completion, Func<T, T, float, T> blend) where W : Tween<T> {
      // Made again when the scene was emptied.
      if (!runner) {
        runner = new GameObject ("TweenFactory");
        runner.AddComponent<Runner> ();
        running.Clear ();
      }
      (tween.start, tween.end, tween.duration, tween.scale) = (start, end, duration, scale);
      (tween.progress, tween.completion, tween.blend) = (progress, completion, blend);
      running.Add (tween);
      return tween;
    }

    /// <summary>
    /// The key is ignored here, in each of the three overloads. In DigitalRuby.Tween a non-null key
    /// first removes any running tween that was added with the same key.
    /// </summary>
    public static FloatTween Tween (object key, float start, float end, float duration, Func<float, float> scaleFunc, Action<ITween<float>> progress, Action<ITween<float>> completion) =>
      Add (new FloatTween (), start, end, duration, scaleFunc, progress, completion, (a, b, p) => a + (b - a) * p);

    public static Vector3Tween Tween (object key, Vector3 start, Vector3 end, float duration, Func<float, float> scaleFunc, Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion) =>
      Add (new Vector3Tween (), start, end, duration, scaleFunc, progress, completion, (a, b, p) => a + (b - a) * p);

    public static QuaternionTween Tween (object key, Quaternion start, Quaternion end, float duration, Func<float, float> scaleFunc, Action<ITween<Quaternion>> progress, Action<ITween<Quaternion>> completion) =>
      Add (new QuaternionTween (), start, end, duration, scaleFunc, progress, completion, Quaternion.Lerp);

    // Stops the tween where it is.
    public static void RemoveTween (TweenBase tween, TweenStopBehavior stopBehavior) {
      tween.State = TweenState.Stopped;
      running.Remove (tween);
    }
  }

  public static class TweenScaleFunctions {
    public static float Linear (float t) => t;
    public static float CubicEaseIn (float t) => t * t * t;
    public static float CubicEaseOut (float t) => 1f - (1f - t) * (1f - t) * (1f - t);
    public static float CubicEaseInOut (float t) => t < 0.5f ? 4f * t * t * t : 1f - MathF.Pow (-2f * t + 2f, 3f) / 2f;
  }
}
