// Stand-in for the Unity engine's physics and terrain (Collider, CharacterController,
// TerrainCollider, Physics, Rigidbody, Terrain, TerrainData, Texture2D). Not Unity's code: plain
// box colliders, a height-field terrain and straight-line rigid bodies, enough for the scripts.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only Impulse and VelocityChange exist here, while Unity also has Force and Acceleration and
    /// gives these members different numeric values.
    /// </summary>
    public enum ForceMode { Impulse, VelocityChange }

    /// <summary>
    /// Only None and Below exist here, while Unity also reports Sides and Above.
    /// </summary>
    [Flags]
    public enum CollisionFlags { None = 0, Below = 4 }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        protected Bounds Box(Vector3 localSize)
        {
            Vector3 e = Vector3.Scale(transform.lossyScale, localSize) / 2;
            Quaternion q = transform.rotation;
            Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
            Vector3 extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(transform.TransformPoint(center), extents * 2);
        }

        public virtual Bounds bounds => Box(size);

        public virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            if (!RaycastBox(bounds, ray, maxDistance, out float near, out _, out int axis)) return false;
            Vector3 normal = Vector3.zero;
            if (axis == 0) normal.x = -Math.Sign(ray.direction.x);
            if (axis == 1) normal.y = -Math.Sign(ray.direction.y);
            if (axis == 2) normal.z = -Math.Sign(ray.direction.z);
            hit = new RaycastHit { point = ray.GetPoint(near), normal = normal, distance = near, collider = this };
            return true;
        }

        // Slab test of a ray against a box: where it enters, leaves, and through which axis' face.
        internal static bool RaycastBox(Bounds b, Ray ray, float maxDistance, out float near, out float far, out int axis)
        {
            near = 0;
            far = maxDistance;
            axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
                float d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
                float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z;
                float hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = Math.Min((lo - o) / d, (hi - o) / d), t2 = Math.Max((lo - o) / d, (hi - o) / d);
                if (t1 > near) { near = t1; axis = i; }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            return true;
        }
    }

    public class CharacterController : Collider
    {
        public float height = 2;
        public float radius = 0.5f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        /// <summary>
        /// Rays here hit a box around the controller, while Unity's character controller is a
        /// capsule.
        /// </summary>
        public override Bounds bounds => Box(new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2));

        // Moves the object and stops its bottom on the active terrain's surface.
        public CollisionFlags Move(Vector3 motion)
        {
            // Other colliders never block the motion here, unlike Unity's controller, which stops
            // and slides along them.
            Vector3 start = transform.position, p = start + motion;
            CollisionFlags flags = CollisionFlags.None;
            Terrain terrain = Terrain.activeTerrain;
            if (terrain != null)
            {
                float ground = terrain.SampleHeight(p) + terrain.transform.position.y;
                float bottom = p.y + (center.y - height / 2) * transform.lossyScale.y;
                if (bottom <= ground + 0.001f)
                {
                    p.y += ground - bottom;
                    flags = CollisionFlags.Below;
                }
            }
            isGrounded = flags == CollisionFlags.Below;
            velocity = (p - start) / Time.deltaTime;
            transform.position = p;
            return flags;
        }
    }

    public class TerrainCollider : Collider
    {
        Terrain Terrain => GetComponent<Terrain>();

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Terrain.terrainData.size;
                return new Bounds(transform.position + s / 2, s);
            }
        }

        float Above(Vector3 p) => p.y - transform.position.y - Terrain.SampleHeight(p);

        // Marches along the ray inside the terrain's box until it passes below the height field.
        public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            Bounds b = bounds;
            b.size += new Vector3(0, 2, 0);
            if (!RaycastBox(b, ray, maxDistance, out float near, out float far, out _)) return false;
            float t = near, f = Above(ray.GetPoint(t));
            if (f <= 0) return false;
            while (t < far)
            {
                float next = Math.Min(far, t + Math.Max(0.25f, f * 0.5f));
                float g = Above(ray.GetPoint(next));
                if (g <= 0)
                {
                    float lo = t, hi = next;
                    for (int i = 0; i < 20; i++)
                    {
                        float mid = (lo + hi) / 2;
                        if (Above(ray.GetPoint(mid)) > 0) lo = mid; else hi = mid;
                    }
                    Vector3 p = ray.GetPoint(hi);
                    float dx = Terrain.SampleHeight(p + Vector3.right * 0.5f) - Terrain.SampleHeight(p - Vector3.right * 0.5f);
                    float dz = Terrain.SampleHeight(p + Vector3.forward * 0.5f) - Terrain.SampleHeight(p - Vector3.forward * 0.5f);
                    hit = new RaycastHit { point = p, normal = new Vector3(-dx, 1, -dz).normalized, distance = hi, collider = this };
                    return true;
                }
                t = next;
                f = g;
            }
            return false;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        // The nearest hit among enabled colliders of active objects on the mask's layers; a ray
        // that starts inside a collider does not hit that collider.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Ray ray = new Ray(origin, direction);
            bool found = false;
            foreach (Collider c in Engine.colliders)
            {
                if (c.destroyed || !c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy) continue;
                if (!(c is TerrainCollider) && c.bounds.Contains(origin)) continue;
                if (c.Raycast(ray, out RaycastHit hit, found ? hitInfo.distance : maxDistance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        // Rigid bodies never collide with each other here, so there is nothing to ignore.
        public static void IgnoreLayerCollision(int layer1, int layer2) { }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        // A unit mass: an impulse and a velocity change both change the velocity at once.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
        /// <summary>
        /// The torque is added straight to the angular velocity, ignoring the mode and any inertia,
        /// unlike Unity.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += torque;

        internal void Step(float dt)
        {
            if (useGravity) velocity += new Vector3(0, -9.81f, 0) * dt;
            // Bodies pass through every collider and the terrain here, and no drag slows them,
            // while Unity collides them and applies its drag settings.
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public struct TreeInstance
    {
        public Vector3 position;
    }

    public class Terrain : Component
    {
        public TerrainData terrainData;
        public float detailObjectDensity = 1;

        public static Terrain activeTerrain => Engine.terrain != null && Engine.terrain.gameObject.activeInHierarchy ? Engine.terrain : null;

        // Height of the surface under a world position, relative to the terrain's own height.
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - transform.position;
            return terrainData.GetInterpolatedHeight(local.x / terrainData.size.x, local.z / terrainData.size.z);
        }

        public void Flush() { }
    }

    public class TerrainData : Object
    {
        float[,] heights = new float[33, 33];
        float[,,] alphamaps = new float[16, 16, 1];
        int[][,] details = new int[1][,];
        public Vector3 size = new Vector3(1000, 600, 1000);
        public TreeInstance[] treeInstances = new TreeInstance[0];

        public int heightmapWidth => heights.GetLength(1);
        public int heightmapHeight => heights.GetLength(0);
        public int alphamapWidth => alphamaps.GetLength(1);
        public int alphamapHeight => alphamaps.GetLength(0);
        public int alphamapLayers => alphamaps.GetLength(2);
        public int detailResolution => details[0]?.GetLength(0) ?? 0;

        // Heights are normalised 0..1 and indexed [y, x].
        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            // A block written at 0,0 replaces the whole height field, so the block's size becomes
            // the new resolution, while Unity keeps the resolution and writes only that region.
            if (xBase == 0 && yBase == 0) heights = (float[,])values.Clone();
            else for (int y = 0; y < values.GetLength(0); y++) for (int x = 0; x < values.GetLength(1); x++) heights[yBase + y, xBase + x] = values[y, x];
        }

        public void SetAlphamapSize(int resolution, int layers) => alphamaps = new float[resolution, resolution, layers];
        public void SetDetailLayerCount(int layers) => details = new int[layers][,];

        public float GetHeight(int x, int y) =>
            heights[Mathf.Clamp(y, 0, heightmapHeight - 1), Mathf.Clamp(x, 0, heightmapWidth - 1)] * size.y;

        internal float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (heightmapWidth - 1), fy = Mathf.Clamp01(y) * (heightmapHeight - 1);
            int x0 = (int)fx, y0 = (int)fy;
            float tx = fx - x0, ty = fy - y0;
            float h0 = Mathf.Lerp(GetHeight(x0, y0), GetHeight(x0 + 1, y0), tx);
            float h1 = Mathf.Lerp(GetHeight(x0, y0 + 1), GetHeight(x0 + 1, y0 + 1), tx);
            return Mathf.Lerp(h0, h1, ty);
        }

        // Slope in degrees at a normalised position, from the height field's gradient.
        public float GetSteepness(float x, float y)
        {
            float dx = 1f / (heightmapWidth - 1), dy = 1f / (heightmapHeight - 1);
            float gx = (GetInterpolatedHeight(x + dx, y) - GetInterpolatedHeight(x - dx, y)) / (2 * dx * size.x);
            float gy = (GetInterpolatedHeight(x, y + dy) - GetInterpolatedHeight(x, y - dy)) / (2 * dy * size.z);
            return (float)(Math.Atan(Math.Sqrt(gx * gx + gy * gy)) * Mathf.Rad2Deg);
        }

        // Alphamaps are indexed [y, x, layer].
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            float[,,] result = new float[height, width, alphamapLayers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < alphamapLayers; l++) result[j, i, l] = alphamaps[y + j, x + i, l];
            return result;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < map.GetLength(2); l++) alphamaps[y + j, x + i, l] = map[j, i, l];
        }

        /// <summary>
        /// resolutionPerPatch is ignored here, while Unity uses it as the size of its detail
        /// patches.
        /// </summary>
        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            for (int l = 0; l < details.Length; l++) details[l] = new int[detailResolution, detailResolution];
        }

        /// <summary>
        /// The whole layer is returned whatever region is asked for, while Unity returns only the
        /// width by height block at the given base.
        /// </summary>
        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer) => (int[,])details[layer].Clone();

        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] values)
        {
            for (int j = 0; j < values.GetLength(0); j++)
                for (int i = 0; i < values.GetLength(1); i++) details[layer][yBase + j, xBase + i] = values[j, i];
        }
    }

    public class Texture2D : Object
    {
        readonly Color[,] pixels;
        public Texture2D(int width, int height) { pixels = new Color[height, width]; }
        public int width => pixels.GetLength(1);
        public int height => pixels.GetLength(0);
        /// <summary>
        /// Out-of-range coordinates always clamp here, while Unity clamps or repeats them according
        /// to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1), Mathf.Clamp(x, 0, width - 1)];
    }
}
