/*
 * Serializable tuning values for centerline extraction. The Min and Range attributes only
 * constrain inspector editing, and the extractor clamps the values again. A zero sampleDistance
 * lets the resolution set the sample count, and a zero simplificationTolerance disables
 * simplification.
 */
using UnityEngine;

namespace Modules.Splines
{
    [System.Serializable]
    public struct BeldeVioMeshPathExtractionSettings
    {
        [Min(16)] public int extractionResolution;
        [Min(0f)] public float sampleDistance;
        [Min(0f)] public float simplificationTolerance;
        [Range(0, 8)] public int smoothingIterations;

        public static BeldeVioMeshPathExtractionSettings Default => new()
        {
            extractionResolution = 512,
            sampleDistance = 0f,
            simplificationTolerance = 0f,
            smoothingIterations = 0,
        };
    }
}
