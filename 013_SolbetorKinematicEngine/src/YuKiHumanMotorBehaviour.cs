using System;
using System.Collections.Generic;
using Atomic.Elements;
using Solbetor.Core;
using UnityEngine;

namespace Solbetor.Kinematic.Engine
{
    /// <summary>
    /// What the owner wants the character to do; kept until the next intent replaces it.
    /// </summary>
    public struct YuKiHumanMotorBehaviourIntent
    {
        public YuCoRotationMode RotationMode;
        public Vector3 MoveDirection;
        public Vector3 RotateDirection;
        public bool IsSprintHold;
        public bool IsWalkHold;
        public bool IsJumpDown;
    }

    /// <summary>
    /// Takes the movement intent of the character's owner.
    /// </summary>
    public partial interface IYuKiHumanMotorUpdate
    {
        void UpdateMovementIntent(YuKiHumanMotorBehaviourIntent intent);
    }

    /// <summary>
    /// Drives a motor as a walking human: runs (walks, sprints) along the move direction, turns to
    /// the look or move direction, jumps from stable ground and falls under gravity. While the
    /// condition fails the character takes no input: it stops, does not turn or jump, and still
    /// falls.
    /// </summary>
    public partial class YuKiHumanMotorBehaviour : MonoBehaviour, IYuKiHumanMotorUpdate, IYuKiMotorController
    {
        [SerializeField] private YuKiMotor _motor;
        [SerializeField] private float _walkSpeed = 2f;
        [SerializeField] private float _runSpeed = 4.5f;
        [SerializeField] private float _sprintSpeed = 7f;
        [SerializeField] private float _groundSharpness = 15f;
        [SerializeField] private float _airAcceleration = 10f;
        [SerializeField] private float _rotationSharpness = 10f;
        [SerializeField] private float _jumpSpeed = 6f;
        [SerializeField] private Vector3 _gravity = new Vector3(0f, -20f, 0f);

        private const float GroundMovingSpeed = 0.1f;

        private YuKiHumanMotorBehaviourIntent _intent;
        private bool _jumpRequested;
        private bool _isGroundMoving;

        public YuKiMotor Motor => _motor;
        /// <summary>All terms must hold for the character to take input.</summary>
        public IExpression<bool> Condition { get; } = new AndExpression();
        /// <summary>Any term that holds makes the character face the look direction whatever the intent's mode.</summary>
        public IExpression<bool> RotationModeAsLookingCondition { get; } = new AnyExpression();
        /// <summary>The gravity manager that holds this character's gravity; none uses the character's own.</summary>
        public YuKiGravityManager GravityManager { get; internal set; }
        public Vector3 Gravity => GravityManager ? GravityManager.Gravity : _gravity;

        public event Action OnLanded;
        public event Action<bool> OnGroundMoving;

        private void Awake()
        {
            if (_motor == null)
                _motor = GetComponent<YuKiMotor>();
            _motor.Controller = this;
        }

        public void UpdateMovementIntent(YuKiHumanMotorBehaviourIntent intent)
        {
            _intent = intent;
            // A jump press is kept for the next motor update, which may come after several frames.
            _jumpRequested |= intent.IsJumpDown;
        }

        public void UpdateVelocity(ref Vector3 velocity, float deltaTime)
        {
            var canMove = Condition.Invoke();
            var up = _motor.transform.up;
            var target = canMove ? Vector3.ClampMagnitude(Vector3.ProjectOnPlane(_intent.MoveDirection, up), 1f) * Speed() : Vector3.zero;
            var grounding = _motor.GroundingStatus;
            if (grounding.IsStableOnGround)
            {
                target = Vector3.ProjectOnPlane(target, grounding.GroundNormal).normalized * target.magnitude;
                velocity = Vector3.Lerp(velocity, target, 1f - Mathf.Exp(-_groundSharpness * deltaTime));
            }
            else
            {
                var vertical = Vector3.Project(velocity, up);
                velocity = vertical + Vector3.MoveTowards(velocity - vertical, target, _airAcceleration * deltaTime) + Gravity * deltaTime;
            }

            // Jumps only from stable ground; a press in the air is dropped.
            if (_jumpRequested && canMove && grounding.IsStableOnGround)
            {
                velocity += up * (_jumpSpeed - Vector3.Dot(velocity, up));
                _motor.ForceUnGround();
            }
            _jumpRequested = false;
        }

        public void UpdateRotation(ref Quaternion rotation, float deltaTime)
        {
            if (!Condition.Invoke())
                return;
            var up = _motor.transform.up;
            var looking = _intent.RotationMode == YuCoRotationMode.LookForward || RotationModeAsLookingCondition.Invoke();
            var direction = Vector3.ProjectOnPlane(looking ? _intent.RotateDirection : _intent.MoveDirection, up);
            if (direction.sqrMagnitude < 1e-6f)
                return;
            rotation = Quaternion.Slerp(rotation, Quaternion.LookRotation(direction, up), 1f - Mathf.Exp(-_rotationSharpness * deltaTime));
        }

        public void AfterGroundingUpdate(float deltaTime)
        {
            var grounding = _motor.GroundingStatus;
            if (grounding.IsStableOnGround && !_motor.LastGroundingStatus.IsStableOnGround)
                OnLanded?.Invoke();
            var moving = grounding.IsStableOnGround && Vector3.ProjectOnPlane(_motor.BaseVelocity, grounding.GroundNormal).magnitude > GroundMovingSpeed;
            if (moving == _isGroundMoving)
                return;
            _isGroundMoving = moving;
            OnGroundMoving?.Invoke(moving);
        }

        private float Speed() => _intent.IsSprintHold ? _sprintSpeed : _intent.IsWalkHold ? _walkSpeed : _runSpeed;

        /// <summary>True when any member is true; false when empty.</summary>
        private sealed class AnyExpression : IExpression<bool>
        {
            private readonly List<Func<bool>> _members = new List<Func<bool>>();

            public bool Invoke()
            {
                foreach (var member in _members.ToArray())
                    if (member())
                        return true;
                return false;
            }

            public void Add(Func<bool> member) => _members.Add(member);
            public void Remove(Func<bool> member) => _members.Remove(member);
            public void Add(IExpression<bool> member) => _members.Add(member.Invoke);
        }
    }
}
