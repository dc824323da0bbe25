using Solbetor.Core;
using UnityEngine;

namespace Solbetor.ExtInput
{
    /// <summary>
    /// The application-wide input object, created once when the application initializes. It holds
    /// the on-screen controller: the touch controls placed under it show and hide together.
    /// </summary>
    public sealed class YuInInputGlobal : YuCoSingletonBase<YuInInputGlobal>
    {
        private GameObject _controller;

        private void Awake()
        {
            _controller = new GameObject("OnScreenController");
            _controller.transform.SetParent(transform, false);
        }

        public void HideController()
        {
            _controller.SetActive(false);
        }

        public void ShowController()
        {
            _controller.SetActive(true);
        }
    }
}
