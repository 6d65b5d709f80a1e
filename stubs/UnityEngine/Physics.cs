// Plain stand-in for Unity's engine: colliders and collisions. Contacts are found between spheres
// by Host.Frame; only the members the project calls.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        internal virtual bool Overlaps(Collider other)
        {
            return false;
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override bool Overlaps(Collider other)
        {
            SphereCollider sphere = other as SphereCollider;
            if (sphere == null)
                return false;
            return Vector3.Distance(transform.position + center, sphere.transform.position + sphere.center) <= radius + sphere.radius;
        }
    }

    public sealed class Collision
    {
        public Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; private set; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }
}
