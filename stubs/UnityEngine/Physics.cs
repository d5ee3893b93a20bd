// Stand-in for the Unity engine, written for this project (not Unity's code): plain physics. Free
// bodies fall, are slowed by their drag and move by their velocity, resting on the floor (y = 0);
// overlapping colliders get trigger or collision messages. No bounce and no push-out.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints { FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        public RigidbodyConstraints constraints;

        // A force over one fixed step.
        public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class Collision
    {
        internal Collision(Collider other) { collider = other; }

        /// <summary>
        /// Only the other collider is carried, unlike Unity's Collision, which also gives contact
        /// points and relative velocity.
        /// </summary>
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    internal static class Physics
    {
        const float Gravity = 9.81f;

        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void Step(float deltaTime)
        {
            var live = GameObject.scene.Where(g => g.activeInHierarchy).ToList();
            foreach (Rigidbody body in live.SelectMany(g => g.GetComponents<Rigidbody>()))
            {
                if (body.isKinematic || body.constraints == RigidbodyConstraints.FreezeAll)
                    continue;
                if (body.useGravity)
                    body.velocity.y -= Gravity * deltaTime;
                body.velocity *= 1f / (1f + body.drag * deltaTime);
                Vector3 position = body.transform.position + body.velocity * deltaTime;
                if (position.y < 0)
                {
                    position.y = 0;
                    body.velocity.y = Mathf.Max(body.velocity.y, 0);
                }
                body.transform.position = position;
            }

            var colliders = live.SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled)
                .Select(c => (collider: c, bounds: c.bounds, body: c.GetComponentInParent<Rigidbody>())).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if ((a.body == null && b.body == null) || a.body == b.body || !a.bounds.Intersects(b.bounds))
                        continue;
                    now.Add((a.collider, b.collider));
                    bool enter = !contacts.Contains((a.collider, b.collider));
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    // Of the two, the object made later hears of the contact first.
                    Touch(b.collider, a.collider, enter, trigger);
                    Touch(a.collider, b.collider, enter, trigger);
                }
            // Pairs that stopped touching just drop out of the set, and no OnTriggerExit or
            // OnCollisionExit is sent, unlike Unity.
            contacts = now;
        }

        static void Touch(Collider self, Collider other, bool enter, bool trigger)
        {
            if (self.destroyed || other.destroyed)
                return;
            if (trigger)
                Messages.Send(self.gameObject, enter ? "OnTriggerEnter" : "OnTriggerStay", other);
            else
                Messages.Send(self.gameObject, enter ? "OnCollisionEnter" : "OnCollisionStay", new Collision(other));
        }
    }
}
