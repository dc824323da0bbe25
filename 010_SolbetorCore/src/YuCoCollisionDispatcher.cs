using System;
using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// Passes the collisions of its object on to plain classes.
    /// </summary>
    public class YuCoCollisionDispatcher : YuCoMonoBehaviour
    {
        public event Action<Collision> OnEnter;

        private void OnCollisionEnter(Collision collision)
        {
            OnEnter?.Invoke(collision);
        }
    }
}
