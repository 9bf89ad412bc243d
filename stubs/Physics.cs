// Stand-in for the Unity engine (not the engine): colliders as boxes, rigid bodies stepped with
// gravity down to a floor at y 0, sphere overlap queries and trigger-enter messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        [NonSerialized] internal readonly HashSet<Collider> overlapping = new HashSet<Collider>();

        /// <summary>The world box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 world = transform.TransformPoint(corner);
                    min = Vector3.Min(min, world);
                    max = Vector3.Max(max, world);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        protected abstract Bounds LocalBounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        protected override Bounds LocalBounds => new Bounds(center, size);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>0 = x, 1 = y, 2 = z.</summary>
        public int direction = 1;

        protected override Bounds LocalBounds
        {
            get
            {
                float d = 2f * radius;
                float h = Mathf.Max(height, d);
                return new Bounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        /// <summary>Slows the body down each step, as drag does.</summary>
        public float linearDamping;

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void MoveRotation(Quaternion rot) => rotation = rot;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            linearVelocity = linearVelocity + force / mass * (mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime);
        }

        internal void Step(float dt)
        {
            if (useGravity)
            {
                // Gravity here is a constant float along y, whereas Unity's Physics.gravity is a
                // settable Vector3.
                linearVelocity.y += Physics.gravity * dt;
            }
            linearVelocity = linearVelocity / (1f + linearDamping * dt);
            // Bodies pass through each other and through colliders, and only the floor below stops
            // them, whereas Unity resolves collisions between colliders.
            transform.position = transform.position + linearVelocity * dt;

            // The floor: nothing sinks below y 0; a body at rest on it stops.
            Collider body = gameObject.components.OfType<Collider>().FirstOrDefault(c => c.enabled && !c.isTrigger);
            float bottom = body != null ? body.bounds.min.y : transform.position.y;
            if (bottom < 0f)
            {
                transform.position = transform.position + new Vector3(0f, -bottom, 0f);
                linearVelocity.y = Mathf.Max(0f, linearVelocity.y);
            }
            if (bottom <= 0.001f && linearVelocity.sqrMagnitude < 0.0025f)
            {
                linearVelocity = Vector3.zero;
            }
        }
    }

    public static class Physics
    {
        public const float gravity = -9.81f;

        /// <summary>Colliders whose box reaches into the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Engine.Active<Collider>()
                .Where(c => (layerMask & (1 << c.gameObject.layer)) != 0)
                .Where(c => !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                .Where(c => c.bounds.SqrDistance(position) <= radius * radius)
                .ToArray();
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Engine.Active<Rigidbody>().Where(b => !b.isKinematic))
            {
                body.Step(dt);
            }

            List<Collider> colliders = Engine.Active<Collider>().ToList();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (Collider other in colliders.Where(c => c.gameObject != trigger.gameObject))
                {
                    // Tests the axis-aligned world boxes, as OverlapSphere does, so a rotated box
                    // or a capsule reaches further than its real shape, whereas Unity tests the
                    // real shapes.
                    if (!trigger.bounds.Intersects(other.bounds))
                    {
                        trigger.overlapping.Remove(other);
                    }
                    else if (trigger.overlapping.Add(other))
                    {
                        // Only the trigger's own behaviours get OnTriggerEnter, with no Rigidbody
                        // needed and no stay or exit messages, whereas Unity also tells the other
                        // collider's object.
                        foreach (MonoBehaviour behaviour in trigger.gameObject.components.OfType<MonoBehaviour>().Where(b => b.onEnabled).ToList())
                        {
                            Engine.Send(behaviour, "OnTriggerEnter", other);
                        }
                    }
                }
                trigger.overlapping.RemoveWhere(c => !colliders.Contains(c));
            }
        }
    }
}
