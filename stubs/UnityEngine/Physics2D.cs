// Stand-in for UnityEngine's 2D physics: rigidbodies fall and move by their velocity each step,
// and rays hit the box colliders of the scene on the layers asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's 2D physics for the tests: Simulate adds gravity to each active
    /// Rigidbody2D's velocity and moves it by that velocity, and Raycast tests a ray against the
    /// box colliders of active objects on the masked layers.
    /// </summary>
    public enum ForceMode2D { Force, Impulse }

    public struct LayerMask
    {
        static readonly List<string> listNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        // A name the blank scene does not have yet gets the next free user layer.
        public static int NameToLayer(string layerName)
        {
            int i = listNames.IndexOf(layerName);
            if (i >= 0) return i;
            while (listNames.Count < 8) listNames.Add("");
            listNames.Add(layerName);
            return listNames.Count - 1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Vector2 point;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // Mass is ignored here, unlike Unity, which divides a force or an impulse by the
            // body's mass.
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        internal static void Simulate(float dt)
        {
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (!go.activeInHierarchy || !(go.FindComponent(typeof(Rigidbody2D)) is Rigidbody2D rb)) continue;
                rb.velocity += gravity * rb.gravityScale * dt;
                rb.position += rb.velocity * dt;
            }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D { distance = float.MaxValue };
            Vector2 dir = direction.normalized;
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                // Only a BoxCollider2D can be hit, and its rotation is ignored, while Unity tests
                // every Collider2D shape.
                if (!(go.FindComponent(typeof(BoxCollider2D)) is BoxCollider2D box) || !box.enabled) continue;
                Vector2 c = (Vector2)go.transform.position + box.offset;
                Vector2 half = Vector2.Scale2(box.size, go.transform.lossyScale) * 0.5f;
                if (HitBox(origin, dir, c - half, c + half, out float t) && t <= distance && t < best.distance)
                    best = new RaycastHit2D { collider = box, distance = t, point = origin + dir * t };
            }
            return best.collider != null ? best : default;
        }

        static bool HitBox(Vector2 o, Vector2 d, Vector2 min, Vector2 max, out float t)
        {
            float tmin = 0f, tmax = float.MaxValue;
            t = 0f;
            for (int a = 0; a < 2; a++)
            {
                float oa = a == 0 ? o.x : o.y, da = a == 0 ? d.x : d.y, mn = a == 0 ? min.x : min.y, mx = a == 0 ? max.x : max.y;
                if (System.Math.Abs(da) < 1e-8f) { if (oa < mn || oa > mx) return false; continue; }
                float t1 = (mn - oa) / da, t2 = (mx - oa) / da;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = System.Math.Max(tmin, t1);
                tmax = System.Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }
    }
}
