// Stand-in for Unity's physics, not the engine: bodies that the frame step moves by their velocity,
// axis-aligned collider bounds, and sphere and ray queries against them. The host passes on contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Rigidbody : Component {
    public Vector3 velocity;
    public float drag;
    /// <summary>
    /// Velocity changes at once and ignores mass; Unity applies the force, divided by mass, at the
    /// next physics step.
    /// </summary>
    public void AddForce (Vector3 force) { velocity += force * Time.deltaTime; }
  }

  public struct Bounds {
    public Vector3 center, extents;
    public Bounds (Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
  }

  public class Collider : Behaviour {
    public bool isTrigger;
    public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

    protected Bounds Scaled (Vector3 center, Vector3 size) {
      Vector3 scale = transform.localScale;
      return new Bounds(transform.position + Vector3.Scale(scale, center), Vector3.Scale(scale, size));
    }
  }

  public class BoxCollider : Collider {
    public Vector3 center;
    public Vector3 size = Vector3.one;
    public override Bounds bounds { get { return Scaled(center, size); } }
  }

  public class SphereCollider : Collider {
    public Vector3 center;
    public float radius = 0.5f;
    public override Bounds bounds { get { return Scaled(center, Vector3.one * radius * 2f); } }
  }

  public class Collision {
    public GameObject gameObject;
    public Collision (GameObject other) { gameObject = other; }
    public Transform transform { get { return gameObject.transform; } }
  }

  public struct LayerMask {
    public int value;
  }

  public struct Ray {
    public Vector3 origin, direction;
    public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
  }

  public struct RaycastHit {
    public Transform transform;
    public Vector3 normal;
  }

  public static class Physics {
    static IEnumerable<Collider> Colliders () { return Object.FindObjectsOfType<Collider>().Where(c => c.enabled); }

    /// <summary>The colliders on a layer in the mask whose bounds come within the radius.</summary>
    public static Collider[] OverlapSphere (Vector3 position, float radius, int layerMask) {
      // Tests axis-aligned bounds, so spheres count as boxes; Unity tests each collider's own
      // shape.
      return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Distance(c.bounds, position) <= radius).ToArray();
    }

    static float Distance (Bounds b, Vector3 p) {
      Vector3 low = b.center - b.extents, high = b.center + b.extents;
      Vector3 closest = new Vector3(Math.Clamp(p.x, low.x, high.x), Math.Clamp(p.y, low.y, high.y), Math.Clamp(p.z, low.z, high.z));
      return Vector3.Distance(p, closest);
    }

    /// <summary>The nearest collider whose bounds the ray enters within the distance; a ray that
    /// starts inside a collider's bounds does not hit it.</summary>
    public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) {
      hitInfo = new RaycastHit();
      float nearest = maxDistance;
      foreach (Collider collider in Colliders()) {
        Bounds b = collider.bounds;
        float enter = 0f, exit = nearest;
        int axis = -1;
        for (int i = 0; i < 3 && enter <= exit; i++) {
          float o = ray.origin[i], d = ray.direction[i], low = b.center[i] - b.extents[i], high = b.center[i] + b.extents[i];
          if (Math.Abs(d) < 1e-6f) {
            exit = o < low || o > high ? -1f : exit;
            continue;
          }
          float t1 = (low - o) / d, t2 = (high - o) / d;
          if (Math.Min(t1, t2) > enter) {
            enter = Math.Min(t1, t2);
            axis = i;
          }
          exit = Math.Min(exit, Math.Max(t1, t2));
        }
        if (axis >= 0 && enter <= exit) {
          nearest = enter;
          float sign = -Math.Sign(ray.direction[axis]);
          hitInfo.transform = collider.transform;
          hitInfo.normal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
        }
      }
      return hitInfo.transform != null;
    }
  }
}
