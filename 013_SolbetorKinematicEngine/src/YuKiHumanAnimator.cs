using System;
using UnityEngine;

namespace Solbetor.Kinematic.Engine
{
    /// <summary>
    /// Feeds a human's animator from its motor: speed and grounded each frame, a land trigger on
    /// landing.
    /// </summary>
    [Serializable]
    public sealed class YuKiHumanAnimatorBehaviour
    {
        [SerializeField] private YuKiHumanMotorBehaviour _humanMotorBehaviour;
        [SerializeField] private Animator _animator;

        public YuKiHumanMotorBehaviour HumanMotorBehaviour => _humanMotorBehaviour;

        internal void Bind() => _humanMotorBehaviour.OnLanded += OnLanded;

        internal void Unbind() => _humanMotorBehaviour.OnLanded -= OnLanded;

        internal void Update()
        {
            if (!_animator)
                return;
            var motor = _humanMotorBehaviour.Motor;
            _animator.SetFloat("Speed", Vector3.ProjectOnPlane(motor.BaseVelocity, motor.transform.up).magnitude);
            _animator.SetBool("Grounded", motor.GroundingStatus.IsStableOnGround);
        }

        private void OnLanded()
        {
            if (_animator)
                _animator.SetTrigger("Land");
        }
    }

    /// <summary>
    /// The animator side of a human character; it runs once installed by the entity that owns it.
    /// </summary>
    public sealed class YuKiHumanAnimator : MonoBehaviour
    {
        [SerializeField] private YuKiHumanAnimatorBehaviour _humanAnimatorBehaviour;

        private bool _installed;

        public YuKiHumanAnimatorBehaviour HumanAnimatorBehaviour => _humanAnimatorBehaviour;

        public void Install()
        {
            if (_installed)
                return;
            _installed = true;
            _humanAnimatorBehaviour.Bind();
        }

        private void LateUpdate()
        {
            if (_installed)
                _humanAnimatorBehaviour.Update();
        }

        private void OnDestroy()
        {
            if (_installed)
                _humanAnimatorBehaviour.Unbind();
        }
    }
}
