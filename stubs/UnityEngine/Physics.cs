// Stands in for Unity's engine API (UnityEngine): Ray, Physics.Raycast against box colliders (oriented boxes in world space).
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    /// <summary>
    /// Only the collider is set in this stub; Unity's RaycastHit also reports the point, normal and
    /// distance of the hit.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    /// <summary>
    /// These colliders have no shape here and Raycast never tests them, unlike Unity, where
    /// capsules, spheres and meshes stop rays too.
    /// </summary>
    public class CapsuleCollider : Collider { }
    public class SphereCollider : Collider { }
    public class MeshCollider : Collider { }

    public static class Physics
    {
        /// <summary>Nearest enabled BoxCollider of a running object that the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled) continue;
                // into the box's local space: the ray parameter stays the world distance
                var m = box.transform.worldToLocalMatrix;
                Vector3 o = m.MultiplyPoint3x4(ray.origin) - box.center, d = m.MultiplyVector(ray.direction), h = box.size * 0.5f;
                float tMin = 0f, tMax = best;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Mathf.Abs(d[i]) < 1e-9f) { miss = o[i] < -h[i] || o[i] > h[i]; continue; }
                    float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    tMin = Mathf.Max(tMin, t1);
                    tMax = Mathf.Min(tMax, t2);
                    miss = tMin > tMax;
                }
                if (miss || tMin >= best) continue;
                best = tMin;
                hitInfo = new RaycastHit { collider = box };
            }
            return hitInfo.collider != null;
        }
    }
}
