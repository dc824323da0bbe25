/*
 * Reduces and smooths a Unity spline while bounding, in world units, how far the result may move
 * from the original. Optimize picks a subset of knots from corner detection and a recursive chord
 * split (SelectPoints, Reduce). Build then blends each kept knot's tangents toward a chord-based
 * estimate. Verify checks every output curve against flattened source polylines (Flatten,
 * DirectedBound, SegmentBound). Optimize tries gentler settings in turn, with fewer dropped knots
 * and less smoothing, and returns the first candidate that passes; Analyze only counts features,
 * and AlignTilt verifies a tilt-aligned copy with every knot kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;
using Unity.Mathematics;
using float3 = Unity.Mathematics.float3;

namespace Modules.Splines {
    /// <summary>Geometry-preserving spline reduction/refinement. Every output curve is adaptively verified against source samples and the requested world-unit budget.</summary>
    public static class BeldeVioSplineOptimizer {
        /// <summary>
        /// Validate rejects splines above this knot count, and FlattenRecursive throws once one
        /// curve's polyline reaches the sample cap.
        /// </summary>
        const int MaximumKnots=4096;
        const int MaximumSamples=65536;

        /// <summary>
        /// Works on world-space knot positions, so the thresholds are world units and degrees
        /// whatever the container's scale.
        /// </summary>
        public static BeldeVioSplineAnalysis Analyze(Spline source,Matrix4x4 matrix,float minDistance,float angleThreshold) {
            Validate(source,matrix);
            var result=new BeldeVioSplineAnalysis{KnotCount=source.Count};
            var points=new Vector3[source.Count];
            for(int i=0;i<source.Count;i++)points[i]=matrix.MultiplyPoint3x4(source[i].Position);
            for(int i=0;i<source.Count;i++) {
                var p=points[i];
                // Counts each consecutive pair closer than minDistance; a closed spline also
                // counts the last-to-first pair, while an open one skips the last knot.
                if((source.Closed || i+1<source.Count) && Vector3.Distance(p,points[(i+1)%source.Count])<minDistance) result.ClosePairs++;
                // End knots of an open spline have only one neighbour, so they are never tested
                // for sharpness or redundancy.
                if(source.Closed || (i!=0 && i!=source.Count-1)) {
                    var prev=points[(i+source.Count-1)%source.Count];
                    var next=points[(i+1)%source.Count];
                    // A knot counts as redundant only if it is not sharp; for example, neighbours
                    // (0,0,0) and (2,0,0) with the knot at (1,0.05,0) give a tiny angle and a 0.05
                    // chord distance, so it is redundant when minDistance ≥ 0.05.
                    if(Vector3.Angle(p-prev,next-p)>=angleThreshold) result.SharpPoints.Add(p);
                    else if(DistanceToSegment(p,prev,next)<=minDistance) result.RedundantPoints++;
                }
            }
            return result;
        }

        public static BeldeVioSplineOptimization Optimize(Spline source,Matrix4x4 matrix,float minDistance,float angleThreshold,float maxDeviation,float smoothingStrength) {
            return Optimize(source,matrix,minDistance,angleThreshold,maxDeviation,smoothingStrength,true);
        }

        /// <summary>
        /// Validation comes first, so bad input throws before any work; a negative minDistance
        /// becomes 0 and smoothingStrength is clamped to [0,1].
        /// </summary>
        public static BeldeVioSplineOptimization Optimize(Spline source,Matrix4x4 matrix,float minDistance,float angleThreshold,float maxDeviation,float smoothingStrength,bool smoothTilt,float tiltSmoothingDistance=2,float maxTiltChangePerMeter=30) {
            Validate(source,matrix);
            if(!float.IsFinite(maxDeviation) || maxDeviation<0.0001f) throw new ArgumentException("MaxDeviation must be finite and at least 0.0001 world units.");
            if(!float.IsFinite(minDistance) || !float.IsFinite(angleThreshold) || !float.IsFinite(smoothingStrength)) throw new ArgumentException("Optimization settings must be finite.");
            minDistance=Mathf.Max(0,minDistance);
            smoothingStrength=Mathf.Clamp01(smoothingStrength);
            var pointCache=new Vector3[source.Count];
            for(int i=0;i<pointCache.Length;i++)pointCache[i]=matrix.MultiplyPoint3x4(source[i].Position);
            // Each flattened polyline may sit up to epsilon from its true curve; Verify spends
            // 2·epsilon of maxDeviation on that error, e.g. 0.1 leaves a 0.0875 comparison budget.
            float epsilon=maxDeviation/16;
            // Holds one polyline per source curve: Count-1 curves when open, Count when closed
            // because of the wrap-around curve.
            var reference=new List<Vector3>[source.Count-(source.Closed?0:1)];
            for(int i=0;i<reference.Length;i++)reference[i]=Flatten(source.GetCurve(i),matrix,epsilon);
            // With maxDeviation 1, the reduction tolerances tried are 0.35, 0.175, 0.0875 and 0;
            // the last keeps every knot.
            foreach(float pointScale in new[]{1f,0.5f,0.25f,0f}) {
                var retained=SelectPoints(pointCache,source.Closed,minDistance,angleThreshold,maxDeviation*.35f*pointScale);
                // For each knot subset, smoothing is halved down to zero, so the curve that moves
                // least is tried last.
                foreach(float scale in new[]{1f,0.5f,0.25f,0.125f,0.0625f,0.03125f,0f}) {
                    float strength=smoothingStrength*scale;
                    var candidate=Build(source,retained,matrix,strength);
                    // Tilt alignment runs only on a candidate that already passed, and its result
                    // is verified again; a failure moves on to the next, gentler setting instead
                    // of returning.
                    if(Verify(candidate,retained,reference,matrix,epsilon,maxDeviation,out float bound)) {
                        if(smoothTilt){candidate=BeldeVioSplineTiltAlignment.Align(candidate,matrix,tiltSmoothingDistance,maxTiltChangePerMeter);
                            if(!Verify(candidate,retained,reference,matrix,epsilon,maxDeviation,out bound)) continue;}
                        // The knot comparison is reached only when the counts match, because the
                        // || stops before SameKnots otherwise.
                        return new BeldeVioSplineOptimization{Spline=candidate,HasChanges=candidate.Count!=source.Count || !SameKnots(source,candidate),DeviationUpperBound=bound,SmoothingUsed=strength,Message=$"Knots: {source.Count} -> {candidate.Count}. "+$"Deviation bound: {bound:G5} / {maxDeviation:G5} world units. "+$"Smoothing used: {strength:G3}. Tilt alignment: {(smoothTilt?"enabled":"disabled")}."};
                    }
                }
            }
            // Reached only when every pair of point and smoothing scales failed, including tilt
            // re-verification.
            return new BeldeVioSplineOptimization{Spline=new Spline(source),DeviationUpperBound=0,Message="No safe reduction/smoothing found within MaxDeviation; the original spline is preserved."};
        }

        /// <summary>
        /// Keeps every knot and changes no positions, so a geometry failure here throws rather than
        /// falling back.
        /// </summary>
        public static BeldeVioSplineOptimization AlignTilt(Spline source,Matrix4x4 matrix,float smoothingDistance,float maxChangePerMeter,float maxDeviation) {
            Validate(source,matrix);
            if(!float.IsFinite(maxDeviation) || maxDeviation<.0001f) throw new ArgumentException("MaxDeviation must be finite and at least 0.0001 world units.");
            var aligned=BeldeVioSplineTiltAlignment.Align(source,matrix,smoothingDistance,maxChangePerMeter);
            float epsilon=maxDeviation/16;
            var retained=new List<int>();
            var reference=new List<Vector3>[source.Count-(source.Closed?0:1)];
            // Identity mapping from candidate curve to source curve, so Verify compares each
            // aligned curve with its own original.
            for(int i=0;i<source.Count;i++) retained.Add(i);
            for(int i=0;i<reference.Length;i++) reference[i]=Flatten(source.GetCurve(i),matrix,epsilon);
            if(!Verify(aligned,retained,reference,matrix,epsilon,maxDeviation,out float bound)) throw new InvalidOperationException("Tilt alignment could not preserve geometry within MaxDeviation.");
            return new BeldeVioSplineOptimization{Spline=aligned,HasChanges=!SameKnots(source,aligned),DeviationUpperBound=bound,Message=$"Tilt aligned at {source.Count} unchanged knot positions. "+$"Roll smoothing distance: {smoothingDistance:G3}; target: {maxChangePerMeter:G3} deg/m. "+$"Deviation bound: {bound:G5}."+(BeldeVioSplineTiltAlignment.HasContinuousTangents(aligned) ? "" : " Sharp tangent corners remain; use Preview Optimization to smooth geometry as well.")};
        }

        /// <summary>
        /// Returns sorted source indices that always include the first and last knot.
        /// </summary>
        static List<int> SelectPoints(Vector3[] points,bool closed,float minDistance,float angle,float tolerance) {
            var kept=new SortedSet<int>{0,points.Length-1};
            if(tolerance==0) {
                for(int i=0;i<points.Length;i++) kept.Add(i);
                return new List<int>(kept);
            }
            // A knot is a corner if its turn angle reaches the threshold and neither adjacent
            // segment is degenerate; corners are kept so reduction never rounds them off.
            for(int i=1;i<points.Length-1;i++) if(Vector3.Angle(points[i]-points[i-1],points[i+1]-points[i])>=angle && Vector3.Distance(points[i-1],points[i])>1e-7f && Vector3.Distance(points[i],points[i+1])>1e-7f) kept.Add(i);
            if(closed) {
                // Inserting a split knot does not change the curve, but prevents the optimizer from collapsing a closed shape.
                int far=1;for(int i=2;i<points.Length;i++)if((points[i]-points[0]).sqrMagnitude>(points[far]-points[0]).sqrMagnitude)far=i;
                kept.Add(far);if(kept.Count<3)kept.Add(points.Length/2);
            }
            var initial=new List<int>(kept);
            // Reduction runs only between consecutive anchors; on a closed spline the
            // last-to-first span is never reduced.
            for(int i=1;i<initial.Count;i++) Reduce(points,initial[i-1],initial[i],tolerance,minDistance,kept);
            return new List<int>(kept);
        }
        /// <summary>
        /// Recursive chord split: the interior point with the largest normalised distance from the
        /// start–end chord is kept and both halves recurse; if none exceeds 1, all interior points
        /// in the span are dropped.
        /// </summary>
        static void Reduce(Vector3[] points,int start,int end,float tolerance,float minDistance,SortedSet<int> kept) {
            if(end<=start+1) return;
            float cost=-1;int worst=start+1;
            for(int i=start+1;i<end;i++) {
                float d=DistanceToSegment(points[i],points[start],points[end]);
                // A point within minDistance of its predecessor is judged against the full
                // tolerance, others against 80% of it; with tolerance 0.35, a point 0.3 off the
                // chord is kept when isolated (0.3/0.28 > 1) but dropped when crowded (0.3/0.35 <
                // 1).
                float local=Vector3.Distance(points[i],points[i-1])<minDistance?tolerance:tolerance*.8f;
                float normalized=d/Mathf.Max(1e-8f,local);
                if(normalized>cost) {cost=normalized;worst=i;}
            }
            if(cost<=1) return;
            kept.Add(worst);
            Reduce(points,start,worst,tolerance,minDistance,kept);
            Reduce(points,worst,end,tolerance,minDistance,kept);
        }

        /// <summary>
        /// Builds a spline from the retained source knots, keeping their positions and rotations
        /// and changing only their tangents.
        /// </summary>
        static Spline Build(Spline source,List<int> retained,Matrix4x4 matrix,float strength) {
            var output=new Spline(retained.Count,source.Closed);
            var inverse=matrix.inverse;
            for(int c=0;c<retained.Count;c++) {
                var knot=source[retained[c]];
                var p=matrix.MultiplyPoint3x4(knot.Position);
                // Indices wrap even on open splines, but the end knots ignore the wrapped
                // neighbour through atStart and atEnd.
                var prev=matrix.MultiplyPoint3x4(source[retained[(c+retained.Count-1)%retained.Count]].Position);
                var next=matrix.MultiplyPoint3x4(source[retained[(c+1)%retained.Count]].Position);
                var dPrev=(p-prev).normalized;var dNext=(next-p).normalized;
                bool atStart=!source.Closed && c==0, atEnd=!source.Closed && c==retained.Count-1;
                // Interior tangents follow the bisector of the two unit directions; with prev
                // (0,0,0), p (3,0,0) and next (3,4,0) the direction is about (0.707,0.707,0).
                var tangentDirection=atStart ? dNext : atEnd ? dPrev : (dPrev+dNext).normalized;
                // Tangent length is a third of the shorter adjacent chord, 1 in the example above,
                // so the handle cannot overshoot the nearer neighbour.
                float adjacent=atStart?Vector3.Distance(p,next):atEnd?Vector3.Distance(prev,p):Mathf.Min(Vector3.Distance(prev,p),Vector3.Distance(p,next));
                // Unity spline knot tangents are local to the knot rotation. Convert from world
                // to local before blending; otherwise smoothing changes the actual curve shape.
                var worldTangent=math.rotate(math.inverse(knot.Rotation),(float3)inverse.MultiplyVector(tangentDirection*(adjacent/3)));
                // With strength 0 the source tangents stay unchanged; at 1 they are replaced by
                // the mirrored chord tangent.
                knot.TangentIn=math.lerp(knot.TangentIn,-worldTangent,strength);
                knot.TangentOut=math.lerp(knot.TangentOut,worldTangent,strength);
                // Broken mode stores in and out tangents as given, so the blended values are not
                // recomputed.
                output.Add(knot,TangentMode.Broken);
            }
            return output;
        }

        /// <summary>
        /// Candidate curve ci stands in for source curves retained[ci] up to retained[ci+1]-1; for
        /// the last curve of a closed spline that runs to the final reference, including the
        /// wrap-around curve.
        /// </summary>
        static bool Verify(Spline candidate,List<int> retained,List<Vector3>[] reference,Matrix4x4 matrix,float epsilon,float tolerance,out float bound) {
            bound=0;
            for(int ci=0;ci<candidate.Count-(candidate.Closed?0:1);ci++) {
                var expected=new List<Vector3>();
                int next=ci+1<retained.Count?retained[ci+1]:reference.Length;
                for(int rc=retained[ci];rc<next;rc++) {
                    var r=reference[rc];
                    // Skips the first point of each later polyline because it repeats the previous
                    // one's end point.
                    for(int p=expected.Count==0?0:1;p<r.Count;p++)expected.Add(r[p]);
                }
                var actual=Flatten(candidate.GetCurve(ci),matrix,epsilon);
                // The flattening error of both polylines is taken from the budget up front, then
                // added back to the reported bound.
                float budget=tolerance-2*epsilon;
                if(!DirectedBound(expected,actual,budget,out float a) || !DirectedBound(actual,expected,budget,out float b)) return false;
                // Both directions are required: one alone would miss a candidate that covers only
                // part of the source, or one that bulges out between source samples.
                bound=Mathf.Max(bound,Mathf.Max(a,b)+2*epsilon);
            }
            return true;
        }
        /// <summary>
        /// Bounds the distance from every point of the from polyline to the to polyline, failing as
        /// soon as any segment exceeds the budget.
        /// </summary>
        static bool DirectedBound(List<Vector3> from,List<Vector3> to,float budget,out float maximum) {
            maximum=0;
            for(int a=1;a<from.Count;a++) {
                if(!SegmentBound(from[a-1],from[a],to,budget,0,out float value)) return false;
                maximum=Mathf.Max(maximum,value);
            }
            return true;
        }

        // Distance from a segment to a polyline is the minimum over triangular cells
        // spanned by target points. Tightening the interval still containing the worst
        // part of a line segment gives an upper bound and converges geometrically even
        // when a modified tangent makes the true curve bulge away from dense samples.
        static bool SegmentBound(Vector3 a,Vector3 b,List<Vector3> target,float budget,int depth,out float bound) {
            // bound is an upper bound for the whole segment a–b: the distance to one target
            // segment is convex, so its maximum on a–b lies at an endpoint. minA and minB are the
            // endpoints' exact distances.
            bound=float.PositiveInfinity; float minA=float.PositiveInfinity,minB=float.PositiveInfinity;
            for(int i=1;i<target.Count;i++) {
                float da=DistanceToSegment(a,target[i-1],target[i]);
                float db=DistanceToSegment(b,target[i-1],target[i]);
                bound=Mathf.Min(bound,Mathf.Max(da,db));
                minA=Mathf.Min(minA,da);minB=Mathf.Min(minB,db);
            }
            // An endpoint already beyond the budget proves failure, so no splitting is tried.
            if(minA>budget || minB>budget) return false;
            if(bound<=budget) return true;
            // After 16 halvings the segment is declared failed, even though it may be within
            // budget.
            if(depth>=16) return false;
            var m=(a+b)*.5f;
            if(!SegmentBound(a,m,target,budget,depth+1,out float left) || !SegmentBound(m,b,target,budget,depth+1,out float right)) return false;
            bound=Mathf.Max(left,right);return true;
        }
        /// <summary>
        /// Bezier curves keep their shape under affine maps, so transforming the four control
        /// points gives the world-space curve.
        /// </summary>
        public static List<Vector3> Flatten(BezierCurve curve,Matrix4x4 matrix,float tolerance) {
            var c=new BezierCurve(matrix.MultiplyPoint3x4(curve.P0),matrix.MultiplyPoint3x4(curve.P1),matrix.MultiplyPoint3x4(curve.P2),matrix.MultiplyPoint3x4(curve.P3));
            var points=new List<Vector3>{c.P0};
            FlattenRecursive(c,Mathf.Max(1e-7f,tolerance),points,0);
            return points;
        }
        static void FlattenRecursive(BezierCurve c,float tolerance,List<Vector3> points,int depth) {
            // The sample cap counts points across one Flatten call, and the depth cap stops
            // recursion on curves too fine for the tolerance.
            if(points.Count>=MaximumSamples || depth>24) throw new InvalidOperationException("Curve verification exceeded its adaptive sampling limit; increase MaxDeviation or inspect the spline.");
            float d1=DistanceToSegment(c.P1,c.P0,c.P3),d2=DistanceToSegment(c.P2,c.P0,c.P3);
            // The curve lies in the hull of its control points, so when P1 and P2 are within
            // tolerance of the P0–P3 chord the whole piece is too, and that chord is emitted.
            if(Mathf.Max(d1,d2)<=tolerance) {points.Add(c.P3);return;}
            float3 p0=c.P0,p1=c.P1,p2=c.P2,p3=c.P3;
            // Splits the curve at t = 0.5 by de Casteljau; the left half is flattened first, so
            // points stay in curve order.
            float3 a=(p0+p1)*.5f,b=(p1+p2)*.5f,d=(p2+p3)*.5f,e=(a+b)*.5f,f=(b+d)*.5f,midpoint=(e+f)*.5f;
            FlattenRecursive(new BezierCurve(p0,a,e,midpoint),tolerance,points,depth+1);
            FlattenRecursive(new BezierCurve(midpoint,f,d,p3),tolerance,points,depth+1);
        }
        static void Validate(Spline source,Matrix4x4 matrix) {
            if(source==null || source.Count<(source.Closed?3:2) || source.Count>MaximumKnots) throw new ArgumentException($"Select a spline with 2+ knots (3+ for closed), at most {MaximumKnots}.");
            // A transform that cannot be inverted would break Build's world-to-local tangent
            // conversion.
            if(!float.IsFinite(matrix.determinant) || Mathf.Abs(matrix.determinant)<1e-12f) throw new ArgumentException("The container transform must be finite and invertible.");
            foreach(var knot in source) if(!math.all(math.isfinite(knot.Position)) || !math.all(math.isfinite(knot.TangentIn)) || !math.all(math.isfinite(knot.TangentOut)) || !math.all(math.isfinite(knot.Rotation.value)) || math.lengthsq(knot.Rotation.value)<=1e-12f) throw new ArgumentException("Spline contains non-finite knot data.");
        }
        /// <summary>
        /// Iterates over a's count, so callers must ensure b has at least as many knots; Optimize
        /// checks the counts before calling it.
        /// </summary>
        static bool SameKnots(Spline a,Spline b) { for(int i=0;i<a.Count;i++) if(!a[i].Equals(b[i])) return false; return true; }
        static float DistanceToSegment(Vector3 p,Vector3 a,Vector3 b) {
            // Projects p onto the segment and clamps to its ends; a near-zero-length segment is
            // treated as the single point a.
            var ab=b-a;float t=ab.sqrMagnitude>1e-20f?Mathf.Clamp01(Vector3.Dot(p-a,ab)/ab.sqrMagnitude):0;
            return Vector3.Distance(p,a+ab*t);
        }
    }
}
