using System;
using UnityEngine;

namespace Solbetor.Kinematic.Engine
{
    /// <summary>
    /// What the motor stands on after its last update.
    /// </summary>
    public struct YuKiGroundingStatus
    {
        public bool IsStableOnGround;
        public Vector3 GroundNormal;
        public Collider GroundCollider;
    }

    /// <summary>
    /// The owner of a motor: sets its velocity and rotation each update and hears when grounding
    /// has been resolved.
    /// </summary>
    public interface IYuKiMotorController
    {
        void UpdateVelocity(ref Vector3 velocity, float deltaTime);
        void UpdateRotation(ref Quaternion rotation, float deltaTime);
        void AfterGroundingUpdate(float deltaTime);
    }

    /// <summary>
    /// Marks a rigidbody whose motion the standing motor should follow, e.g. a moving platform.
    /// </summary>
    public interface IYuKiAttachableRigidbody
    {
    }

    /// <summary>
    /// A kinematic capsule (the CapsuleCollider beside it, standing upright) moved each fixed step
    /// by its velocity, pushed out of the solid colliders it runs into and kept on stable ground
    /// below it. It carries along with the rigidbody it stands on.
    /// </summary>
    public sealed class YuKiMotor : MonoBehaviour
    {
        [SerializeField] private CapsuleCollider _capsule;
        [SerializeField] private float _maxStableSlopeAngle = 60f;
        [SerializeField] private float _groundSnapDistance = 0.1f;

        private const float Skin = 0.02f;
        private const float UnGroundTime = 0.1f;

        private float _unGroundTimer;
        private Vector3 _bodyPosition;
        private Quaternion _bodyRotation;

        public IYuKiMotorController Controller { get; set; }
        public Vector3 BaseVelocity { get; set; }
        public YuKiGroundingStatus GroundingStatus { get; private set; }
        public YuKiGroundingStatus LastGroundingStatus { get; private set; }
        public Rigidbody AttachedRigidbody { get; private set; }

        public event Action<Rigidbody> OnAttachedRigidbody;
        public event Action<Rigidbody> OnDetachedRigidbody;

        private void Awake()
        {
            if (_capsule == null)
                _capsule = GetComponent<CapsuleCollider>();
        }

        /// <summary>
        /// Places the motor at once; the velocity is kept, the ground is the one touched there. Interpolation
        /// is always bypassed here, the flag is kept for the callers' form.
        /// </summary>
        public void SetTransformPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            transform.SetPositionAndRotation(position, rotation);
            GroundingStatus = ProbeGround(false);
            if (AttachedRigidbody)
                (_bodyPosition, _bodyRotation) = (AttachedRigidbody.position, AttachedRigidbody.rotation);
        }

        /// <summary>Leaves the ground and skips ground snapping for a short time, e.g. for a jump.</summary>
        public void ForceUnGround()
        {
            _unGroundTimer = UnGroundTime;
        }

        private void FixedUpdate()
        {
            var dt = Time.fixedDeltaTime;
            FollowAttachedRigidbody();

            var velocity = BaseVelocity;
            var rotation = transform.rotation;
            Controller?.UpdateVelocity(ref velocity, dt);
            Controller?.UpdateRotation(ref rotation, dt);
            transform.rotation = rotation;

            // Moves in sub-steps no longer than half the radius so a fall does not pass through
            // thin floors.
            var motion = velocity * dt;
            var steps = Mathf.Max(1, Mathf.CeilToInt(motion.magnitude / (_capsule.radius * 0.5f)));
            for (var i = 0; i < steps; i++)
            {
                transform.position += motion / steps;
                velocity = ResolveOverlaps(velocity);
            }

            _unGroundTimer -= dt;
            LastGroundingStatus = GroundingStatus;
            GroundingStatus = _unGroundTimer > 0f ? default : ProbeGround(LastGroundingStatus.IsStableOnGround);
            if (GroundingStatus.IsStableOnGround && Vector3.Dot(velocity, GroundingStatus.GroundNormal) < 0f)
                velocity = Vector3.ProjectOnPlane(velocity, GroundingStatus.GroundNormal);
            BaseVelocity = velocity;
            UpdateAttachedRigidbody(GroundingStatus.IsStableOnGround ? GroundingStatus.GroundCollider.attachedRigidbody : null);
            Controller?.AfterGroundingUpdate(dt);
        }

        private void FollowAttachedRigidbody()
        {
            if (!AttachedRigidbody)
                return;
            var delta = AttachedRigidbody.rotation * Quaternion.Inverse(_bodyRotation);
            var position = AttachedRigidbody.position + delta * (transform.position - _bodyPosition);
            var forward = Vector3.ProjectOnPlane(delta * transform.forward, transform.up);
            transform.SetPositionAndRotation(position, forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward, transform.up) : transform.rotation);
            (_bodyPosition, _bodyRotation) = (AttachedRigidbody.position, AttachedRigidbody.rotation);
        }

        private void UpdateAttachedRigidbody(Rigidbody body)
        {
            if (body == AttachedRigidbody)
                return;
            var previous = AttachedRigidbody;
            AttachedRigidbody = body;
            if (body)
                (_bodyPosition, _bodyRotation) = (body.position, body.rotation);
            if (previous)
                OnDetachedRigidbody?.Invoke(previous);
            if (body)
                OnAttachedRigidbody?.Invoke(body);
        }

        private (Vector3 bottom, Vector3 top) Segment()
        {
            var half = Mathf.Max(0f, _capsule.height * 0.5f - _capsule.radius);
            return (transform.TransformPoint(_capsule.center - Vector3.up * half), transform.TransformPoint(_capsule.center + Vector3.up * half));
        }

        /// <summary>Pushes the capsule out of each solid collider it overlaps and drops the velocity into it.</summary>
        private Vector3 ResolveOverlaps(Vector3 velocity)
        {
            foreach (var other in Solids())
            {
                var (a, b) = Segment();
                var (onSegment, contact) = Closest(other, a, b);
                var away = onSegment - contact;
                if (away.magnitude >= _capsule.radius)
                    continue;
                var normal = away.sqrMagnitude > 1e-8f ? away.normalized : Vector3.up;
                transform.position += normal * (_capsule.radius - away.magnitude);
                var into = Vector3.Dot(velocity, normal);
                if (into < 0f)
                    velocity -= normal * into;
            }
            return velocity;
        }

        /// <summary>
        /// Finds the nearest stable ground under the bottom sphere: touching it, or within the snap
        /// distance when the motor stood on ground before (then it is pulled down onto it).
        /// </summary>
        private YuKiGroundingStatus ProbeGround(bool wasStable)
        {
            var status = new YuKiGroundingStatus();
            var reach = _capsule.radius + (wasStable ? _groundSnapDistance : Skin);
            var minUp = Mathf.Cos(_maxStableSlopeAngle * Mathf.Deg2Rad);
            var best = float.MaxValue;
            var bottom = Segment().bottom;
            foreach (var other in Solids())
            {
                var contact = other.ClosestPoint(bottom);
                var away = bottom - contact;
                var distance = away.magnitude;
                if (distance > reach || distance >= best)
                    continue;
                var normal = distance > 1e-4f ? away / distance : Vector3.up;
                if (Vector3.Dot(normal, transform.up) < minUp)
                    continue;
                best = distance;
                status.IsStableOnGround = true;
                status.GroundNormal = normal;
                status.GroundCollider = other;
            }
            if (status.IsStableOnGround && best > _capsule.radius)
                transform.position -= status.GroundNormal * (best - _capsule.radius);
            return status;
        }

        private static (Vector3 onSegment, Vector3 contact) Closest(Collider other, Vector3 a, Vector3 b)
        {
            var onSegment = OnSegment(a, b, other.bounds.center);
            var contact = other.ClosestPoint(onSegment);
            for (var i = 0; i < 4; i++)
            {
                onSegment = OnSegment(a, b, contact);
                contact = other.ClosestPoint(onSegment);
            }
            return (onSegment, contact);
        }

        private static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
        }

        /// <summary>Live solid colliders that are not part of this character.</summary>
        private System.Collections.Generic.IEnumerable<Collider> Solids()
        {
            foreach (var other in FindObjectsByType<Collider>(FindObjectsSortMode.None))
            {
                if (!other.enabled || other.isTrigger || IsOwn(other.transform))
                    continue;
                yield return other;
            }
        }

        private bool IsOwn(Transform other)
        {
            for (var t = other; t != null; t = t.parent)
                if (t == transform)
                    return true;
            return false;
        }
    }
}
