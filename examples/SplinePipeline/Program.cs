// The rail-loop pipeline run once on a Wavefront OBJ track mesh: analysis, centreline extraction, rail orientation, spline build and optimization.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Modules.Splines;
using UnityEngine;

namespace SplinePipeline
{
    public static class Program
    {
        /// <summary>
        /// Returns 1 when extraction fails or the orientation cannot be exported, and 0 once every
        /// stage has run and printed its summary.
        /// </summary>
        public static int Main(string[] args)
        {
            // With no argument, the sample rail loop is read by a path relative to the working
            // directory.
            string path = args.Length > 0 ? args[0] : "tests/Game.Tests/Data/rail_loop.obj";
            Mesh mesh = ReadObj(path);

            // Each stage feeds the next: the analysis goes into extraction, its points and two
            // rails into orientation, and points plus orientation into the spline build.
            BeldeVioMeshAnalysis analysis = new BeldeVioMeshAnalyzer().Analyze(mesh, 0.001f);
            Console.WriteLine($"Mesh: {analysis.VertexCount} vertices ({analysis.WeldedVertexCount} welded), {analysis.TriangleCount} triangles, {analysis.Components.Count} components");

            var settings = BeldeVioMeshPathExtractionSettings.Default;
            settings.sampleDistance = 1f;
            BeldeVioMeshPathExtractionResult extraction = new BeldeVioMeshPathExtractor().Extract(analysis, settings);
            Console.WriteLine($"Extraction: {extraction.Message}");
            // Stopping here skips everything that reads the extracted points and rails.
            if (!extraction.Success) return 1;
            Console.WriteLine($"Centreline: {extraction.PathPoints.Count} points, length {extraction.PathPoints.Length:F2}");

            var orientationSettings = new BeldeVioRailOrientationSettings { searchRadius = 2f, widthTolerance = 0.25f, smoothing = 0.5f };
            BeldeVioRailOrientationResult orientation = BeldeVioRailOrientation.Calculate(extraction.PathPoints.Points,
                extraction.RailA, extraction.RailB, Matrix4x4.identity, orientationSettings);
            Console.WriteLine($"Orientation: {orientation.DetectedCount} detected, {orientation.RecoveredCount} recovered, {orientation.AmbiguousCount} ambiguous, "
                + $"width {orientation.EstimatedWidth:F3}, max rotation change {orientation.MaximumRotationChange:F2} deg");
            // Without an exportable orientation, no spline is built.
            if (!orientation.CanExport) return 1;

            var spline = BeldeVioRailSplineBuilder.Build(extraction.PathPoints.Points, orientation, Matrix4x4.identity);
            float upError = BeldeVioRailSplineBuilder.MeasureUpError(spline, orientation, Matrix4x4.identity);
            Console.WriteLine($"Spline: {spline.Count} knots, closed {spline.Closed}, length {spline.GetLength():F2}, up error {upError:F2} deg");

            BeldeVioSplineAnalysis splineAnalysis = BeldeVioSplineOptimizer.Analyze(spline, Matrix4x4.identity, 0.5f, 30f);
            Console.WriteLine($"Analysis: {splineAnalysis.KnotCount} knots, {splineAnalysis.ClosePairs} close pairs, "
                + $"{splineAnalysis.SharpPoints.Count} sharp points, {splineAnalysis.RedundantPoints} redundant points");

            // Optimize gets the same 0.5 and 30 that Analyze got, plus two more values; only its
            // message is printed.
            BeldeVioSplineOptimization optimization = BeldeVioSplineOptimizer.Optimize(spline, Matrix4x4.identity, 0.5f, 30f, 0.2f, 0.5f);
            Console.WriteLine($"Optimization: {optimization.Message}");
            return 0;
        }

        /// <summary>Reads the vertices and faces of a Wavefront OBJ file; polygons become triangle fans.</summary>
        public static Mesh ReadObj(string path)
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            foreach (string line in File.ReadLines(path))
            {
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                if (parts[0] == "v")
                {
                    // Only x, y and z are read; a fourth component is ignored, and lines such as
                    // vt, vn or comments match neither branch.
                    vertices.Add(new Vector3(Parse(parts[1]), Parse(parts[2]), Parse(parts[3])));
                }
                else if (parts[0] == "f")
                {
                    // Polygons fan out from their first corner: "f 1 2 3 4" gives triangles
                    // (0,1,2) and (0,2,3), and a face with fewer than three corners adds nothing.
                    for (int i = 3; i < parts.Length; i++)
                    {
                        // vertices.Count is taken while the face is read, so negative indices
                        // point back from the vertices listed before this line.
                        triangles.Add(Index(parts[1], vertices.Count));
                        triangles.Add(Index(parts[i - 1], vertices.Count));
                        triangles.Add(Index(parts[i], vertices.Count));
                    }
                }
            }
            // Only positions and triangles are set on the mesh.
            return new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
        }

        /// <summary>
        /// Invariant culture, so a decimal point parses the same in every locale.
        /// </summary>
        private static float Parse(string value) => float.Parse(value, CultureInfo.InvariantCulture);

        /// <summary>A face corner "v/vt/vn": 1-based, or negative counting back from the last vertex.</summary>
        private static int Index(string corner, int count)
        {
            int index = int.Parse(corner.Split('/')[0], CultureInfo.InvariantCulture);
            // With 10 vertices read so far, "3/1/2" gives 2 and "-1" gives 9, the last vertex.
            return index < 0 ? count + index : index - 1;
        }
    }
}
