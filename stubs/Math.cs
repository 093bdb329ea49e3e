// Stand-in for the Unity engine's maths: vectors, quaternions, Mathf, Random, Color.
using System;
using N = System.Numerics;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;

    public Vector2 (float x, float y) {
      this.x = x;
      this.y = y;
    }

    public override string ToString () => FormattableString.Invariant ($"({x:F2}, {y:F2})");
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3 (float x, float y, float z = 0f) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    Vector3 (N.Vector3 v) : this (v.X, v.Y, v.Z) {
    }

    internal N.Vector3 n => new N.Vector3 (x, y, z);

    public static Vector3 zero => new Vector3 (0f, 0f, 0f);
    public static Vector3 one => new Vector3 (1f, 1f, 1f);
    public static Vector3 up => new Vector3 (0f, 1f, 0f);
    public static Vector3 forward => new Vector3 (0f, 0f, 1f);
    public static Vector3 right => new Vector3 (1f, 0f, 0f);

    public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.n + b.n);
    public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.n - b.n);
    public static Vector3 operator - (Vector3 a) => new Vector3 (-a.n);
    public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.n * d);
    public static Vector3 operator * (float d, Vector3 a) => a * d;
    public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.n / d);
    public static Vector3 operator * (Quaternion q, Vector3 v) => new Vector3 (N.Vector3.Transform (v.n, q.n));

    public float magnitude => n.Length ();
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public void Normalize () => this = normalized;

    public static float Dot (Vector3 a, Vector3 b) => N.Vector3.Dot (a.n, b.n);

    public static Vector3 ProjectOnPlane (Vector3 vector, Vector3 normal) {
      float square = Dot (normal, normal);
      return square < 1e-12f ? vector : vector - normal * (Dot (vector, normal) / square);
    }

    public static Vector3 ClampMagnitude (Vector3 vector, float maxLength) =>
      vector.magnitude > maxLength ? vector.normalized * maxLength : vector;

    public override string ToString () => FormattableString.Invariant ($"({x:F2}, {y:F2}, {z:F2})");
  }

  public struct Quaternion {
    public float x, y, z, w;

    public Quaternion (float x, float y, float z, float w) {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    Quaternion (N.Quaternion q) : this (q.X, q.Y, q.Z, q.W) {
    }

    internal N.Quaternion n => new N.Quaternion (x, y, z, w);

    public static Quaternion identity => new Quaternion (0f, 0f, 0f, 1f);

    public static Quaternion AngleAxis (float angle, Vector3 axis) =>
      new Quaternion (N.Quaternion.CreateFromAxisAngle (axis.normalized.n, angle * Mathf.Deg2Rad));

    // Unity's order: around z, then x, then y.
    public static Quaternion Euler (float x, float y, float z) =>
      new Quaternion (N.Quaternion.CreateFromYawPitchRoll (y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

    public static Quaternion Inverse (Quaternion q) => new Quaternion (N.Quaternion.Inverse (q.n));

    // Normalised, along the shorter way.
    public static Quaternion Lerp (Quaternion a, Quaternion b, float t) => new Quaternion (N.Quaternion.Lerp (a.n, b.n, Mathf.Clamp01 (t)));

    public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (a.n * b.n);
  }

  public static class Mathf {
    public const float Deg2Rad = MathF.PI / 180f;
    public const float Rad2Deg = 180f / MathF.PI;

    public static float Min (float a, float b) => Math.Min (a, b);
    public static int Min (int a, int b) => Math.Min (a, b);
    public static float Max (float a, float b) => Math.Max (a, b);
    public static float Clamp (float value, float min, float max) => Math.Clamp (value, min, max);
    public static float Clamp01 (float value) => Math.Clamp (value, 0f, 1f);
    public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01 (t);
    public static float InverseLerp (float a, float b, float value) => a != b ? Clamp01 ((value - a) / (b - a)) : 0f;
    public static float Sin (float f) => MathF.Sin (f);
    public static float Asin (float f) => MathF.Asin (f);
    // 1 for zero, as Unity.
    public static float Sign (float f) => f >= 0f ? 1f : -1f;
  }

  public static class Random {
    /// <summary>
    /// The maximum is never returned here, as NextDouble stays below 1, while Unity's float Range
    /// includes it.
    /// </summary>
    public static float Range (float min, float max) => min + (float)System.Random.Shared.NextDouble () * (max - min);
  }

  public struct Color {
    public float r, g, b, a;

    public static Color blue => new Color { b = 1f, a = 1f };
  }

  public static class Debug {
    // Draws nothing: there is no renderer.
    public static void DrawRay (Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) {
    }
  }
}
