/*
 * Stores a serializable copy of a polyline's points and computes its open length and axis-aligned
 * bounds again on every access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Splines
{
    [Serializable]
    public sealed class BeldeVioPathPoints
    {
        [SerializeField] private Vector3[] _points = Array.Empty<Vector3>();
        /// <summary>
        /// Cloning keeps later edits to the caller's array out of the stored points, and null
        /// becomes an empty path whose Bounds is default.
        /// </summary>
        public BeldeVioPathPoints(Vector3[] points) => _points = points != null ? (Vector3[])points.Clone() : Array.Empty<Vector3>();
        public IReadOnlyList<Vector3> Points => _points;
        public int Count => _points.Length;
        public float Length { get { float l = 0f; for (int i = 1; i < _points.Length; i++) l += Vector3.Distance(_points[i - 1], _points[i]); return l; } }
        public Bounds Bounds { get { if (_points.Length == 0) return default; var b = new Bounds(_points[0], Vector3.zero); for (int i = 1; i < _points.Length; i++) b.Encapsulate(_points[i]); return b; } }
    }
}
