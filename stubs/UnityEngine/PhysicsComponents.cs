// Stands in for Unity's physics components (colliders, Rigidbody, CharacterController, CharacterJoint) and the legacy NavMeshAgent, headless.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Headless physics components: each Collider and Rigidbody adds itself to Physics when
    /// constructed, shapes give world axis-aligned bounds, and Rigidbody.Integrate, SimpleMove and
    /// NavMeshAgent.Update write transforms directly. ForceMode lacks Unity's VelocityChange,
    /// though a cast value falls to AddForce's default branch, which adds the force unchanged as
    /// Unity's VelocityChange does.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationY = 32
    }

    /// <summary>A collider is a shape with world bounds; Physics tests these shapes (spheres exactly, the rest as boxes).</summary>
    public class Collider : Component
    {
        public Collider() { Physics.s_Colliders.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds { get { return WorldBounds(); } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>The world box around a local box given by its centre and half size.</summary>
        internal Bounds Box(Vector3 center, Vector3 half)
        {
            Quaternion r = transform.rotation;
            Vector3 s = Vector3.Scale(transform.lossyScale, half);
            Vector3 e = Abs(r * new Vector3(s.x, 0f, 0f)) + Abs(r * new Vector3(0f, s.y, 0f)) + Abs(r * new Vector3(0f, 0f, s.z));
            return new Bounds(transform.TransformPoint(center), e * 2f);
        }

        internal Bounds Capsule(Vector3 center, float radius, float height, int direction)
        {
            Vector3 half = new Vector3(radius, radius, radius);
            half[direction] = Mathf.Max(height / 2f, radius);
            return Box(center, half);
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() { return Box(center, size / 2f); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The capsule's axis: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;
        internal override Bounds WorldBounds() { return Capsule(center, radius, height, direction); }
    }

    /// <summary>An upright capsule moved by SimpleMove; the ground is the plane y = 0.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 velocity { get; private set; }
        /// <summary>
        /// Grounded here means standing at or below height 0.001, not, as in Unity, touching
        /// something below during the last move, so a controller standing on a raised floor is
        /// never grounded.
        /// </summary>
        public bool isGrounded { get { return transform.position.y <= 0.001f; } }

        internal override Bounds WorldBounds() { return Capsule(center, radius, height, 1); }

        /// <summary>Moves at once by speed × deltaTime horizontally, sliding along the level's solid colliders (Physics.Blocks),
        /// and drops onto the ground (gravity is instant here).</summary>
        public bool SimpleMove(Vector3 speed)
        {
            if (!enabled) return isGrounded;
            float dt = Time.deltaTime;
            Vector3 from = transform.position, step = new Vector3(speed.x, 0f, speed.z) * dt;
            Vector3 to = from + step;
            if (Physics.Blocks(this, to)) to = !Physics.Blocks(this, from + new Vector3(step.x, 0f, 0f)) ? from + new Vector3(step.x, 0f, 0f)
                : !Physics.Blocks(this, from + new Vector3(0f, 0f, step.z)) ? from + new Vector3(0f, 0f, step.z) : from;
            if (to.y > 0f) to.y = 0f;
            transform.position = to;
            velocity = dt > 0f ? (to - from) / dt : Vector3.zero;
            return isGrounded;
        }
    }

    /// <summary>A body integrated by the physics step: forces change its velocity, gravity pulls it onto the ground y = 0.</summary>
    public class Rigidbody : Component
    {
        const float k_Friction = 6f;

        public Rigidbody() { Physics.s_Bodies.Add(this); }

        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        /// <summary>Force modes act as over one fixed step of Physics.FixedStep seconds, as Unity applies them.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Physics.FixedStep / mass); break;
                case ForceMode.Acceleration: velocity += force * Physics.FixedStep; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        /// <summary>The linear part only: bodies do not rotate here.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

        internal void Integrate(float dt)
        {
            Vector3 v = velocity;
            if (useGravity) v += Physics.s_Gravity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            Vector3 p = transform.position + v * dt;
            if (p.y <= 0f)
            {
                p.y = 0f;
                if (v.y < 0f) v.y = 0f;
                var flat = new Vector3(v.x, 0f, v.z);
                float speed = flat.magnitude;
                // Grounded bodies lose 6 units per second of horizontal speed (1 at dt 0.02
                // becomes 0.88), a fixed friction unlike Unity's, which comes from the colliders'
                // physic materials.
                if (speed > 0f) v = flat * (Mathf.Max(0f, speed - k_Friction * dt) / speed) + new Vector3(0f, v.y, 0f);
            }
            velocity = v;
            if (v != Vector3.zero) transform.position = p;
        }
    }

    /// <summary>
    /// No fields here, unlike Unity's SoftJointLimit, which carries limit, bounciness and
    /// contactDistance.
    /// </summary>
    public struct SoftJointLimit
    {
    }

    /// <summary>Joint settings are kept as state; bodies are not constrained by them here.</summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public Vector3 axis { get; set; } = Vector3.right;
        public float breakForce { get; set; } = Mathf.Infinity;
        public float breakTorque { get; set; } = Mathf.Infinity;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis { get; set; } = Vector3.up;
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit highTwistLimit { get; set; }
        public SoftJointLimit swing1Limit { get; set; }
        public SoftJointLimit swing2Limit { get; set; }
        public bool enableProjection { get; set; }
    }

    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity) { collider = other; this.relativeVelocity = relativeVelocity; }

        public Collider collider { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider.transform; } }
    }

    /// <summary>The legacy navigation agent: walks straight at its destination on the ground plane, facing its way.</summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;

        public float speed { get; set; } = 3.5f;

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        void Update()
        {
            if (!m_HasPath) return;
            Vector3 p = transform.position;
            Vector3 way = new Vector3(m_Destination.x - p.x, 0f, m_Destination.z - p.z);
            if (way == Vector3.zero) { m_HasPath = false; return; }
            // The agent faces its way at once and stops exactly on the destination, unlike
            // Unity's, which turns at angularSpeed, accelerates and halts within stoppingDistance.
            transform.rotation = Quaternion.LookRotation(way);
            transform.position = p + way.normalized * Mathf.Min(speed * Time.deltaTime, way.magnitude);
        }
    }
}
