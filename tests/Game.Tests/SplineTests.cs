/*
 * Checks the spline tooling from mesh to moving object. It covers welding a mesh into components,
 * finding a track mesh's two rails and closed centreline, computing an up per sample, and building
 * a closed spline. It also covers analysing, reducing and tilt-aligning that spline, sampling a
 * simulation path, and a follower riding the scene's track. The rail-loop mesh goes through these
 * stages once, in a lazily built Pipeline whose results the track tests share, with each stage
 * taking the previous one's output. Box and Circle build small meshes and splines for the other
 * cases, including input the tools must refuse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Modules.Splines;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Splines;
using Xunit;

namespace Game.Tests
{
    public class SplineTests
    {
        /// <summary>
        /// Built on the first read of Value and shared by every later test, so the mesh is read and
        /// processed once per run.
        /// </summary>
        private static readonly Lazy<Pipeline> Track = new Lazy<Pipeline>(() => new Pipeline());

        /// <summary>The rail-loop test mesh taken through extraction, orientation and build.</summary>
        private sealed class Pipeline
        {
            public readonly BeldeVioMeshAnalysis Analysis;
            public readonly BeldeVioMeshPathExtractionResult Extraction;
            public readonly BeldeVioRailOrientationResult Orientation;
            public readonly Spline Spline;

            public Pipeline()
            {
                Analysis = new BeldeVioMeshAnalyzer().Analyze(SplinePipeline.Program.ReadObj(Path.Combine(Folder(), "Data", "rail_loop.obj")), 0.001f);
                var settings = BeldeVioMeshPathExtractionSettings.Default;
                settings.sampleDistance = 1f;
                Extraction = new BeldeVioMeshPathExtractor().Extract(Analysis, settings);
                // Under these settings every sample finds its rails; a 0.1 search radius leaves
                // none, as the rejection test shows.
                Orientation = BeldeVioRailOrientation.Calculate(Extraction.PathPoints.Points, Extraction.RailA, Extraction.RailB,
                    Matrix4x4.identity, new BeldeVioRailOrientationSettings { searchRadius = 2f, widthTolerance = 0.25f, smoothing = 0.5f });
                Spline = BeldeVioRailSplineBuilder.Build(Extraction.PathPoints.Points, Orientation, Matrix4x4.identity);
            }
        }

        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time, so Data is found beside
        /// the test source whatever the working directory.
        /// </summary>
        private static string Folder([CallerFilePath] string file = null) => Path.GetDirectoryName(file);

        /// <summary>
        /// Appends eight corners and twelve triangles to the shared lists and returns a mesh of
        /// everything in them so far, so a second call yields both boxes in one mesh.
        /// </summary>
        private static Mesh Box(Vector3 centre, Vector3 size, List<Vector3> vertices, List<int> triangles)
        {
            int b = vertices.Count;
            for (int i = 0; i < 8; i++)
                vertices.Add(centre + Vector3.Scale(size * 0.5f, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1)));
            foreach (int q in new[] { 0132, 4675, 0451, 2376, 0264, 1573 })
            {
                // The four digits, thousands first, are corner indices offset by b: 4675 gives
                // corners 4, 6, 7, 5 and triangles (4, 6, 7) and (4, 7, 5). The literal 0132 is
                // 132, whose thousands digit is 0.
                int a = b + q / 1000, c = b + q / 100 % 10, d = b + q / 10 % 10, e = b + q % 10;
                triangles.AddRange(new[] { a, c, d, a, d, e });
            }
            return new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
        }

        /// <summary>A closed circle of four knots whose frames look along it, knot 1 rolled by the given angle.</summary>
        private static Spline Circle(float radius, float roll)
        {
            // Knots sit a quarter turn apart, starting at (radius, 0, 0) and running towards +z;
            // each knot's rotation looks along the circle there, so its tangents are given on
            // local z.
            var spline = new Spline(4, true);
            for (int i = 0; i < 4; i++)
            {
                float angle = i * Mathf.PI / 2f;
                var forward = new Vector3(-Mathf.Sin(angle), 0f, Mathf.Cos(angle));
                // The roll turns only knot 1, about its own forward axis.
                Quaternion rotation = Quaternion.AngleAxis(i == 1 ? roll : 0f, forward) * Quaternion.LookRotation(forward, Vector3.up);
                spline.Add(new BezierKnot(new Vector3(radius * Mathf.Cos(angle), 0f, radius * Mathf.Sin(angle)),
                    new float3(0f, 0f, -radius * 0.5523f), new float3(0f, 0f, radius * 0.5523f), rotation), TangentMode.Broken);
            }
            return spline;
        }

        [Fact]
        public void AnalyzerWeldsSeamsAndSortsComponentsLargestFirst()
        {
            // A quad split along a seam whose two vertices are doubled, and a lone triangle.
            var mesh = new Mesh
            {
                vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(0, 0, 0), new Vector3(1, 0, 1),
                    new Vector3(0, 0, 1), new Vector3(5, 0, 0), new Vector3(6, 0, 0), new Vector3(5, 0, 1) },
                triangles = new[] { 6, 7, 8, 0, 1, 2, 3, 4, 5 },
            };

            // A tolerance of 0.01 merges the doubled seam vertices, while 0 keeps them apart.
            var welded = new BeldeVioMeshAnalyzer().Analyze(mesh, 0.01f);
            var apart = new BeldeVioMeshAnalyzer().Analyze(mesh, 0f);

            // Nine vertices less the two doubled pairs leave 7.
            Assert.Equal(7, welded.WeldedVertexCount);
            // The two-triangle quad comes first although the lone triangle is listed first, and
            // its vertex count of 6 counts unwelded vertices.
            Assert.Equal(new[] { 6, 3 }, new[] { welded.Components[0].VertexCount, welded.Components[1].VertexCount });
            Assert.Equal(2, welded.Components[0].TriangleCount);
            Assert.Equal(new Vector3(1, 0, 1), welded.Components[0].Bounds.size);
            // Unwelded, the quad's halves share no vertex, so they form two components beside the
            // triangle.
            Assert.Equal(3, apart.Components.Count);
        }

        [Fact]
        public void ExtractorFindsTheTwoRailsAndTheClosedCentreline()
        {
            var track = Track.Value;
            Assert.True(track.Extraction.Success, track.Extraction.Message);
            Assert.Equal(14, track.Analysis.Components.Count);
            Assert.Equal(48, track.Extraction.RailA.Count);
            IReadOnlyList<Vector3> points = track.Extraction.PathPoints.Points;
            // The path is closed by repeating its first point at the end.
            Assert.Equal(points[0], points[points.Count - 1]);
            // The centreline of the oval x = 12 cos a, z = 8 sin a, y = sin 2a.
            foreach (Vector3 point in points)
                Assert.InRange(Mathf.Abs(point.x * point.x / 144f + point.z * point.z / 64f - 1f), 0f, 0.02f);
            Assert.InRange(track.Extraction.PathPoints.Length, 63.5f, 64.5f);

            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            Box(Vector3.zero, new Vector3(2, 0.1f, 0.2f), vertices, triangles);
            // The lists are shared, so this mesh holds both boxes; with no rail pair in it,
            // extraction fails without path points.
            var sleepers = Box(new Vector3(0, 0, 1), new Vector3(2, 0.1f, 0.2f), vertices, triangles);
            var noRails = new BeldeVioMeshPathExtractor().Extract(new BeldeVioMeshAnalyzer().Analyze(sleepers, 0.001f), BeldeVioMeshPathExtractionSettings.Default);
            Assert.False(noRails.Success);
            Assert.Null(noRails.PathPoints);
            Assert.StartsWith("No unique pair of track-sized closed tubes", noRails.Message);
        }

        [Fact]
        public void RailOrientationGivesAnUpPerSample()
        {
            var track = Track.Value;
            var orientation = track.Orientation;
            // The repeated closing point gets no up of its own, so there is one up per distinct
            // sample, and each of them was detected.
            Assert.Equal(track.Extraction.PathPoints.Count - 1, orientation.Up.Length);
            Assert.Equal(orientation.Up.Length, orientation.DetectedCount);
            Assert.InRange(orientation.EstimatedWidth, 1.45f, 1.55f);
            for (int i = 0; i < orientation.Up.Length; i++)
            {
                // Each up must be perpendicular to forward within 0.001, and within 3° of world up
                // projected off forward.
                Assert.InRange(Vector3.Dot(orientation.Up[i], orientation.Forward[i]), -1e-3f, 1e-3f);
                Assert.InRange(Vector3.Angle(orientation.Up[i], Vector3.ProjectOnPlane(Vector3.up, orientation.Forward[i])), 0f, 3f);
            }
        }

        [Fact]
        public void SplineBuildIsClosedWithSmallUpError()
        {
            var track = Track.Value;
            Assert.True(track.Spline.Closed);
            Assert.Equal(track.Orientation.Up.Length, track.Spline.Count);
            Assert.InRange(track.Spline.GetLength(), 63.5f, 64.5f);
            Assert.InRange(BeldeVioRailSplineBuilder.MeasureUpError(track.Spline, track.Orientation, Matrix4x4.identity), 0f, 3f);
        }

        [Fact]
        public void OptimizerAnalyzesReducesAndAlignsTilt()
        {
            var spline = Track.Value.Spline;
            // The densely sampled track has no close pairs and no sharp points at these settings,
            // and every knot counts as redundant.
            var analysis = BeldeVioSplineOptimizer.Analyze(spline, Matrix4x4.identity, 0.5f, 30f);
            Assert.Equal(spline.Count, analysis.KnotCount);
            Assert.Equal(0, analysis.ClosePairs);
            Assert.Empty(analysis.SharpPoints);
            Assert.Equal(spline.Count, analysis.RedundantPoints);

            // Knots are removed down to no fewer than 8, with the deviation bound inside the 0.2
            // passed in.
            var optimized = BeldeVioSplineOptimizer.Optimize(spline, Matrix4x4.identity, 0.5f, 30f, 0.2f, 0.5f);
            Assert.True(optimized.HasChanges);
            Assert.True(optimized.Spline.Closed);
            Assert.InRange(optimized.Spline.Count, 8, spline.Count - 1);
            Assert.InRange(optimized.DeviationUpperBound, 0f, 0.2f);
            Assert.StartsWith($"Knots: {spline.Count} -> {optimized.Spline.Count}.", optimized.Message);

            // Alignment changes only rotations, so knot count and every position stay the same.
            var aligned = BeldeVioSplineOptimizer.AlignTilt(spline, Matrix4x4.identity, 2f, 30f, 0.05f);
            Assert.Equal(spline.Count, aligned.Spline.Count);
            Assert.InRange(aligned.DeviationUpperBound, 0f, 0.05f);
            for (int i = 0; i < spline.Count; i++)
                Assert.Equal(spline[i].Position, aligned.Spline[i].Position);

            // Sharp corners count only where the spline continues through them.
            var square = new Spline(4, true);
            var open = new Spline(4, false);
            foreach (var corner in new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 4), new Vector3(0, 0, 4) })
            {
                var knot = new BezierKnot(corner, default, default, Quaternion.identity);
                square.Add(knot, TangentMode.Broken);
                open.Add(knot, TangentMode.Broken);
            }

            // Every corner of the closed square turns 90°, above the 45° threshold, so all four
            // count.
            Assert.Equal(4, BeldeVioSplineOptimizer.Analyze(square, Matrix4x4.identity, 0.1f, 45f).SharpPoints.Count);
            var openAnalysis = BeldeVioSplineOptimizer.Analyze(open, Matrix4x4.identity, 4f, 45f);
            // An open spline does not continue past its ends, so only its two inner knots count.
            Assert.Equal(2, openAnalysis.SharpPoints.Count);
            Assert.Equal(0, openAnalysis.ClosePairs);
        }

        [Fact]
        public void TiltAlignmentSpreadsARollAndTheSimulationPathFollowsTheCircle()
        {
            var circle = Circle(5f, 0f);
            var path = new BeldeVioSplineSimulationPath(circle, Matrix4x4.identity);
            Assert.InRange(path.Length, 2f * Mathf.PI * 5f - 0.05f, 2f * Mathf.PI * 5f + 0.05f);
            // A quarter of the length lands on knot 1 at (0, 0, 5), heading along -x with world
            // up.
            path.Evaluate(path.Length / 4f, out Vector3 position, out Quaternion rotation);
            Assert.InRange(Vector3.Distance(position, new Vector3(0, 0, 5)), 0f, 0.02f);
            Assert.InRange(Vector3.Angle(rotation * Vector3.forward, Vector3.left), 0f, 1f);
            Assert.InRange(Vector3.Angle(rotation * Vector3.up, Vector3.up), 0f, 1f);

            var rolled = Circle(5f, 60f);
            // Knot 1's 60° roll shrinks, and knot 0, which had none, gains some, so the roll is
            // spread over neighbouring knots.
            var aligned = BeldeVioSplineTiltAlignment.Align(rolled, Matrix4x4.identity, 2f, 5f);
            float Roll(Spline spline, int knot) => Vector3.Angle(math.rotate(spline[knot].Rotation, new float3(0, 1, 0)), Vector3.up);
            Assert.InRange(Roll(aligned, 1), 1f, 50f);
            Assert.InRange(Roll(aligned, 0), 1f, 50f);
            for (int i = 0; i < 4; i++)
            {
                // Positions stay equal, and each curve's P1 moves by no more than 1e-4.
                Assert.Equal(rolled[i].Position, aligned[i].Position);
                Assert.InRange(Vector3.Distance(rolled.GetCurve(i).P1, aligned.GetCurve(i).P1), 0f, 1e-4f);
            }
        }

        [Fact]
        public void SplineToolsRejectUnusableInput()
        {
            var spline = Track.Value.Spline;
            var none = BeldeVioRailOrientation.Calculate(Track.Value.Extraction.PathPoints.Points, Track.Value.Extraction.RailA,
                Track.Value.Extraction.RailB, Matrix4x4.identity, new BeldeVioRailOrientationSettings { searchRadius = 0.1f, widthTolerance = 0.25f });
            Assert.False(none.CanExport);
            Assert.Throws<ArgumentException>(() => BeldeVioRailSplineBuilder.Build(Track.Value.Extraction.PathPoints.Points, none, Matrix4x4.identity));
            // A zero deviation bound, where the optimizing test passes 0.2, and an all-zero
            // transform are both refused.
            Assert.Throws<ArgumentException>(() => BeldeVioSplineOptimizer.Optimize(spline, Matrix4x4.identity, 0.5f, 30f, 0f, 0.5f));
            Assert.Throws<ArgumentException>(() => BeldeVioSplineOptimizer.Analyze(spline, Matrix4x4.zero, 0.5f, 30f));
        }

        [Fact]
        public void FollowerRidesTheLetsPlayTrackAtItsSpeed()
        {
            Run.Host("Noname_LetsPlay", 31);
            var follower = UnityEngine.Object.FindFirstObjectByType<BeldeVioSplineFollower>();
            var cart = GameObject.Find("Spline Cart").transform;
            var centre = follower.Container.transform.position;
            // Arc length on the radius-5 circle, from the angle about the container's centre
            // wrapped into 0..2π; 30 frames at 10 units/s give 5, so a frame lasts 1/60 s.
            float Travelled() => Mathf.Repeat(Mathf.Atan2(cart.position.z - centre.z, cart.position.x - centre.x), 2f * Mathf.PI) * 5f;
            // Frame 1 starts at speed 0; the next 30 frames move at the default 10 units/s.
            Assert.InRange(Vector3.Distance(cart.position, centre), 4.99f, 5.01f);
            Assert.InRange(Travelled(), 4.95f, 5.05f);
            // The forward must run along the circle, given by the cross product of the radius
            // vector and world up.
            Assert.InRange(Vector3.Angle(cart.forward, Vector3.Cross(cart.position - centre, Vector3.up)), 0f, 2f);

            int poses = 0;
            follower.OnPoseUpdated.AddListener((p, r) => poses++);
            // After this key, one frame still runs at 10 and five run at 20, giving (10 + 100) /
            // 60 ≈ 1.83 units.
            follower.Speed.Add(0f, 20f);
            float before = Travelled();
            for (int i = 0; i < 6; i++) EngineLoop.Frame();
            Assert.Equal(6, poses);
            // The first of these frames still moves at the speed found before the key was added.
            Assert.InRange(Travelled() - before, (10f + 5 * 20f) / 60f - 0.02f, (10f + 5 * 20f) / 60f + 0.02f);
        }
    }
}
