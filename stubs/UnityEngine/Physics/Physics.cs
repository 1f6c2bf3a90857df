// Stand-in for Unity's UnityEngine.Physics (not Unity): simplified physics over collider bounds (spheres and capsules are their true shapes, the rest boxes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);
        private static readonly int[] s_ignoreLayers = new int[32];
        private static readonly HashSet<ColliderPair> s_ignorePairs = new HashSet<ColliderPair>();
        private static readonly List<Collider> s_colliders = new List<Collider>();
        private static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        private static Dictionary<ColliderPair, bool> s_contacts = new Dictionary<ColliderPair, bool>();

        public static Vector3 gravity { get { return s_gravity; } set { s_gravity = value; } }

        public static bool queriesHitTriggers { get; set; } = true;

#pragma warning disable CA2255 // the stand-in hooks its physics step into the frame when the assembly loads
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            EngineHost.FixedStepHook = FixedStep;
        }
#pragma warning restore CA2255

        /// <summary>Back to the defaults (gravity, layer matrix, ignored pairs, contacts); for EngineHost.Reset.</summary>
        internal static void ResetState()
        {
            s_gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
            System.Array.Clear(s_ignoreLayers, 0, s_ignoreLayers.Length);
            s_ignorePairs.Clear();
            s_contacts = new Dictionary<ColliderPair, bool>();
        }

        internal static void Track(Collider c) { s_colliders.Add(c); }

        internal static void Track(Rigidbody b) { s_bodies.Add(b); }

        // ---- Layer and pair filtering ----

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                Debug.LogError("layer numbers must be between 0 and 31");
                return;
            }
            if (ignore)
            {
                s_ignoreLayers[layer1] |= 1 << layer2;
                s_ignoreLayers[layer2] |= 1 << layer1;
            }
            else
            {
                s_ignoreLayers[layer1] &= ~(1 << layer2);
                s_ignoreLayers[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return layer1 >= 0 && layer1 < 32 && layer2 >= 0 && layer2 < 32 && (s_ignoreLayers[layer1] & (1 << layer2)) != 0;
        }

        // ---- Queries ----

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Closest(origin, direction, 0f, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Closest(origin, direction, 0f, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Closest(ray.origin, ray.direction, 0f, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Closest(ray.origin, ray.direction, 0f, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return All(origin, direction, 0f, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, false);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Closest(origin, direction, radius, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Closest(ray.origin, ray.direction, radius, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return All(ray.origin, ray.direction, radius, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, true);
        }

        /// <summary>The box keeps its axes (orientation is not applied).</summary>
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction)
        {
            return All(center, direction, 0f, Abs(halfExtents), Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, true);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var found = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                if (!Accepts(c, layerMask, queryTriggerInteraction)) continue;
                if (SphereTouches(c, position, radius)) found.Add(c);
            }
            return found.ToArray();
        }

        // ---- Query internals ----

        // Enabled colliders on active scene objects (not assets), in creation order.
        internal static List<Collider> LiveColliders()
        {
            var live = new List<Collider>(s_colliders.Count);
            int write = 0;
            for (int i = 0; i < s_colliders.Count; i++)
            {
                Collider c = s_colliders[i];
                GameObject go = c._destroyed ? null : c._gameObject;
                if (go == null || go._destroyed) continue;
                s_colliders[write++] = c;
                if (c.enabled && go.activeInHierarchy && !go.IsAsset) live.Add(c);
            }
            s_colliders.RemoveRange(write, s_colliders.Count - write);
            return live;
        }

        private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (((1 << c._gameObject.layer) & layerMask) == 0) return false;
            if (c.isTrigger)
            {
                if (q == QueryTriggerInteraction.Ignore) return false;
                if (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers) return false;
            }
            return true;
        }

        private static bool Closest(Vector3 origin, Vector3 direction, float radius, Vector3 half, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if (!Accepts(c, layerMask, q)) continue;
                RaycastHit hit;
                if (Cast(c, origin, dir, radius, half, maxDistance, false, out hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        private static RaycastHit[] All(Vector3 origin, Vector3 direction, float radius, Vector3 half, float maxDistance, int layerMask, QueryTriggerInteraction q, bool includeStartOverlap)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            if (dir == Vector3.zero) return hits.ToArray();
            foreach (Collider c in LiveColliders())
            {
                if (!Accepts(c, layerMask, q)) continue;
                RaycastHit hit;
                if (Cast(c, origin, dir, radius, half, maxDistance, includeStartOverlap, out hit)) hits.Add(hit);
            }
            // Hits come back sorted nearest first, while Unity's RaycastAll, SphereCastAll and
            // BoxCastAll return them in no set order, so code that relies on this order may act
            // differently in Unity.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Sweeps a point (radius 0, half 0), a sphere (radius) or an axis-aligned box (half) along dir against one collider.
        // A shape that starts inside the collider does not hit it, except for the *All sweeps (distance 0, point zero, as Unity).
        private static bool Cast(Collider c, Vector3 origin, Vector3 dir, float radius, Vector3 half, float maxDistance, bool includeStartOverlap, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float tEnter, tExit;
            Vector3 normal;
            Vector3 sc;
            float sr;
            bool sphere = c.IsSphere(out sc, out sr) && half == Vector3.zero;
            Vector3 ca, cb;
            float cr;
            bool capsule = c.IsCapsule(out ca, out cb, out cr) && half == Vector3.zero;
            Bounds b = c.CachedWorldBounds();
            if (capsule)
            {
                // The capsule widened by the cast's radius: the shape starts inside it, or enters it at tEnter.
                float R = cr + radius;
                Vector3 q = ClosestOnSegment(origin, ca, cb);
                tEnter = (origin - q).sqrMagnitude <= R * R ? -1f : CapsuleEntry(origin, dir, ca, cb, R);
                if (tEnter == float.PositiveInfinity) return false;
                tExit = Mathf.Max(tEnter, 0f);
                normal = Vector3.zero;
            }
            else if (sphere)
            {
                float R = sr + radius;
                Vector3 m = origin - sc;
                float bq = Vector3.Dot(m, dir);
                float cq = Vector3.Dot(m, m) - R * R;
                float disc = bq * bq - cq;
                if (disc < 0f) return false;
                float sq = Mathf.Sqrt(disc);
                tEnter = -bq - sq;
                tExit = -bq + sq;
                normal = Vector3.zero;
            }
            else
            {
                // Boxes, meshes and terrains are swept as their world axis-aligned bounds, unlike
                // Unity. A turned BoxCollider is met at its enclosing box, a MeshCollider at its
                // mesh's bounds rather than its triangles, and a TerrainCollider at a flat box of
                // its data's size rather than its heights.
                Vector3 ext = b.extents + half + new Vector3(radius, radius, radius);
                Vector3 min = b.center - ext, max = b.center + ext;
                tEnter = float.NegativeInfinity;
                tExit = float.PositiveInfinity;
                normal = Vector3.zero;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = origin[axis], d = dir[axis], lo = min[axis], hi = max[axis];
                    if (Mathf.Abs(d) < 1e-9f)
                    {
                        if (o < lo || o > hi) return false;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    float n = -1f;
                    if (t1 > t2)
                    {
                        float tmp = t1; t1 = t2; t2 = tmp;
                        n = 1f;
                    }
                    if (t1 > tEnter)
                    {
                        tEnter = t1;
                        normal = Vector3.zero;
                        normal[axis] = n;
                    }
                    if (t2 < tExit) tExit = t2;
                    if (tEnter > tExit) return false;
                }
            }
            if (tExit < 0f) return false;
            hit._collider = c;
            if (tEnter < 0f)
            {
                if (!includeStartOverlap) return false;
                hit.distance = 0f;
                hit.point = Vector3.zero;
                hit.normal = -dir;
                return true;
            }
            if (tEnter > maxDistance) return false;
            Vector3 at = origin + dir * tEnter;
            if (capsule)
            {
                Vector3 q = ClosestOnSegment(at, ca, cb);
                normal = (at - q).normalized;
                hit.point = q + normal * cr;
            }
            else if (sphere)
            {
                normal = (at - sc).normalized;
                hit.point = sc + normal * sr;
            }
            else
            {
                hit.point = radius > 0f || half != Vector3.zero ? b.ClosestPoint(at) : at;
            }
            hit.normal = normal;
            hit.distance = tEnter;
            return true;
        }

        private static bool SphereTouches(Collider c, Vector3 position, float radius)
        {
            Vector3 sc, ca, cb;
            float sr;
            if (c.IsSphere(out sc, out sr)) return (sc - position).sqrMagnitude <= (sr + radius) * (sr + radius);
            if (c.IsCapsule(out ca, out cb, out sr)) return SegmentTouches(position, radius, ca, cb, sr);
            // Box, mesh and terrain colliders are measured from their world axis-aligned bounds,
            // so a sphere near a corner of a turned box can be reported here where Unity, testing
            // the true shape, would not report it.
            return c.CachedWorldBounds().SqrDistance(position) <= radius * radius;
        }

        /// <summary>Whether the sphere (p, radius) touches the capsule (segment a-b, capsuleRadius), within the contact slack.</summary>
        private static bool SegmentTouches(Vector3 p, float radius, Vector3 a, Vector3 b, float capsuleRadius)
        {
            float reach = radius + capsuleRadius + 1e-3f;
            return (ClosestOnSegment(p, a, b) - p).sqrMagnitude <= reach * reach;
        }

        /// <summary>The point of the segment a-b nearest to p.</summary>
        private static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        /// <summary>
        /// Where a ray from outside first meets the capsule (segment a-b, radius R): the nearest of its side
        /// (a cylinder met between the ends) and its two end spheres; PositiveInfinity when it misses.
        /// </summary>
        private static float CapsuleEntry(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float R)
        {
            float best = Mathf.Min(SphereEntry(o, d, a, R), SphereEntry(o, d, b, R));
            Vector3 ba = b - a, oa = o - a;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float qa = baba - bard * bard;
            if (baba < 1e-12f || qa < 1e-12f) return best;
            float qb = baba * Vector3.Dot(d, oa) - baoa * bard;
            float qc = baba * Vector3.Dot(oa, oa) - baoa * baoa - R * R * baba;
            float h = qb * qb - qa * qc;
            if (h < 0f) return best;
            float t = (-qb - Mathf.Sqrt(h)) / qa;
            float y = baoa + t * bard;
            return t >= 0f && y > 0f && y < baba ? Mathf.Min(best, t) : best;
        }

        private static float SphereEntry(Vector3 o, Vector3 d, Vector3 c, float R)
        {
            Vector3 m = o - c;
            float bq = Vector3.Dot(m, d);
            float disc = bq * bq - (Vector3.Dot(m, m) - R * R);
            if (disc < 0f) return float.PositiveInfinity;
            float t = -bq - Mathf.Sqrt(disc);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        private static bool Overlaps(Collider a, Bounds ab, Collider b, Bounds bb)
        {
            Vector3 ac, bc, cp, cq;
            float ar, br, cr;
            if (!ab.Intersects(bb)) return false;
            bool aSphere = a.IsSphere(out ac, out ar), bSphere = b.IsSphere(out bc, out br);
            if (aSphere && bSphere) return (ac - bc).sqrMagnitude <= (ar + br) * (ar + br);
            if (aSphere && b.IsCapsule(out cp, out cq, out cr)) return SegmentTouches(ac, ar, cp, cq, cr);
            if (bSphere && a.IsCapsule(out cp, out cq, out cr)) return SegmentTouches(bc, br, cp, cq, cr);
            if (aSphere) return bb.SqrDistance(ac) <= ar * ar;
            if (bSphere) return ab.SqrDistance(bc) <= br * br;
            // Pairs with no sphere in them (box, mesh, terrain or capsule against one another)
            // touch when their world bounds intersect. Two turned boxes or two capsules can
            // therefore report contact here where Unity's exact shapes would not.
            return ab.Intersects(bb);
        }

        private static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

        private static bool Ignored(Collider a, Collider b)
        {
            return GetIgnoreLayerCollision(a._gameObject.layer, b._gameObject.layer) || (s_ignorePairs.Count > 0 && s_ignorePairs.Contains(new ColliderPair(a, b)));
        }

        // ---- The physics step ----

        // One physics step, called by the frame after FixedUpdate: bodies move, land on static colliders below them,
        // then OnTriggerEnter/Exit and OnCollisionEnter/Exit go to both objects of each pair that starts/stops touching.
        internal static void FixedStep()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider> cols = LiveColliders();
            int n = cols.Count;
            var bodyOf = new Rigidbody[n];
            for (int i = 0; i < n; i++) bodyOf[i] = cols[i].attachedRigidbody;

            int write = 0;
            for (int i = 0; i < s_bodies.Count; i++)
            {
                Rigidbody body = s_bodies[i];
                GameObject go = body._destroyed ? null : body._gameObject;
                if (go == null || go._destroyed) continue;
                s_bodies[write++] = body;
                if (!go.activeInHierarchy || go.IsAsset) continue;
                Vector3 delta = body.Integrate(dt);
                // This landing is the only collision response. A falling non-kinematic body is
                // lifted onto the top face of static colliders it passed down through. Unlike
                // Unity's solver, it is never pushed out sideways, stopped by other bodies,
                // bounced or slowed by friction.
                if (!body.isKinematic && body.detectCollisions && delta.y < 0f) LandOnStatic(body, delta, cols, bodyOf);
            }
            s_bodies.RemoveRange(write, s_bodies.Count - write);

            var bounds = new Bounds[n];
            for (int i = 0; i < n; i++) bounds[i] = cols[i].CachedWorldBounds();

            var current = new Dictionary<ColliderPair, bool>();
            for (int i = 0; i < n; i++)
            {
                Rigidbody ri = bodyOf[i];
                if (ri == null || !ri.detectCollisions) continue;
                Bounds ab = bounds[i];
                ab.Expand(1e-3f);
                for (int j = 0; j < n; j++)
                {
                    if (j == i) continue;
                    Rigidbody rj = bodyOf[j];
                    if (rj != null && (j < i || rj == ri || !rj.detectCollisions)) continue;
                    Collider a = cols[i], b = cols[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && ri.isKinematic && (rj == null || rj.isKinematic)) continue;
                    if (Ignored(a, b)) continue;
                    if (Overlaps(a, ab, b, bounds[j])) current[new ColliderPair(a, b)] = trigger;
                }
            }

            Dictionary<ColliderPair, bool> previous = s_contacts;
            s_contacts = current;
            // Only Enter and Exit messages are sent, when a pair's state changes between steps.
            // Unity also sends OnTriggerStay and OnCollisionStay on every step that a pair keeps
            // touching, which never happens here.
            foreach (KeyValuePair<ColliderPair, bool> pair in current)
            {
                bool was;
                if (previous.TryGetValue(pair.Key, out was) && was == pair.Value) continue;
                Send(pair.Key, pair.Value, true);
            }
            foreach (KeyValuePair<ColliderPair, bool> pair in previous)
            {
                bool now;
                if (current.TryGetValue(pair.Key, out now) && now == pair.Value) continue;
                if (Object.IsAlive(pair.Key.A) && Object.IsAlive(pair.Key.B)) Send(pair.Key, pair.Value, false);
            }
        }

        private static void LandOnStatic(Rigidbody body, Vector3 delta, List<Collider> cols, Rigidbody[] bodyOf)
        {
            bool any = false;
            Bounds after = default(Bounds);
            for (int i = 0; i < cols.Count; i++)
            {
                if (bodyOf[i] != body || cols[i].isTrigger) continue;
                Bounds b = cols[i].CachedWorldBounds();
                if (!any) after = b;
                else after.Encapsulate(b);
                any = true;
            }
            if (!any) return;
            float beforeMinY = after.min.y - delta.y;
            float lift = 0f;
            for (int i = 0; i < cols.Count; i++)
            {
                Collider c = cols[i];
                if (bodyOf[i] != null || c.isTrigger) continue;
                if (GetIgnoreLayerCollision(c._gameObject.layer, body._gameObject.layer)) continue;
                Bounds b = c.CachedWorldBounds();
                float top = b.max.y;
                if (after.min.x >= b.max.x || after.max.x <= b.min.x || after.min.z >= b.max.z || after.max.z <= b.min.z) continue;
                if (beforeMinY >= top - 1e-3f && after.min.y < top) lift = Mathf.Max(lift, top - after.min.y);
            }
            if (lift > 0f) body.Land(lift);
        }

        private static void Send(ColliderPair pair, bool trigger, bool enter)
        {
            Collider a = pair.A, b = pair.B;
            if (trigger)
            {
                string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
                SendTo(a, message, b);
                SendTo(b, message, a);
            }
            else
            {
                string message = enter ? "OnCollisionEnter" : "OnCollisionExit";
                SendTo(a, message, MakeCollision(a, b));
                SendTo(b, message, MakeCollision(b, a));
            }
        }

        private static Collision MakeCollision(Collider self, Collider other)
        {
            Rigidbody theirs = other.attachedRigidbody;
            // Only the other collider and its Rigidbody are set here. Unity's Collision also
            // carries contact points, impulse and relative velocity.
            return new Collision { _collider = other, _rigidbody = theirs };
        }

        // The message goes to the collider's object and, if different, to its Rigidbody's object.
        private static void SendTo(Collider self, string message, object arg)
        {
            if (!Object.IsAlive(self) || self._gameObject == null || self._gameObject._destroyed) return;
            GameObject go = self._gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body._gameObject != go && !body._gameObject._destroyed) body._gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        internal struct ColliderPair : IEquatable<ColliderPair>
        {
            public readonly Collider A;
            public readonly Collider B;

            public ColliderPair(Collider a, Collider b)
            {
                bool swap = a.GetInstanceID() > b.GetInstanceID();
                A = swap ? b : a;
                B = swap ? a : b;
            }

            public bool Equals(ColliderPair other) { return ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B); }

            public override bool Equals(object obj) { return obj is ColliderPair p && Equals(p); }

            public override int GetHashCode() { return A.GetInstanceID() * 397 ^ B.GetInstanceID(); }
        }
    }
}
