/*
 * Tick drains this countdown by elapsed time, floored at zero. ResetTime restarts it at a random
 * length between the two bounds.
 */
using System;
using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// A countdown that restarts from a random time between its bounds.
    /// </summary>
    [Serializable]
    public class YuCoRandomCooldown
    {
        [SerializeField] private float _minTime;
        [SerializeField] private float _maxTime;
        /// <summary>
        /// Starts at 0, so IsCompleted is true until the first ResetTime.
        /// </summary>
        private float _remaining;

        public YuCoRandomCooldown(float minTime, float maxTime)
        {
            _minTime = minTime;
            _maxTime = maxTime;
        }

        public void ResetTime()
        {
            // Unity's float Random.Range can return either bound.
            _remaining = UnityEngine.Random.Range(_minTime, _maxTime);
        }

        public void Tick(float deltaTime)
        {
            _remaining = Mathf.Max(0f, _remaining - deltaTime);
        }

        public bool IsCompleted()
        {
            return _remaining <= 0f;
        }
    }
}
