// Stand-in for UnityEngine.Rigidbody and Collision: a body's state and its tie to the colliders on its object and below.
namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        public Rigidbody()
        {
            Physics.EnsureStepping();
            All.Add(this);
        }

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    }

    public abstract partial class Collider
    {
        /// <summary>The body on the collider's object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>(true);
    }

    public partial class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider ? collider.gameObject : null;
    }
}
