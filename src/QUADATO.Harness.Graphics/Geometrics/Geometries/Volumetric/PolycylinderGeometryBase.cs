using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric {
    /// <summary>Base for control points (<seealso cref="MathLib.Interpolation.PolycylinderPoint"/> linked list.</summary>
    [Serializable]
    public abstract class PolycylinderGeometryBase : Geometry {
        /// <summary>Array with polycylinder points cumulated after interpolation occurs</summary>
        [NonSerialized]
        public Point3[] PolycylinderPoints = null;

        /// <summary>Radius - read/write access via <see cref="Radius"/> property</summary>
        [Serialized("r")]
        protected ValueHolderLight _rad;

        protected PolycylinderGeometryBase() : base() {
            InitializeRemovedField();
        }
        protected PolycylinderGeometryBase(bool init) : base(init) {
            InitializeRemovedField();
        }

        void InitializeRemovedField() {
            // Old data with an "l" float field is accepted on load; no handler is given for its
            // value.
            this.AddRemovedField("l", typeof(float));
        }

        /// <summary>Gets or sets the count of knots in this chain.</summary>
        public abstract int Count { get; }

        /// <summary>Gets or sets the radius of this flat chain.</summary>
        public float Radius {
            get { return (float)_rad; }
            set { _rad.SIValue = value; base.RaisePropertyChanged("radius"); }
        }
        /// <summary>Gets or sets the radius of this flat chain as ValueHolderLight.</summary>
        public ValueHolderLight Radius_V {
            get { return _rad; }
            set { _rad = value; base.RaisePropertyChanged("radius"); }
        }

        /// <summary>Access to control points.</summary>
        public abstract List<PolycylinderPoint> ControlPoints {
            get; set;
        }

        /// <summary>Total length of this PGeometry in 3D</summary>
        public double Length {
            // Sums the Length of every point but the last, since only those start a span. Lengths
            // are filled by InterpolatePolycylinder, and points dropped as duplicates carry 0.
            get {
                double d = 0;
                for (int i = 0; i < this.Count - 1; i++) {
                    d += ControlPoints[i].Length;
                }
                return d;
            }
        }

        protected abstract void SetDirty(int index);
        public abstract void SetAllPointsDirty();

        /// <summary>
        /// Gives one or two entries per span between distinct control points: one Catmull-Rom
        /// piece, or two parts that are each Catmull-Rom or a rounded corner. Example: 3 distinct
        /// points make a padded array of 5, so i runs 1..2 over two spans.
        /// </summary>
        public ControlPathSegment[] GetControlPathSegments() {
            //CurrentCenterSplineRepresentation is without junction corners if we used degrees 1 or 2
            var centerSplineParts = new List<ControlPathSegment>();
            var controlPointsCenterSpline = this.ControlPointsInterpolation();

            // Fewer than two distinct points give the empty array here.
            if (controlPointsCenterSpline.Length < 2) {
                return new ControlPathSegment[] { };
            }

            //Iterate throu all the control points segments and compose the complete spline path.
            for (int i = 1; i < controlPointsCenterSpline.Length - 2; i++) {
                var forceMiddlePoint = (this as PolycylinderGeometryInterpolated)?.ForceMiddlePoint ?? false;
                // cpg[i] and cpg[i+1] are real points and must be PolycylinderControlPoint, or the
                // cast throws. The padded ends may be any PolycylinderPoint.
                var iSegment = PolycylinderGeometryBase.CreateInterpolationSegmentLogic(controlPointsCenterSpline[i - 1], (PolycylinderControlPoint)controlPointsCenterSpline[i], (PolycylinderControlPoint)controlPointsCenterSpline[i + 1], controlPointsCenterSpline[i + 2], forceMiddlePoint);

                if (iSegment.InterpolateCatmullRomOnePiece) {
                    // The break angle here is always the normal-quality one, whatever quality
                    // rendering uses.
                    var breakAng = PolycylinderInterpolation.GetBreakAngle(Quality.Normal);
                    var interPointsOnSeg = MathLib.Interpolation.Interpolation.GetPointsPerSegment(iSegment.PointsOnePiece[0], iSegment.PointsOnePiece[1], iSegment.PointsOnePiece[2], iSegment.PointsOnePiece[3], breakAng);

                    ControlPathSegment curPartCatmull = new ControlPathSegmentCatmullRom(MathLib.Interpolation.Interpolation.InterpolateCatmullRomEnh(iSegment.PointsOnePiece[0], iSegment.PointsOnePiece[1], iSegment.PointsOnePiece[2], iSegment.PointsOnePiece[3], interPointsOnSeg, 0.6f));
                    centerSplineParts.Add(curPartCatmull);
                } else {
                    //Compose first part of the segment
                    if (iSegment.FirstPartIsCatmull) {
                        var breakAng = PolycylinderInterpolation.GetBreakAngle(Quality.Normal);
                        // The first part counts its points from its first three points, the second
                        // part from its last three. All pieces use the same 0.6 parameter.
                        var interPointsOnSeg = MathLib.Interpolation.Interpolation.GetPointsPerSegment(iSegment.PointsFirstPart[0], iSegment.PointsFirstPart[1], iSegment.PointsFirstPart[2], breakAng);

                        ControlPathSegment curPartCatmull = new ControlPathSegmentCatmullRom(MathLib.Interpolation.Interpolation.InterpolateCatmullRomEnh(iSegment.PointsFirstPart[0], iSegment.PointsFirstPart[1], iSegment.PointsFirstPart[2], iSegment.PointsFirstPart[3], interPointsOnSeg, 0.6f));
                        centerSplineParts.Add(curPartCatmull);
                    }
                    else {
                        ControlPathSegment curPartArc = new ControlPathSegmentRoundedCorners(iSegment.PointsFirstPart, iSegment.FirstPartRoundedCornerParameters);
                        centerSplineParts.Add(curPartArc);
                    }

                    //Compose second part of the segment
                    if (iSegment.SecondPartIsCatmull) {
                        var breakAng = PolycylinderInterpolation.GetBreakAngle(Quality.Normal);
                        var interPointsOnSeg = MathLib.Interpolation.Interpolation.GetPointsPerSegment(iSegment.PointsSecondPart[1], iSegment.PointsSecondPart[2], iSegment.PointsSecondPart[3], breakAng);

                        ControlPathSegment curPartCatmull = new ControlPathSegmentCatmullRom(MathLib.Interpolation.Interpolation.InterpolateCatmullRomEnh(iSegment.PointsSecondPart[0], iSegment.PointsSecondPart[1], iSegment.PointsSecondPart[2], iSegment.PointsSecondPart[3], interPointsOnSeg, 0.6f));
                        centerSplineParts.Add(curPartCatmull);
                    }
                    else {
                        ControlPathSegment curPartArc = new ControlPathSegmentRoundedCorners(iSegment.PointsSecondPart, iSegment.SecondPartRoundedCornerParameters);
                        centerSplineParts.Add(curPartArc);
                    }
                }
            }
            return centerSplineParts.ToArray();
        }

        private static InterpolationSegmentLogic CreateInterpolationSegmentLogic(PolycylinderPoint p0, PolycylinderControlPoint p1, PolycylinderControlPoint p2, PolycylinderPoint p3, bool forceMiddlePoint = false) {
            // Adjust the 2 middle points (the curve end points), so the length of that part won't be 0 if any of the middle points are same point (can only happen at the end of array)
            MathLib.Interpolation.Interpolation.TrimPoints_Legacy(ref p0, ref p1, ref p2, ref p3);

            var iSegment = new InterpolationSegmentLogic(p0, p1, p2, p3, forceMiddlePoint);

            if (iSegment.FirstPartIsCatmull || iSegment.SecondPartIsCatmull)
                MathLib.Interpolation.Interpolation.TrimPoints_Legacy(ref p0, ref p1, ref p2, ref p3); //Call trim again just to mitigate any potential faults in code in case the InterpolatedSegment.TrimAwayTooCloseSpacedPoints changed the points.

            return iSegment;
        }

        /// <summary>
        /// Gets the array of control points suitable for Catmull-Rom interpolation
        /// !!! - the interpolation operates with direction vectors staring by [0]+[1]
        ///  and ending by [length-2] + [length-1] .
        /// If the direction vectors are not defined in this instance, they are 
        /// computed by the ControlPoints[0] = -ControlPoints[1] (for 
        /// curve start direction), and ControlPoints[length-1]=ControlPoints[length-2] for
        /// end direction. This is specific to PCyl and not see in base class UG3D.Interpolation.PolycylinderPointCollectionBase.
        /// In the later the points are interpolated as is, without computing fake control points 
        /// direction (no such direction in UG). </summary>
        public PolycylinderPoint[] ControlPointsInterpolation() {
            List<PolycylinderPoint> pgcpElim;
            return ControlPointsForInterpolation(out pgcpElim);
        }

        /// <summary>
        /// Gets the array of control points suitable first for eliminating the
        /// coincident consecutive points for the interpolation, and finally 
        /// use for Catmull-Rom interpolation.
        /// !!! - the interpolation operates with direction vectors staring by [0]+[1]
        ///  and ending by [length-2] + [length-1] .
        /// If the direction vectors are not defined in this instance, they are 
        /// computed by the ControlPoints[0] = -ControlPoints[1] (for 
        /// curve start direction), and ControlPoints[length-1]=ControlPoints[length-2] for
        /// end direction. This is specific to PCyl and not see in base class UG3D.Interpolation.PolycylinderPointCollectionBase.
        /// In the later the points are interpolated as is, without computing fake control points 
        /// direction (no such direction in UG). </summary>
        /// <param name="pgCPoints">the control points after eliminating the consecutive 
        /// coincident points, but without the fake control points (not reserved array size)</param>
        private PolycylinderPoint[] ControlPointsForInterpolation(out List<PolycylinderPoint> pgCPoints) {

            // Consecutive coincident points collapse to the last of each run. The dropped ones get
            // Length 0, so Length ignores them. Example: A, A', B gives [A', B] and A's Length
            // becomes 0.
            pgCPoints = new List<PolycylinderPoint>();
            int count = this.ControlPoints.Count;

            if (count < 2) {
                return new PolycylinderPoint[] { };
            }

            pgCPoints.Add(this.ControlPoints[0]);
            int j = 0;

            for (int i = 1; i < count; i++) {
                if (!Math3D.PointEqual(pgCPoints[j], this.ControlPoints[i])) {
                    pgCPoints.Add(this.ControlPoints[i]);
                    j++;
                    continue;
                }
            
                #region replace the point if there are several consecutive occurrences
                {
                    PolycylinderPoint old = pgCPoints[j];

                    pgCPoints[j] = this.ControlPoints[i];
                    old.Length = 0; /// do not need the length computed for this point
                    continue;
                }
                #endregion

            }

            count = pgCPoints.Count;

            // When all points coincide, the single remaining point also gets Length 0 and nothing
            // is interpolated.
            if (count < 2)
            {
                pgCPoints.ForEach(cp => cp.Length = 0 /*Not to use length computed*/);
            
                return new PolycylinderPoint[] { };
            }

            // Two extra slots hold the padding ends, so count 3 gives [p1, p1, p2, p3, p3].
            // Without them the first and last spans would lack the neighbour Catmull-Rom needs.
            var pgcp = new PolycylinderPoint[count + 2];

            Array.Copy(pgCPoints.ToArray(), 0, pgcp, 1, count);
            pgcp[0] = pgcp[1];
            pgcp[count + 1] = pgcp[count];

            var pgithis = this as PolycylinderGeometryInterpolated;
            if (pgithis != null) {
                // direction of curve start and curve end OVERWRITE the first and last point.
                // Theyare partial control points - direction only. Direction magnitude by the curvature.

                var vStart = pgithis.StartVector;

                if (vStart.IsValid() && !vStart.AllCloseToZero()) {
                    // A set start vector replaces the padded start with the first point plus the
                    // vector scaled by the first span length and OutvectorCoeficient. Example:
                    // with span 10, coefficient 0.5 and a unit vector, the handle lies 5 from the
                    // first point.
                    pgcp[0] = pgcp[1] + vStart.ToPoint3() * Math3D.Distance(pgcp[1], pgcp[2]) * pgithis.OutvectorCoeficient;
                }

                var vEnd = pgithis.EndVector;

                if (vEnd.IsValid() && !vEnd.AllCloseToZero()) {
                    // Same for the end, scaled by the last span length.
                    pgcp[count + 1] = pgcp[count] + vEnd.ToPoint3() * pgithis.OutvectorCoeficient * Math3D.Distance(pgcp[count], pgcp[count - 1]);
                }
            }

            return pgcp;
        }

        /// <summary>Performs the resampling for whole heap of polycylinders of
        /// a device given</summary>
        public static void InterpolatePolycylinder(R3DPolycylinderInterpolated pcyl, Quality q) {
            var breakAng = PolycylinderInterpolation.GetBreakAngle(q);
            if (pcyl?.Node?.Geometries == null)
                return;
            var plist = pcyl.Node.Geometries.OfType<PolycylinderGeometryInterpolated>();
            plist.ForEach(pgi => InterpolatePolycylinder(pgi, breakAng));
        }

        /// <summary>
        /// Per polycylinder implementation with having the breakAng precomputed for all polycylinders. The
        /// results will be stored the polycylinder given in its PolycylinderPoints array. The count of result 
        /// points is dependent on breakAng parameter setting
        /// </summary>
        /// <param name="pg">The Polycylinder object. Will not be just an empty instance.</param>
        /// <param name="breakAng">The asserted) value from Graphics.DeviceGlobSetting.breakAngDg</param>
        public static void InterpolatePolycylinder(PolycylinderGeometryBase pg, float breakAng) {
            // Cleared first, so an empty result leaves null instead of stale points.
            pg.PolycylinderPoints = null;
            var this_gi = pg as PolycylinderGeometryInterpolated;

            PolycylinderPoint[] cpg;
            List<PolycylinderPoint> cpgElim;
            cpg = pg.ControlPointsForInterpolation(out cpgElim);
            if (cpg.Length == 0) 
                return;
        
            // (count of oversampled result points == 
            // (ctrlPts.Length - 3) * 2) +                => UG = 2 points per Beziere 
            //			(degree - 2) * (ctrlPts.Length - 3))    => one point per extra density
            //				=> for extra density == 0 (UG's setting) the degree doesn't matter

            var size_pre_allocate = 0;

            if (this_gi != null) {
                var force_middle = this_gi.ForceMiddlePoint;
                // only compute the size (count) the counted length of oversampled array
                for (var i = 1; i < cpg.Length - 2; i++) {
                    var cp_prev = cpg[i - 1];
                    var cp_sec_1 = (PolycylinderControlPoint)(cpg[i]);
                    var cp_sec_2 = (PolycylinderControlPoint)(cpg[i + 1]);
                    var cp_next = cpg[i + 2];

                    if (cp_sec_1.InterpolatedPoints == null) {
                        cp_sec_1.InterpolatedPoints = MathLib.Interpolation.Interpolation.InterpolatePolycylinderSegmentLegacy(cp_prev, cp_sec_1, cp_sec_2, cp_next, breakAng, force_middle);
                    
                        ((PolycylinderPoint)cp_sec_1).Length = cp_sec_1.InterpolatedPoints.ToPoint3List().ComputeLength();
                    }
                    size_pre_allocate += cp_sec_1.InterpolatedPoints.Length;
                }
            } else {
                // A padded array of n entries holds n-3 spans, with two slots each here.
                size_pre_allocate = (cpg.Length - 3 /*interpol*/) * 2;
            }

            // Each span drops its last point, which the next span starts with, and the final point
            // is added once. The size is the sum of span sizes - spans + 1, with spans = real
            // points - 1. Example: 3 real points with spans of 5 and 4 points give 9 - 3 + 2 = 8.
            // In the plain branch this gives exactly the real point count.
            var pg_cp = new Point3[size_pre_allocate - cpgElim.Count + 2];
            // also don't store the first and last virtual point to the final array (they are not control points)

            // interpolate using Catmul-Rom
            // Store result as whole flat array - must have for easier handling 
            // (Points[] etc.) in the further usage here
            size_pre_allocate = 0;
            for (var i = 1; i < cpg.Length - 2; i++) {
                if (this_gi != null) {
                    var cp_sec_1 = (PolycylinderControlPoint)(cpg[i]);
                    var points = cp_sec_1.InterpolatedPoints;

                    // Copies all but the last point of each span, since that point begins the next
                    // span.
                    System.Array.Copy(points, 0, pg_cp, size_pre_allocate, points.Length - 1);
                    size_pre_allocate += points.Length - 1;
                } else {
                    pg_cp[size_pre_allocate] = cpg[i];
                    // Plain geometry stores the straight distance to the next point as its Length
                    // on every run.
                    cpg[i].Length = Math3D.Distance(cpg[i], cpg[i + 1]);
                    size_pre_allocate += 1;
                }
            }

            // This is the last real point; cpg[Length-1] is the padded or start-vector end handle,
            // not a control point.
            pg_cp[size_pre_allocate] = cpg[cpg.Length - 2];

            pg.PolycylinderPoints = pg_cp;
            return;
        }
    }

    /// <summary>
    /// A piece of the centre path; SegmentType tells how ControlPoints is read.
    /// </summary>
    public abstract class ControlPathSegment {
    
        public ControlPathSegmentType SegmentType { get; protected set; }
        /// <summary>
        /// Depending the segment type, the amount of control points can vary:
        /// CatmullRom has 4 points - P0, P1, P2 and P3. 
        /// RoundedCorner - has 3 points - P1 (Start of the arc), Mid Arc point and P2 (end the arc)
        /// </summary>
        public Point3[] ControlPoints { get; protected set; }
        public ControlPathSegment(ControlPathSegmentType segmentType, Point3[] controlPoints) {
            this.SegmentType = segmentType;
            this.ControlPoints = controlPoints;
        }

        public abstract Point3[] GetBeziereCurveControlPoints();
    }

    public class ControlPathSegmentCatmullRom : ControlPathSegment {
        public ControlPathSegmentCatmullRom(Point3[] controlPoints) : base(ControlPathSegmentType.CatmullRom, controlPoints) {

        }
    
        public override Point3[] GetBeziereCurveControlPoints() {
            return this.ControlPoints;
        }
    }

    public class ControlPathSegmentRoundedCorners : ControlPathSegment {
        public ControlPathSegmentRoundedCorners(Point3[] controlPoints, RoundedCornersSegmentParameters segmentParameters) : base(ControlPathSegmentType.RoundedCorner, controlPoints) {
            this.RoundedCornersParameters = segmentParameters;
        }
        public RoundedCornersSegmentParameters RoundedCornersParameters { get; protected set; }

        public override Point3[] GetBeziereCurveControlPoints() {
            //First point is always ArcStart point, midpoint is the original control point and last one is the arc end.
            return new Point3[] {RoundedCornersParameters.ArcStart, ControlPoints[1], RoundedCornersParameters.ArcEnd };
        }

        public double[] GetWeights() {
            // Weights for a rational quadratic Bézier through arc start, corner and arc end; the
            // corner weight is sin(AngleRadians/2). Example: AngleRadians π/2 gives about 0.707.
            return new double[] { 1, Math.Sin(RoundedCornersParameters.AngleRadians/2f), 1};
        }
    }

    /// <summary>Base for control points (<seealso cref="MathLib.Interpolation.PolycylinderPoint"/> linked list.</summary>
    [Serializable]
    public abstract class PolycylinderGeometryBase<T> : PolycylinderGeometryBase where T : PolycylinderPoint, new () {
        /// <summary>Source of control points</summary>
        [Serialized("cps")]
        protected List<T> _controlPoints = null;

        public PolycylinderGeometryBase() : base() {}

        protected PolycylinderGeometryBase(IEnumerable<T> pts, ValueHolderLight rad_V) : base(true) {
            this._controlPoints = pts.ToList();
            this._rad = rad_V;
        }

        public PolycylinderGeometryBase(IEnumerable<Point3> pts, ValueHolderLight rad_V) : this(pts.Select(p => (T)(PolycylinderPoint)p), rad_V) { }

        /// <summary>
        /// The chained constructor gets a throwaway holder, which is replaced by one in the current
        /// length unit.
        /// </summary>
        public PolycylinderGeometryBase(IEnumerable<Point3> pts, float rad) : this(pts, new ValueHolderLight()) {
            int idx = GetUnits().Length;
            _rad = new ValueHolderLight(rad, idx);
        }

        public T this[int index] {
            get {
                // Out of range, get returns a new T that is not stored in the list; set ignores
                // it, as it does a null or equal value.
                if (index < 0 || index >= this.Count)
                    return new T();
                return _controlPoints[index];
            }
            set {
                int c = this.Count;
                if (index >= 0 && index < c && value != null && ! value.Equals(this[index])) {
                    _controlPoints[index] = value;

                    // A real change marks that point dirty and notifies "ctrlPoint-index".
                    this.SetDirty(index);
                    this.RaisePropertyChanged("ctrlPoint-{0}".FormatMe(index));
                }
            }
        }
        public override int Count { get { return _controlPoints?.Count ?? 0; } }

        public override List<PolycylinderPoint> ControlPoints {
            // The getter returns a new list on every read, so edits to it don't reach the geometry
            // unless assigned back. The setter keeps only items of type T and marks all points
            // dirty.
            get { return _controlPoints?.Cast<PolycylinderPoint>().ToList() ?? new List<PolycylinderPoint>(0); }
            set {
                _controlPoints = value.OfType<T>().ToList();
                this.SetAllPointsDirty();
                this.RaisePropertyChanged("ctrlPoints");
            }
        }

        public virtual Vector3 StartVectorPhys {
            get {
                // Fewer than two points give Vector3.Invalid. Built from points 1 then 0, while
                // EndVectorPhys uses count-2 then count-1.
                if (Count < 2)
                    return Vector3.Invalid;
                return new Vector3(_controlPoints[1], _controlPoints[0]).ToNormalized();
            }
        }

        public virtual Vector3 EndVectorPhys {
            get {
                int count = Count;
                if (count < 2)
                    return Vector3.Invalid;
                return new Vector3(_controlPoints[count-2], _controlPoints[count-1]).ToNormalized();
            }
        }
    }

#pragma warning disable CS0618 // Type or member is obsolete
    /// <summary>Interpolated geometry representation of PCyl. New implementation 'UG 2.6 like' (starting 7.730) 
    /// - no length support anymore and the symbol has no orientation describer L - R which are obsolete.
    /// </summary>
    [Serializable]
    [SerializedClass("g_pcyl")]
    public class PolycylinderGeometry : PolycylinderGeometryBase<PolycylinderPoint> {
        public PolycylinderGeometry() : base() { }

        protected PolycylinderGeometry(IEnumerable<PolycylinderPoint> pts, ValueHolderLight rad_V) : base(pts, rad_V) { }

        public PolycylinderGeometry(IEnumerable<Point3> pts, ValueHolderLight rad_V) : base(pts, rad_V) { }

        /// <summary>Special: untyped point array - allowed for deserialization only.
        /// For deserialization, without this ctor, there would be glider specific: TCyPolyLine0node
        /// created from .G3a symbol macro, but failing: need at least 2 x more points 
        /// to be minimal rendable at all (and not held the 2 points we wanted to).
        /// Serialized content containing sub_node with g_poly3 geometry causes 
        /// 
        ///  => then the node has TCyPolyLine0node which can not be rendered and graphics.srv remains in endless loop 
        ///      draw-exception-show-messagebox-again, without possibility to enter ANY ep command.
        /// </summary>
        public PolycylinderGeometry(IEnumerable<Point3> pts, float rad) : base(pts, rad) { }

        /// <summary>
        /// Nothing is cached per point here, since InterpolatePolycylinder recomputes plain lengths
        /// on every run.
        /// </summary>
        protected override void SetDirty(int index) {
        }

        public override void SetAllPointsDirty() {
        }
    }
#pragma warning restore CS0618 // Type or member is obsolete
}
