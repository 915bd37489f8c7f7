/*
 * Renders a 3D tube that runs through a list of control points, joined either by straight segments
 * or by rounded bends. Nearly all live state sits in one PolycylinderGeometryInterpolated. The
 * serialized fields are read only in CreateGeometries, which builds that geometry once; after
 * that, the properties read and write through it. In Rounded mode a child R3DPolycylinderCPLines
 * renderable draws helper lines at bent control points. It is created on load or on an algorithm
 * switch, and refreshed on every geometry update. GetNearestSegment hit-tests the mouse ray
 * against the on-screen segments so callers get an insert index and a position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Commands;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// The serialized fields are only a source for building _geometry in CreateGeometries. After
    /// that, edits go to _geometry and these fields are not written back here.
    /// </summary>
    [Serializable]
    [SerializedClass("r3_pci")]
    public class R3DPolycylinderInterpolated : R3DBaseTransformRenderable
    {
        /// <summary>
        /// Control point positions. CreateGeometries makes one PolycylinderControlPoint per entry,
        /// in this order.
        /// </summary>
        [Serialized("ctpts")]
        protected Point3List _ctrlPnts;

        /// <summary>
        /// Stored as a diameter, but CreateGeometries halves NumVal to get the geometry radius: a
        /// diameter of 10 gives a radius of 5.
        /// </summary>
        [Serialized("diam")]
        protected ValueHolder _diameter;

        [Serialized("sv")]
        protected Vector3 _startVec;

        [Serialized("ev")]
        protected Vector3 _endVec;

        /// <summary>
        /// The type of the first entry decides the mode. For rounded paths, entry i supplies the
        /// intersect flag and bend radius of control point i, and the last entry's _rad2 supplies
        /// them for the final point. So it needs at least _ctrlPnts.Count - 1 entries.
        /// </summary>
        [Serialized("pathSegs")]
        protected List<InterpolatedPath> _pathSegs;

        [Serialized("alg")]
        protected PathInterpolationAlg _inAlg;

        /// <summary>
        /// Not serialized. CreateGeometries or SetUpGeometries assigns it, and almost every member
        /// below dereferences it without a null check.
        /// </summary>
        protected PolycylinderGeometryInterpolated _geometry;

        /// <summary>
        /// Runs only Init, so _geometry stays null until CreateGeometries or SetUpGeometries
        /// assigns it.
        /// </summary>
        protected R3DPolycylinderInterpolated()
        {
            Init();
        }

        /// <summary>
        /// Radius and Algorithm write through _geometry, so it must exist once Register returns.
        /// </summary>
        public R3DPolycylinderInterpolated(float radius, PathInterpolationAlg alg, IRenderableParams param) :
            base(param)
        {
            Init();
            Register();
            _geometry.Radius = radius;
            Algorithm = alg;
        }

        protected virtual void Init()
        {
            // Translate, rotate, scale, group and cut/copy/paste are turned off on top of any
            // flags already set, since |= keeps the existing bits.
            DisabledActions |= RenderableActionType.Translate |
                               RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Group |
                               RenderableActionType.CutCopyPaste;
            ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;
        }

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_pci;

        public override void AfterFullLoad()
        {
            // Only rounded paths get their control-line child after loading, and it is added
            // before the base load logic runs.
            if (_geometry.Algorithm == PathInterpolationAlg.Rounded)
            {
                CreateCPLines();
            }

            base.AfterFullLoad();
        }

        protected override void AfterCreateGeometries()
        {
            GeometryUpdated_Hook();
            base.AfterCreateGeometries();
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            // The geometry is built only once. Later calls yield the same instance.
            if (_geometry == null)
            {
                // Without control points or path data, an empty Straight geometry with radius 0 is
                // created instead.
                if (_ctrlPnts != null && _pathSegs != null && _pathSegs.Count > 0)
                {
                    // Example: with 4 control points the loop fills cp[0..2] from _pathSegs[0..2],
                    // then the last point takes _pathSegs[last]._rad2. The first point is always
                    // marked as intersecting because of i == 0.
                    var cp = new PolycylinderControlPoint[_ctrlPnts.Count];
                    // Any non-rounded path gives every point Intersect true and bend radius 0.
                    bool useDefBR = _pathSegs[0] is InterpolatedPathRounded;

                    for (int i = 0; i < _ctrlPnts.Count - 1; i++)
                    {
                        cp[i] = useDefBR ? new PolycylinderControlPoint(_ctrlPnts[i],
                            ((InterpolatedPathRounded) _pathSegs[i])._intersectP1 || i == 0,
                            ((InterpolatedPathRounded) _pathSegs[i])._rad1) : new PolycylinderControlPoint(_ctrlPnts[i], true, 0f);
                    }

                    // The final point is always marked as intersecting.
                    cp[cp.Length - 1] = useDefBR ? new PolycylinderControlPoint(_ctrlPnts[_ctrlPnts.Count - 1], true,
                        ((InterpolatedPathRounded) _pathSegs[_pathSegs.Count - 1])._rad2) : new PolycylinderControlPoint(_ctrlPnts[_ctrlPnts.Count - 1], true, 0f);

                    // OutvectorCoeficient is copied from the virtual property (2 by default), so
                    // subclasses can change it.
                    _geometry = new PolycylinderGeometryInterpolated(cp, (float) (0.5 * _diameter.NumVal), _inAlg)
                    {
                        OutvectorCoeficient = OutvectorCoeficient
                    };
                    // These setters write into _geometry, so they must run after it is assigned
                    // above.
                    StartVector = _startVec;
                    EndVector = _endVec;
                }
                else
                    _geometry =
                        new PolycylinderGeometryInterpolated(Enumerable.Empty<PolycylinderControlPoint>(), 0f,
                            PathInterpolationAlg.Straight);
            }

            yield return _geometry;
        }

        protected override void SetUpGeometries()
        {
            if (_geometry != null)
                return;

            // Used when the scene node already holds geometries. It takes the first one of exactly
            // this type, and _geometry stays null if there is none.
            _geometry = _SceneNode.Geometries.ExactType<PolycylinderGeometryInterpolated>().FirstOrDefault();
            GeometryUpdated_Hook();
        }

        [Editable(Name = "pgnDiameter", Description = "pgdDiameter", Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.LENGHT)]
        [ForceRefresh]
        public virtual ValueHolder Diameter_VH
        {
            // The stored radius is doubled in SI terms, and the unit of the light holder is kept.
            get { return ToVHolder(_geometry.Radius_V, 2); }
            set
            {
                // A negative diameter is sign-flipped before halving, so -8 becomes a radius of 4.
                if (value.NumVal < 0) value.NumVal *= -1;
                _geometry.Radius_V = ToVHolderLight(value, 0.5f);
            }
        }

        public virtual float Radius
        {
            get => _geometry.Radius;
            set => _geometry.Radius = value;
        }

        public virtual Point3 this[int index]
        {
            get => (Point3) _geometry[index];
            set => _geometry.SetPoint(index, value);
        }

        public int Count => _geometry.Count;

        /// <summary>
        /// Builds a new array on every call.
        /// </summary>
        public Point3[] InterpolatedPoints => _geometry.PolycylinderPoints.ToArray();

        /// <summary>
        /// Wraps Length with the length unit from Settings. No conversion is done here.
        /// </summary>
        [Editable(Name = "pgnLength", Description = "pgdLength", Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.LENGHT)]
        public ValueHolder Length_VH => new ValueHolder(Length, Settings.GetUnits().Length);

        public double Length => _geometry.Length;

        /// <summary>
        /// Virtual so subclasses can change the coefficient passed to the geometry in
        /// CreateGeometries.
        /// </summary>
        protected virtual float OutvectorCoeficient => 2f;

        public Vector3 StartVector
        {
            get { return _geometry.StartVector; }
            set { _geometry.StartVector = value; }
        }

        public Vector3 EndVector
        {
            get { return _geometry.EndVector; }
            set { _geometry.EndVector = value; }
        }

        public Vector3 StartVectorPhys => _geometry.StartVectorPhys;

        public Vector3 EndVectorPhys => _geometry.EndVectorPhys;

        public bool ForceMidlePoint
        {
            get => _geometry.ForceMiddlePoint;
            set => _geometry.ForceMiddlePoint = value;
        }

        public PathInterpolationAlg Algorithm
        {
            get => _geometry.Algorithm;
            protected set => _geometry.Algorithm = value;
        }

        /// <summary>
        /// Straight removes the control-line child and Rounded adds it. Any other algorithm value
        /// leaves it as it is.
        /// </summary>
        public void CheckCPLines()
        {
            switch (Algorithm)
            {
                case PathInterpolationAlg.Straight:
                    DestroyCPLines();
                    break;
                case PathInterpolationAlg.Rounded:
                    CreateCPLines();
                    break;
            }
        }

        public void ChangeInterpolationAlgorithm(PathInterpolationAlg alg, float defaultBendRad, bool whilePlacing)
        {
            // For Rounded, a non-negative default is offset by the tube radius, while a negative
            // one is passed on unchanged. With radius 5 and default 3 the bend radius becomes 8.
            // The Straight branch below rebuilds points with Intersect true, keeping each
            // BendRadius (or -1 for plain points), so switching back can reuse them.
            if (alg == PathInterpolationAlg.Rounded)
            {
                if (defaultBendRad >= 0)
                    defaultBendRad += Radius;

                // Each point is rebuilt with Intersect false. It keeps its own BendRadius when
                // that is 0 or more, and otherwise takes the default.
                _geometry.ControlPoints = _geometry.ControlPoints.Select(pp =>
                        new PolycylinderControlPoint(pp.Position, false, pp as PolycylinderControlPoint is null
                            ? defaultBendRad
                            : (pp as PolycylinderControlPoint).BendRadius >= 0
                                ? (pp as PolycylinderControlPoint).BendRadius
                                : defaultBendRad))
                    .Cast<PolycylinderPoint>().ToList();

                // The endpoints are marked as intersecting again, because the rebuild above
                // cleared the flag on every point.
                if (_geometry.ControlPoints.FirstOrDefault() is PolycylinderControlPoint cp) cp.Intersect = true;
                if (_geometry.ControlPoints.LastOrDefault() is PolycylinderControlPoint cp2) cp2.Intersect = true;
            }
            else
                _geometry.ControlPoints =
                    _geometry.ControlPoints
                        .Select(pp => new PolycylinderControlPoint(pp.Position, true,
                            (pp as PolycylinderControlPoint) is null
                                ? -1
                                : (pp as PolycylinderControlPoint).BendRadius))
                        .Cast<PolycylinderPoint>().ToList();

            // Set only after the points are replaced. whilePlacing skips adding or removing the
            // control-line child.
            Algorithm = alg;
            if (!whilePlacing)
                CheckCPLines();
        }

        public float GetRadiusAtPoint(int index, bool real)
        {
            // Reverses the offset made by SetRadiusAtPoint: a bend radius of 8 on a tube of radius
            // 5 reads as 3. real selects RealRadius instead of BendRadius. Returns 0 outside
            // Rounded mode or when there are no points.
            if (Algorithm == PathInterpolationAlg.Rounded && _geometry.Count > 0)
                return (real ? _geometry[index].RealRadius : _geometry[index].BendRadius) - Radius;

            return 0;
        }

        public void SetRadiusAtPoint(int index, float value)
        {
            if (Algorithm != PathInterpolationAlg.Rounded)
                return;

            // Negative values are passed on without the radius offset.
            if (value >= 0)
                value += Radius;

            _geometry.SetBendRadius(index, value);
        }

        public void SetAllInterpolationRadii(float value)
        {
            if (Algorithm != PathInterpolationAlg.Rounded)
                return;

            // The offset is added to every value here, negative ones included: -1 on a tube of
            // radius 5 becomes 4.
            value += Radius;

            for (int i = 0; i < Count; i++)
            {
                _geometry.SetBendRadius(i, value);
            }
        }

        public bool GetIntersectAtPoint(int index)
        {
            return _geometry[index].Intersect;
        }

        protected override void GeometryUpdated(Geometry geometry)
        {
            // Helper lines are refreshed from the new control points before the base handling
            // runs.
            UpdateCPLines();
            base.GeometryUpdated(geometry);
        }

        public void AddControlPoint(Point3 point, float interpolationRadius, bool intersectPoint)
        {
            // interpolationRadius is passed as given, without the tube-radius offset that
            // SetRadiusAtPoint adds.
            _geometry.AddControlPoint(new PolycylinderControlPoint(point, intersectPoint, interpolationRadius));
        }

        public void InsertControlPoint(int index, Point3 point, float interpolationRadius, bool intersectPoint)
        {
            _geometry.InsertControlPoint(index,
                new PolycylinderControlPoint(point, intersectPoint, interpolationRadius));
        }

        public virtual void RemoveControlPointAt(int index)
        {
            _geometry.RemoveControlPoint(index);
        }

        /// <summary>
        /// Returns i + 1, where i is the geometry point whose interpolated path holds the nearest
        /// hit segment, and puts the world hit position in newCPposition. Returns -1 when the mouse
        /// ray is invalid, the tube is under about 2 squared pixels on screen, or nothing is hit.
        /// </summary>
        public int GetNearestSegment(Point3 MousePixelLoc, out Point3 newCPposition,
            Func<Point3, Point3> windowToPixel, Func<Point3, Point3> windowToWorld, Func<Point3, Point3> worldToPixel,
            Func<Point3, Point3> pixelToWorld)
        {
            newCPposition = Point3.Invalid;
            int indexSegment = -1;
            var mousePosRay = GetWorldRay(MousePixelLoc, pixelToWorld);
            if (!mousePosRay.IsValid())
                return indexSegment;

            // maxT keeps the smallest ray parameter found so far, so a closer hit replaces an
            // earlier one.
            float maxT = float.MaxValue, tNew = default;
            const float visPointDistance = 2.0f;
            // Maps window corners (-1,1) and (1,-1) to pixels to get the viewport rectangle used
            // for clipping.
            var lb = windowToPixel(new Point3(-1, 1));
            var rt = windowToPixel(new Point3(1, -1));
            // Measures how large 1.12 times the radius looks on screen. It steps from the world
            // point at the window origin toward the window's unit X, then converts both ends to
            // pixels.
            var w2w = windowToWorld(Point3.Zero);
            var oneUnitAway = windowToWorld(Point3.UnitX);

            var norm = new Vector3(w2w, oneUnitAway).ToNormalized();
            var start = worldToPixel(w2w);
            var end = worldToPixel(w2w + Radius * 1.12f * norm.ToPoint3());
            var lineDistance = Math3D.DistanceSquared(start, end);

            if (lineDistance < visPointDistance)
                return -1;
            else
                lineDistance += visPointDistance;

            lineDistance = (float) Math.Ceiling(lineDistance);

            {
                // Holds one pixel list per geometry point, indexed like its InterpolatedPoints. An
                // Invalid entry marks the start of a segment that lies outside the viewport.
                var visibleParts = new List<List<Point3>>();
                {
                    for (int k = 0; k < _geometry.Count; k++)
                    {
                        var list = new List<Point3>();
                        visibleParts.Add(list);
                        var pts = _geometry[k].InterpolatedPoints;
                        if (pts != null && pts.Length >= 2)
                        {
                            var b = worldToPixel(pts[0]);
                            b.z = 0;
                            list.Add(b);
                            for (int i = 1; i < pts.Length; i++)
                            {
                                var a = worldToPixel(pts[i]);
                                a.z = 0;
                                // If segment b→a misses the viewport, the point before it is
                                // invalidated so the second pass skips that segment.
                                if (!IsLineInRectangle(b, a, lb, rt))
                                    list[list.Count - 1] = Point3.Invalid;

                                list.Add(a);
                                b = a;
                            }

                            // Checks the last segment again and invalidates its end point if it
                            // misses the viewport.
                            if (!IsLineInRectangle(list[list.Count - 2], b, lb, rt))
                                list[list.Count - 1] = Point3.Invalid;
                        }
                    }

                    // Second pass: each segment with two valid pixel ends becomes a world ray from
                    // p1 toward p2, which is intersected with the mouse ray. A hit counts only if
                    // it lies within Radius of the segment and is nearer than the best so far.
                    for (var i = 0; i < visibleParts.Count; i++)
                    {
                        for (var ii = 1; ii < visibleParts[i].Count; ii++)
                        {
                            if (!visibleParts[i][ii - 1].IsValid() || !visibleParts[i][ii].IsValid()) continue;
                            var pts = _geometry[i].InterpolatedPoints;

                            if (pts == null) continue;
                            var p1 = pts[ii - 1];
                            var p2 = pts[ii];
                            var ray = new Ray {Origin = p1, Direction = (p2 - p1).ToVector3()};
                            var intersectRay = ray.Intersects(mousePosRay, ref tNew);
                            if (intersectRay.Origin.IsValid() && tNew.IsValid() &&
                                Math3D.PointOnLineSegment(p1, p2, intersectRay.Origin, Radius) && tNew < maxT)
                            {
                                indexSegment = i + 1;
                                maxT = tNew;
                                newCPposition = intersectRay.Origin;
                            }
                        }
                    }

                    return indexSegment;
                }
            }
        }

        /// <summary>
        /// Unprojects the pixel at depths 0 and 1 and returns the ray from the first point toward
        /// the second. Returns Ray.Invalid if either point is invalid.
        /// </summary>
        public static Ray GetWorldRay(Point3 pixel, Func<Point3, Point3> pixelToWorld)
        {
            pixel.z = 0;
            var ptA = pixelToWorld(pixel);
            pixel.z = 1;
            var ptB = pixelToWorld(pixel);
            if (!ptA.IsValid() || !ptB.IsValid())
                return Ray.Invalid;
            return new Ray(ptA, ptB.ToVector3() - ptA.ToVector3());
        }

        public static Point3 GetWorldPointOnRay(Point3 ptPx, Point3 rayA, Point3 rayB, Func<Point3, Ray, Point3> pixelToWorldRay)
        {
            return pixelToWorldRay(ptPx, new Ray(rayA, new Vector3(rayA, rayB)));
        }

        private static Point3 GetPointOnRay(Point3 pt, Point3 A, Point3 B)
        {
            return Math3D.ProjectPointToRay(pt, new Ray(A, new Vector3(A, B)));
        }

        /// <summary>
        /// Squared pixel distance from the mouse to its projection on the ray from Apx toward Bpx.
        /// </summary>
        public static float GetMousePosDistanceSquaredPx(Point3 mousePx, Point3 Apx, Point3 Bpx)
        {
            return new Vector3(mousePx, GetPointOnRay(mousePx, Apx, Bpx)).LengthSquared;
        }

        /// <summary>
        /// Strict comparisons, so a point on the border counts as outside.
        /// </summary>
        private bool IsPointInRectangle(Point3 x, Point3 leftBottomCorner, Point3 rightTopCorner)
        {
            return (leftBottomCorner.x < x.x && x.x < rightTopCorner.x && leftBottomCorner.y < x.y &&
                    x.y < rightTopCorner.y);
        }

        /// <summary>
        /// True if either end is inside, or if the segment crosses any of the four edges according
        /// to Math2D.GetCrossLinesPoint.
        /// </summary>
        private bool IsLineInRectangle(Point3 a, Point3 b, Point3 leftBottomCorner, Point3 rightTopCorner)
        {
            if (IsPointInRectangle(a, leftBottomCorner, rightTopCorner))
                return true;
            if (IsPointInRectangle(b, leftBottomCorner, rightTopCorner))
                return true;

            Point3 C1 = new Point3(leftBottomCorner.x, leftBottomCorner.y, 0);
            Point3 C2 = new Point3(rightTopCorner.x, leftBottomCorner.y, 0);
            Point3 C3 = new Point3(rightTopCorner.x, rightTopCorner.y, 0);
            Point3 C4 = new Point3(leftBottomCorner.x, rightTopCorner.y, 0);

            return (Math2D.GetCrossLinesPoint(a, b, C1, C2).IsValid()) || (Math2D.GetCrossLinesPoint(a, b, C2, C3).IsValid()) ||
                   (Math2D.GetCrossLinesPoint(a, b, C3, C4).IsValid()) || (Math2D.GetCrossLinesPoint(a, b, C4, C1).IsValid());
        }

        /// <summary>
        /// Walks the interpolated points of point index, subtracting each segment length until the
        /// remaining distance fits in one segment. With segment lengths 3 and 4 and distance 5, it
        /// moves 2 units along the second segment. A distance of 0.00001 or less returns
        /// Point3.Invalid.
        /// </summary>
        public Point3 GetInterpolatedPt(int index, double distance)
        {
            var pts = _geometry[index].InterpolatedPoints;
            int ii = 0;
            var newCableCPpos = Point3.Invalid;
            Point3 previous;
            Point3 next;
            double len;
            while (!newCableCPpos.IsValid() && distance > 0.00001)
            {
                previous = pts[ii];
                next = pts[++ii];
                len = Math3D.Distance(previous, next);
                if (len + 0.00001 >= distance)
                    newCableCPpos =
                        (Point3) (new Vector3(previous, next).ToNormalized() * (float) distance) + previous;
                distance -= len;
            }

            return newCableCPpos;
        }

        /// <summary>
        /// Adds the Length of points from the smaller index up to, but not including, the larger
        /// one. Both (3, 1) and (1, 3) sum points 1 and 2, and equal indices give 0.
        /// </summary>
        public float GetPointDistance(int from, int to)
        {
            int frm, too;
            double length = 0;
            if (@from > to)
            {
                frm = to;
                too = @from;
            }
            else
            {
                frm = @from;
                too = to;
            }

            for (int i = @frm; i < @too; i++)
                length += ((PolycylinderPoint) _geometry[i]).Length;

            return (float) length;
        }

        public IEnumerable<Point3> GetInterpolatedPoints(int index)
        {
            // Returns an empty array instead of null.
            return _geometry[index].InterpolatedPoints ?? new Point3[]{};
        }

        private ValueHolder ToVHolder(ValueHolderLight vhl, float multiplikator)
        {
            return new ValueHolder(multiplikator * vhl.SIValue, vhl.Unit);
        }

        private ValueHolderLight ToVHolderLight(ValueHolder vh, float multiplikator)
        {
            return new ValueHolderLight(multiplikator * (float) vh.NumVal, vh.UNIT);
        }

        #region CP Control Lines

        /// <summary>
        /// Scans the sub-nodes on every access and returns null when there is no control-line
        /// child.
        /// </summary>
        private R3DPolycylinderCPLines LinesRenderable => Node.SubNodes.Select(n => n.Renderable).OfType<R3DPolycylinderCPLines>()
            .FirstOrDefault();

        /// <summary>
        /// Does nothing if lines already exist or there is no geometry. The new child forwards
        /// selection, takes this renderable's color, and a property change is raised on the
        /// geometry.
        /// </summary>
        private void CreateCPLines()
        {
            if (LinesRenderable != null || _geometry == null)
                return;
            var renderable = new R3DPolycylinderCPLines(GetCPLinesData(), this.RenderableParams);
            Add(renderable);
            renderable.TransferSelection = true;
            renderable.Color = this.Color;
            _geometry.RaisePropertyChanged("wdskPCylLines");
        }

        /// <summary>
        /// The child is detached before it is disposed.
        /// </summary>
        private void DestroyCPLines()
        {
            var renderable = LinesRenderable;
            if (renderable == null || _geometry == null)
                return;
            Remove(renderable);
            renderable.Dispose();
        }

        private void UpdateCPLines()
        {
            var renderable = LinesRenderable;
            if (renderable == null)
                return;
            renderable.UpdateLines(GetCPLinesData());
        }

        /// <summary>
        /// Only interior points with BendRadius above 0 produce a line triple of previous point,
        /// point and next point. With 5 points, only indices 1 to 3 are checked.
        /// </summary>
        private IEnumerable<R3DPolycylinderCPLines.CPLineData> GetCPLinesData()
        {
            if (_geometry == null)
                yield break;
            var pts = _geometry.ControlPoints.OfType<PolycylinderControlPoint>().ToList();
            for (int i = 1; i < pts.Count - 1; i++)
            {
                if (pts[i].BendRadius > 0)
                    yield return new R3DPolycylinderCPLines.CPLineData(pts[i - 1], pts[i], pts[i + 1]);
            }
        }

        #endregion

        /// <summary>
        /// Virtual factory so subclasses can return a derived data type.
        /// </summary>
        protected virtual PCylinderData CreateNodeData()
        {
            return new PCylinderData();
        }

        #region Nested types

        [SerializedClass("r3_pcyl_nd")]
        public class PCylinderData
        {
            [Serialized("mc")]
            public FlexMultiColor MultiColor;
        }

        [Serializable]
        [SerializedClass("pc_intpath")]
        public class InterpolatedPath
        {
            [Serialized("len")]
            public float _length;
            [Serialized("quality")]
            public float _quality;
        }

        /// <summary>
        /// CreateGeometries reads _rad1, _intersectP1 and, for the last entry, _rad2.
        /// </summary>
        [Serializable]
        [SerializedClass("pc_intpathRnd")]
        public class InterpolatedPathRounded : InterpolatedPath
        {
            [Serialized("r1")]
            public float _rad1;
            [Serialized("r2")]
            public float _rad2;
            [Serialized("rr1")]
            public float _realRad1;
            [Serialized("rr2")]
            public float _realRad2;
            [Serialized("intP1")]
            public bool _intersectP1;
            [Serialized("intP2")]
            public bool _intersectP2;
        }

        #endregion
    }
}
