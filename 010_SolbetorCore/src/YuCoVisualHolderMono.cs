/*
 * Tracks a shown flag, mirrors it onto an optional visual's active state, and raises OnShown only
 * when the flag actually changes.
 */
using System;
using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// A visual holder on an object: showing activates its visual, hiding deactivates it.
    /// </summary>
    public class YuCoVisualHolderMono : YuCoMonoBehaviour, IYuCoVisualHolder
    {
        [SerializeField] private GameObject _visual;
        /// <summary>
        /// The serialized start value is not applied to the visual, which keeps its scene state
        /// until the first change.
        /// </summary>
        [SerializeField] private bool _shown;

        public event Action<bool> OnShown;

        public bool IsShownHolder => _shown;

        public void ShowHolder()
        {
            SetShown(true);
        }

        public void HideHolder()
        {
            SetShown(false);
        }

        private void SetShown(bool shown)
        {
            // A repeated show or hide does nothing and raises no event.
            if (_shown == shown) return;
            _shown = shown;
            if (_visual) _visual.SetActive(shown);
            OnShown?.Invoke(shown);
        }
    }
}
