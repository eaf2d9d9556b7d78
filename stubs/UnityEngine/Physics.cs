// Stand-in for the game engine: rigid bodies moved by a plain fixed-step integrator, a body's box
// collider held on the active terrain's surface at its corners, rays cast against the terrain's
// heights, the terrain's height and alpha maps, and the collision data that the host hands to
// OnCollisionEnter. There is no contact between bodies and no collision message of its own.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        /// <summary>World axes, radians per second.</summary>
        public Vector3 angularVelocity;
        /// <summary>
        /// Stays zero unless set in this stub, unlike Unity, which works out the centre of mass and
        /// the inertia tensor from the body's colliders; here the tensor starts as one on each
        /// axis.
        /// </summary>
        public Vector3 centerOfMass;
        /// <summary>Diagonal of the inertia tensor about the centre of mass, in the body's axes.</summary>
        public Vector3 inertiaTensor = Vector3.one;
        public float maxAngularVelocity = 7f;

        Vector3 force, torque;

        public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

        public void AddForce(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }

        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

        /// <summary>World axes.</summary>
        public void AddTorque(Vector3 t, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: torque += t; break;
                case ForceMode.Acceleration: torque += WorldInertia(t, false); break;
                case ForceMode.Impulse: angularVelocity += WorldInertia(t, true); break;
                case ForceMode.VelocityChange: angularVelocity += t; break;
            }
        }

        public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
        public void AddTorque(float x, float y, float z, ForceMode mode) { AddTorque(new Vector3(x, y, z), mode); }
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode) { AddTorque(transform.rotation * new Vector3(x, y, z), mode); }

        public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, f), mode);
        }

        public void AddForceAtPosition(Vector3 f, Vector3 position) { AddForceAtPosition(f, position, ForceMode.Force); }

        public Vector3 GetPointVelocity(Vector3 point) { return velocity + Vector3.Cross(angularVelocity, point - worldCenterOfMass); }

        /// <summary>The inertia tensor in world axes times v, or its inverse times v.</summary>
        Vector3 WorldInertia(Vector3 v, bool inverse)
        {
            Quaternion r = transform.rotation;
            Vector3 l = Quaternion.Inverse(r) * v;
            Vector3 i = inertiaTensor;
            l = inverse ? new Vector3(l.x / i.x, l.y / i.y, l.z / i.z) : Vector3.Scale(l, i);
            return r * l;
        }

        /// <summary>One physics step: gravity and the gathered forces change the velocities, which
        /// then move and turn the body about its centre of mass.</summary>
        internal void Step(float dt)
        {
            // Gravity always acts and no drag is applied in this stub, while Unity has a
            // useGravity switch and slows bodies by their drag and angular drag, the latter 0.05
            // by default.
            velocity += (force / mass + Physics.gravity) * dt;
            angularVelocity += WorldInertia(torque, true) * dt;
            if (angularVelocity.magnitude > maxAngularVelocity)
            {
                angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            }
            force = torque = Vector3.zero;
            BoxCollider box = GetComponent<BoxCollider>();
            Terrain ground = Terrain.activeTerrain;
            if (box != null && ground != null)
            {
                Touch(box, ground, dt);
            }
            Vector3 com = worldCenterOfMass + velocity * dt;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
            {
                transform.rotation = (Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation).Normalized();
            }
            transform.position = com - transform.rotation * centerOfMass;
            if (box != null && ground != null)
            {
                HoldOut(box, ground);
            }
        }

        const float friction = 0.8f;

        /// <summary>The box's corners in world space.</summary>
        Vector3[] Corners(BoxCollider box)
        {
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                Vector3 half = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                corners[i] = transform.position + transform.rotation * (box.center + Vector3.Scale(half, box.size));
            }
            return corners;
        }

        /// <summary>Impulses at the corners that would pass under the surface in this step: they take
        /// away the motion into the ground beyond what closes the gap, and, up to friction times
        /// that, the motion along it.</summary>
        void Touch(BoxCollider box, Terrain ground, float dt)
        {
            Vector3[] corners = Corners(box);
            float[] pushed = new float[8];
            Vector3[] rubbed = new Vector3[8];
            for (int pass = 0; pass < 8; pass++)
            {
                for (int i = 0; i < 8; i++)
                {
                    float h;
                    Vector3 r = corners[i] - worldCenterOfMass;
                    Vector3 v = GetPointVelocity(corners[i]);
                    if (!ground.TryHeight(corners[i].x, corners[i].z, out h) || (pushed[i] == 0f && corners[i].y + v.y * dt > h))
                    {
                        continue;
                    }
                    Vector3 n = ground.Normal(corners[i]);
                    float gap = Mathf.Max(corners[i].y - h, 0f) * n.y;
                    float total = Mathf.Max(pushed[i] + (-gap / dt - Vector3.Dot(v, n)) / InverseMass(r, n), 0f);
                    Push(r, n * (total - pushed[i]));
                    pushed[i] = total;

                    v = GetPointVelocity(corners[i]);
                    Vector3 along = v - n * Vector3.Dot(v, n);
                    if (along.sqrMagnitude > 1e-8f)
                    {
                        Vector3 rub = rubbed[i] - along / InverseMass(r, along.normalized);
                        if (rub.magnitude > friction * pushed[i])
                        {
                            rub = rub.normalized * friction * pushed[i];
                        }
                        Push(r, rub - rubbed[i]);
                        rubbed[i] = rub;
                    }
                }
            }
        }

        /// <summary>The inverse of the mass that an impulse along d at r meets.</summary>
        float InverseMass(Vector3 r, Vector3 d)
        {
            return 1f / mass + Vector3.Dot(d, Vector3.Cross(WorldInertia(Vector3.Cross(r, d), true), r));
        }

        void Push(Vector3 r, Vector3 impulse)
        {
            velocity += impulse / mass;
            angularVelocity += WorldInertia(Vector3.Cross(r, impulse), true);
        }

        /// <summary>Moves the body out along the surface's normal where a corner is under it.</summary>
        void HoldOut(BoxCollider box, Terrain ground)
        {
            for (int i = 0; i < 8; i++)
            {
                float h;
                Vector3 corner = Corners(box)[i];
                if (ground.TryHeight(corner.x, corner.z, out h) && corner.y < h)
                {
                    Vector3 n = ground.Normal(corner);
                    transform.position += n * ((h - corner.y) * n.y);
                }
            }
        }
    }

    /// <summary>The box that stands for a body's shape against the terrain, in the body's axes.</summary>
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        /// <summary>Points towards the body that receives the collision.</summary>
        public Vector3 normal;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            // The layer mask is ignored here, so every layer is hit, unlike Unity, which only
            // tests colliders on the layers in the mask.
            return Raycast(origin, direction, out hit, distance);
        }

        /// <summary>Marches along the ray over the active terrain and refines the first crossing of
        /// its surface. A ray that starts under the surface hits at once.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            Terrain t = Terrain.activeTerrain;
            Vector3 d = direction.normalized;
            if (t == null || d.sqrMagnitude == 0f)
            {
                return false;
            }
            const float step = 0.05f;
            float before = 0f;
            for (float s = 0f; ; s = Math.Min(s + step, distance))
            {
                if (Below(t, origin + d * s))
                {
                    float lo = before, hi = s;
                    for (int i = 0; i < 16 && s > 0f; i++)
                    {
                        float mid = (lo + hi) / 2;
                        if (Below(t, origin + d * mid)) hi = mid; else lo = mid;
                    }
                    hit.distance = hi;
                    hit.point = origin + d * hi;
                    hit.normal = t.Normal(hit.point);
                    return true;
                }
                before = s;
                if (s >= distance)
                {
                    return false;
                }
            }
        }

        static bool Below(Terrain t, Vector3 p)
        {
            float h;
            return t.TryHeight(p.x, p.z, out h) && p.y <= h;
        }

        /// <summary>Moves every active rigid body by one step.</summary>
        internal static void Step(float dt)
        {
            foreach (Component c in GameObject.allComponents.ToArray())
            {
                if (c is Rigidbody && c.gameObject.active)
                {
                    ((Rigidbody)c).Step(dt);
                }
            }
        }
    }

    public class TerrainData : Object
    {
        float[,] heights = new float[33, 33];
        float[,,] alphamaps = new float[16, 16, 1];

        public Vector3 size = new Vector3(100, 100, 100);

        public int heightmapResolution
        {
            get { return heights.GetLength(0); }
            // Any value is taken here and all heights are cleared to zero, while Unity clamps the
            // resolution to its range and rounds it to a power of two plus one.
            set { heights = new float[value, value]; }
        }

        public int heightmapWidth { get { return heights.GetLength(1); } }
        public int heightmapHeight { get { return heights.GetLength(0); } }

        public void SetAlphamapResolution(int resolution, int layers) { alphamaps = new float[resolution, resolution, layers]; }

        public int alphamapWidth { get { return alphamaps.GetLength(1); } }
        public int alphamapHeight { get { return alphamaps.GetLength(0); } }

        /// <summary>Heights 0 to 1 of size.y, indexed [z, x]; a block outside the map throws.</summary>
        public float[,] GetHeights(int x, int y, int width, int height)
        {
            Check(x, y, width, height, heights.GetLength(1), heights.GetLength(0));
            float[,] r = new float[height, width];
            for (int i = 0; i < height; i++)
                for (int j = 0; j < width; j++)
                    r[i, j] = heights[y + i, x + j];
            return r;
        }

        public void SetHeights(int x, int y, float[,] values)
        {
            Check(x, y, values.GetLength(1), values.GetLength(0), heights.GetLength(1), heights.GetLength(0));
            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                    heights[y + i, x + j] = Mathf.Clamp01(values[i, j]);
        }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            Check(x, y, width, height, alphamaps.GetLength(1), alphamaps.GetLength(0));
            float[,,] r = new float[height, width, alphamaps.GetLength(2)];
            for (int i = 0; i < height; i++)
                for (int j = 0; j < width; j++)
                    for (int k = 0; k < alphamaps.GetLength(2); k++)
                        r[i, j, k] = alphamaps[y + i, x + j, k];
            return r;
        }

        public void SetAlphamaps(int x, int y, float[,,] values)
        {
            Check(x, y, values.GetLength(1), values.GetLength(0), alphamaps.GetLength(1), alphamaps.GetLength(0));
            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                    for (int k = 0; k < values.GetLength(2); k++)
                        alphamaps[y + i, x + j, k] = values[i, j, k];
        }

        static void Check(int x, int y, int width, int height, int mapWidth, int mapHeight)
        {
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > mapWidth || y + height > mapHeight)
            {
                throw new ArgumentException("Block " + x + "," + y + " of " + width + "x" + height + " is outside the map");
            }
        }

        /// <summary>The height map sampled between its points, 0 to 1.</summary>
        internal float Interpolated(float fx, float fz)
        {
            int last = heights.GetLength(0) - 1;
            int x0 = Mathf.Clamp((int)fx, 0, last - 1), z0 = Mathf.Clamp((int)fz, 0, last - 1);
            float tx = fx - x0, tz = fz - z0;
            float a = heights[z0, x0] + (heights[z0, x0 + 1] - heights[z0, x0]) * tx;
            float b = heights[z0 + 1, x0] + (heights[z0 + 1, x0 + 1] - heights[z0 + 1, x0]) * tx;
            return a + (b - a) * tz;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;

        /// <summary>The first terrain on an active object.</summary>
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Component c in GameObject.allComponents)
                {
                    if (c is Terrain && c.gameObject.active)
                    {
                        return (Terrain)c;
                    }
                }
                return null;
            }
        }

        /// <summary>The world height of the surface at x, z; false outside the terrain.</summary>
        internal bool TryHeight(float x, float z, out float h)
        {
            Vector3 o = transform.position, s = terrainData.size;
            float fx = (x - o.x) / s.x, fz = (z - o.z) / s.z;
            h = 0f;
            if (fx < 0f || fx > 1f || fz < 0f || fz > 1f)
            {
                return false;
            }
            int last = terrainData.heightmapWidth - 1;
            h = o.y + terrainData.Interpolated(fx * last, fz * last) * s.y;
            return true;
        }

        public float SampleHeight(Vector3 p)
        {
            float h;
            TryHeight(p.x, p.z, out h);
            return h - transform.position.y;
        }

        internal Vector3 Normal(Vector3 p)
        {
            const float e = 0.25f;
            float hl, hr, hd, hu;
            TryHeight(p.x - e, p.z, out hl);
            TryHeight(p.x + e, p.z, out hr);
            TryHeight(p.x, p.z - e, out hd);
            TryHeight(p.x, p.z + e, out hu);
            return new Vector3(hl - hr, 2 * e, hd - hu).normalized;
        }
    }
}
