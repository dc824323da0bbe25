/*
 * Sets every listed GameObject active or inactive to match the toggle, on each change and on
 * enable.
 */
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class VisibleToggleable : Toggleable
    {
        protected override void OnToggle(bool value)
        {
            foreach (var gameObject in _gameObjects)
            {
                gameObject.SetActive(value);
            }
        }
        
        [SerializeField] private GameObject[] _gameObjects;
    }
}
