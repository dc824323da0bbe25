/*
 * Draws a predicted path's points on a line renderer and, when the path is blocked, places an
 * optional marker at the hit, facing along the surface normal.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// Shows a predicted throw path as a line, with a marker where it lands.
    /// </summary>
    public class YuCoThrowTrajectoryRenderer : YuCoMonoBehaviour
    {
        [SerializeField] private LineRenderer _line;
        [SerializeField] private GameObject _hitMarker;

        public void Show(List<Vector3> points, bool blocked, RaycastHit hit)
        {
            // The count is set first so the line holds exactly these points and no stale ones.
            _line.positionCount = points.Count;
            _line.SetPositions(points.ToArray());
            _line.enabled = true;
            // With no marker assigned, only the line is shown.
            if (_hitMarker == null) return;
            _hitMarker.SetActive(blocked);
            if (blocked)
                _hitMarker.transform.SetPositionAndRotation(hit.point, Quaternion.LookRotation(hit.normal));
        }

        public void Hide()
        {
            _line.enabled = false;
            // Hide leaves the line's positions in place; the next Show replaces them.
            if (_hitMarker != null) _hitMarker.SetActive(false);
        }
    }
}
