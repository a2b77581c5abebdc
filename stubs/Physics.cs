// Stand-in for the Unity engine's 2D physics components. Bodies fall in Engine.Step; there is no
// collision detection: the start delivers contacts with SendMessage("OnCollisionEnter2D", ...).
namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public float mass { get; set; } = 1;

        /// <summary>A force acts for one physics step of 0.02 s.</summary>
        public void AddForce(Vector2 force)
        {
            velocity += force / mass * 0.02f;
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public PhysicsMaterial2D sharedMaterial { get; set; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class SpringJoint2D : Component
    {
    }

    public struct ContactPoint2D
    {
        public ContactPoint2D(Vector2 point, Vector2 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector2 point { get; }
        public Vector2 normal { get; }
    }

    /// <summary>What one side of a contact is told: the other object and how they met.</summary>
    public class Collision2D
    {
        public Collision2D(GameObject gameObject, Vector2 relativeVelocity, params ContactPoint2D[] contacts)
        {
            this.gameObject = gameObject;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }

        public GameObject gameObject { get; }
        public Vector2 relativeVelocity { get; }
        public ContactPoint2D[] contacts { get; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
