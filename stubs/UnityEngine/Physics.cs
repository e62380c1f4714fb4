// Stand-in for the Unity engine, not Unity itself: physics with one shape, the axis-aligned box
// (raycasts, triggers, a rigidbody that slides until it meets a box), and a NavMeshAgent that walks
// straight to its destination, with no navmesh.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        public bool isTrigger;
        internal virtual Vector3 Center => transform.position;
        internal virtual Vector3 Size => default;

        internal bool Overlaps(Collider other)
        {
            for (int i = 0; i < 3; i++)
                if (Math.Abs(Center[i] - other.Center[i]) >= (Size[i] + other.Size[i]) / 2) return false;
            return true;
        }
    }

    /// <summary>Axis-aligned: the transform's rotation does not turn it.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 Center => transform.position + center;
        internal override Vector3 Size => size;
    }

    /// <summary>A box radius wide and height tall around the position; it does not stop at walls.</summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        internal override Vector3 Size => new Vector3(2 * radius, height, 2 * radius);

        /// <summary>Moves by motion, never below the floor y = 0.</summary>
        public void Move(Vector3 motion)
        {
            Vector3 to = transform.position + motion;
            to.y = Math.Max(to.y, 0);
            transform.position = to;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        internal Vector3 velocity;

        public void AddForce(Vector3 force) => velocity += force / mass * Time.deltaTime;

        /// <summary>Moves for one frame unless its solid box would meet another, which stops it.</summary>
        internal void Step()
        {
            if (velocity.magnitude == 0) return;
            Vector3 from = transform.position;
            transform.position = from + velocity * Time.deltaTime;
            Collider own = gameObject.components.OfType<Collider>().First(c => !c.isTrigger);
            Collider hit = Physics.Solid().FirstOrDefault(c => c.gameObject != gameObject && c.Overlaps(own));
            if (hit == null) return;
            transform.position = from;
            velocity = default;
            Engine.SendAll(gameObject, "OnCollisionEnter", new Collision());
            Engine.SendAll(hit.gameObject, "OnCollisionEnter", new Collision());
        }
    }

    public class Collision { }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>The layer mask is not used; triggers are never hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Raycast(origin, direction, out hitInfo, maxDistance);

        /// <summary>The nearest solid box along the ray within maxDistance; a box holding the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Solid())
            {
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float lo = c.Center[i] - c.Size[i] / 2, hi = c.Center[i] + c.Size[i] / 2;
                    if (Math.Abs(d[i]) < 1e-6f)
                    {
                        if (origin[i] < lo || origin[i] > hi) far = -1;
                        continue;
                    }
                    float a = (lo - origin[i]) / d[i], b = (hi - origin[i]) / d[i];
                    near = Math.Max(near, Math.Min(a, b));
                    far = Math.Min(far, Math.Max(a, b));
                }
                if (near > 0 && near <= far && near <= best)
                {
                    best = near;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider != null;
        }

        internal static IEnumerable<Collider> Solid() => Engine.Live<Collider>().Where(c => !c.isTrigger);

        /// <summary>
        /// A trigger box that starts or stops overlapping a collider of an object with a
        /// CharacterController or Rigidbody sends OnTriggerEnter/Exit to both objects.
        /// </summary>
        internal static void Triggers()
        {
            List<Collider> all = Engine.Live<Collider>();
            var now = new HashSet<(Collider, Collider)>(
                from t in all where t.isTrigger
                from o in all where o.gameObject != t.gameObject && (o.GetComponent<CharacterController>() != null || o.GetComponent<Rigidbody>() != null) && t.Overlaps(o)
                select (t, o));
            foreach ((Collider t, Collider o) in now.Except(touching)) Pair(t, o, "OnTriggerEnter");
            foreach ((Collider t, Collider o) in touching.Except(now).Where(p => all.Contains(p.Item1) && all.Contains(p.Item2))) Pair(t, o, "OnTriggerExit");
            touching = now;
        }

        static void Pair(Collider trigger, Collider other, string message)
        {
            Engine.SendAll(trigger.gameObject, message, other);
            Engine.SendAll(other.gameObject, message, trigger);
        }
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public Vector3 destination;
        public bool pathPending => false;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public float remainingDistance => (destination - transform.position).magnitude;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        /// <summary>Walks straight toward destination at speed, facing the way it walks, until within stoppingDistance.</summary>
        internal void Step()
        {
            Vector3 way = destination - transform.position;
            if (way.magnitude <= stoppingDistance) return;
            transform.position += way.normalized * Math.Min(speed * Time.deltaTime, way.magnitude);
            transform.rotation = Quaternion.LookRotation(new Vector3(way.x, 0, way.z));
        }
    }
}
