// Stand-in for Unity's vectors, rotations and Transform, not the engine: the math that the scripts
// call, done for real.
using System;
using System.Globalization;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2 (float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero { get { return new Vector2(0f, 0f); } }
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
    public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
    public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
    public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
    public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
    public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

    /// <summary>
    /// Any index but 0 or 1 gives z here, where Unity throws IndexOutOfRangeException.
    /// </summary>
    public float this[int index] { get { return index == 0 ? x : index == 1 ? y : z; } }
    public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }
    public Vector3 normalized { get { float length = magnitude; return length > 1e-5f ? this / length : zero; } }

    public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator / (Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

    public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
    public static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
    public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }

    public override string ToString () {
      return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }
  }

  public struct Quaternion {
    const float Deg2Rad = (float)(Math.PI / 180.0);
    public float x, y, z, w;
    public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

    public static Quaternion operator * (Quaternion a, Quaternion b) {
      return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator * (Quaternion q, Vector3 v) {
      Vector3 axis = new Vector3(q.x, q.y, q.z);
      Vector3 t = Vector3.Cross(axis, v) * 2f;
      return v + t * q.w + Vector3.Cross(axis, t);
    }

    public static Quaternion Inverse (Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    public static Quaternion AngleAxis (float angle, Vector3 axis) {
      float half = angle * Deg2Rad / 2f;
      Vector3 v = axis.normalized * (float)Math.Sin(half);
      return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
    }

    /// <summary>Rotates about z, then x, then y, as the engine does.</summary>
    public static Quaternion Euler (float x, float y, float z) {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    }

    public Vector3 eulerAngles {
      get {
        float pitch = (float)Math.Asin(Math.Clamp(-2f * (y * z - w * x), -1f, 1f));
        float yaw = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
        float roll = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
        return new Vector3(Wrap(pitch / Deg2Rad), Wrap(yaw / Deg2Rad), Wrap(roll / Deg2Rad));
      }
      set { this = Euler(value.x, value.y, value.z); }
    }

    static float Wrap (float degrees) {
      degrees %= 360f;
      return degrees < 0f ? degrees + 360f : degrees;
    }

    public static Quaternion FromToRotation (Vector3 from, Vector3 to) {
      Vector3 a = from.normalized, b = to.normalized;
      float dot = Vector3.Dot(a, b);
      if (dot < -0.99999f) {
        Vector3 axis = Vector3.Cross(Vector3.right, a);
        return AngleAxis(180f, axis.magnitude > 1e-5f ? axis : Vector3.Cross(Vector3.up, a));
      }
      Vector3 c = Vector3.Cross(a, b);
      return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
    }

    /// <summary>With the world's up: the heading and pitch that look along forward.</summary>
    public static Quaternion LookRotation (Vector3 forward) {
      Vector3 f = forward.normalized;
      if (f.magnitude == 0f) {
        return identity;
      }
      return Euler((float)-Math.Asin(f.y) / Deg2Rad, (float)Math.Atan2(f.x, f.z) / Deg2Rad, 0f);
    }

    public static Quaternion Lerp (Quaternion a, Quaternion b, float t) {
      t = Math.Clamp(t, 0f, 1f);
      float sign = Dot(a, b) < 0f ? -1f : 1f;
      return Normalize(new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t));
    }

    public static Quaternion Slerp (Quaternion a, Quaternion b, float t) {
      t = Math.Clamp(t, 0f, 1f);
      float dot = Dot(a, b), sign = dot < 0f ? -1f : 1f;
      dot *= sign;
      if (dot > 0.9995f) {
        return Lerp(a, b, t);
      }
      double angle = Math.Acos(dot);
      float wa = (float)(Math.Sin((1 - t) * angle) / Math.Sin(angle)), wb = sign * (float)(Math.Sin(t * angle) / Math.Sin(angle));
      return new Quaternion(wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
    }

    static float Dot (Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

    static Quaternion Normalize (Quaternion q) {
      float length = (float)Math.Sqrt(Dot(q, q));
      return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
    }
  }

  public class Transform : Component {
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    Transform parentTransform;

    /// <summary>A new parent keeps the world position and rotation.</summary>
    public Transform parent {
      get { return parentTransform; }
      set {
        Vector3 worldPosition = position;
        Quaternion worldRotation = rotation;
        parentTransform = value;
        position = worldPosition;
        rotation = worldRotation;
      }
    }

    public Vector3 position {
      get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.localScale, localPosition); }
      set {
        if (parent == null) {
          localPosition = value;
        } else {
          Vector3 local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
          localPosition = new Vector3(local.x / parent.localScale.x, local.y / parent.localScale.y, local.z / parent.localScale.z);
        }
      }
    }

    public Quaternion rotation {
      get { return parent == null ? localRotation : parent.rotation * localRotation; }
      set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
    }

    public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
    public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }
    public Vector3 up { get { return rotation * Vector3.up; } }
    public Vector3 forward { get { return rotation * Vector3.forward; } }

    public void Rotate (float xAngle, float yAngle, float zAngle) {
      localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public Vector3 TransformDirection (Vector3 direction) { return rotation * direction; }
  }
}
