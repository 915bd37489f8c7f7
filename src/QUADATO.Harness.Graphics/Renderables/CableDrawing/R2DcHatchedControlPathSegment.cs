using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.UtilityClasses;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Algorithms;
using QUADATO.Harness.MathLib.Lists;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    /// <summary>
    /// Represents a variation of control path segments which use a pattern line.
    /// Line- and polygon hatches for this are rendered as children.
    /// They can be generated once complete as well as continually when needed.
    /// </summary>
    [SerializedClass("r2dchatchedcontrolpath")]
    public class R2DcHatchedControlPathSegment : R2DCControlPathSegment
    {
        [Serialized("r2patt")]
        protected Pattern _pattern;

        public R2DcHatchedControlPathSegment() : base()
        {
            Initialize();
        }

        public R2DcHatchedControlPathSegment(Pattern Pattern) : this()
        {
            // this() has already called Initialize. Calling it again changes nothing, because the
            // flags are combined with OR.
            Initialize();
            _pattern = Pattern;
        }

        /// <summary>
        /// Method fills out the remaining points list and calculates the hatch line points.
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="patternLine"></param>
        /// <returns></returns>
        private Point3List GetPoints(BendPoint startPoint, BendPoint endPoint, PatternLine patternLine, Point3List spts, List<float> radii, bool cutRight, bool cutLeft, bool bendRight, bool bendLeft)
        {
            Point3List bpts = new Point3List();

            Vector2 baseVector = new Vector2(startPoint.AxisPoint, endPoint.AxisPoint);
            /// determine first point
            float startAngle = baseVector.GetMinimalAngleTo(Vector2.UnitX);
            /// determine also the opposite vector
            float endAngle = baseVector.GetMinimalAngleTo(Vector2.NegativeUnitX);
            Matrix4 rotMatrix = Matrix4.Invalid;
            /// rotate baseVector to postive x-axis and use rotMatrix to retransform later
            if (Math.Abs(startAngle) < Math.Abs(endAngle))
            {
                // The smaller of the two angles picks the rotation. Both branches rotate about the
                // start axis point, so the segment ends up lying along the x-axis.
                rotMatrix = CreateMatrixForRotation(startPoint.AxisPoint, (startAngle > 0)
                    ? -(float)Math.PI + startAngle : (float)Math.PI + startAngle);
            }
            else
            {
                rotMatrix = CreateMatrixForRotation(startPoint.AxisPoint, endAngle);
            }

            /// add first 3 points
            bpts.Add(rotMatrix * (Point3)startPoint.Side1Point);
            // The start axis point is the rotation centre, so rotMatrix would leave it unchanged.
            // That is why it is added without transforming.
            bpts.Add(startPoint.AxisPoint);
            bpts.Add(rotMatrix * (Point3)startPoint.Side2Point);

            /// make sure that 2. side point is above 1. side point
            if (bpts[0].y > bpts[2].y)
                SwapPoints(bpts, 0, 2);

            /// add the remaining 3 points of the line
            bpts.Add(rotMatrix * (Point3)endPoint.Side1Point);
            bpts.Add(rotMatrix * (Point3)endPoint.AxisPoint);
            bpts.Add(rotMatrix * (Point3)endPoint.Side2Point);

            /// make sure that 5. side point is under the 4. side point
            if (bpts[3].Y < bpts[5].Y)
                SwapPoints(bpts, 3, 5);

            // After the swaps the six points trace the outline: lower start side, start axis,
            // upper start side, upper end side, end axis, lower end side. The angle and spacing
            // are passed as SI values.
            Point3List hatchLinePoints = Hatching.GenerateLinePoints(bpts, spts, radii,
                        patternLine.Angle.Value.SIValue, patternLine.Spacing.Value.SIValue,
                        cutRight, cutLeft, bendRight, bendLeft);
            /// retransform with inverse matrix
            return rotMatrix.Inverse() * hatchLinePoints;
        }

        /// <summary>
        /// Helper method creates a rotation transformation matrix using a center and angle as parameters
        /// </summary>
        /// <param name="center"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Matrix4 CreateMatrixForRotation(Point3 center, float angle)
        {
            Matrix4 rot = Matrix4.FromRotation(new Vector3(0, 0, angle));
            Matrix4 sth = Matrix4.FromTranslation(center.ToVector3());
            Matrix4 inverse = sth.Inverse();
            // Read right to left: move the centre to the origin, rotate about z, then move it
            // back. This turns about the centre instead of about the origin.
            return sth * rot * inverse;
        }

        /// <summary>
        /// Helper method for swapping points in a list
        /// </summary>
        /// <param name="points"></param>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        private static void SwapPoints(Point3List points, int index1, int index2)
        {
            Point3 pt1 = points[index1];
            points[index1] = points[index2];
            points[index2] = pt1;
        }

        private void Initialize()
        {
            _ContentType = _ContentType | GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE;
        }

        /// <summary>
        /// For all R2DCHatchedControlPathSegments the child renderables need to be created when
        /// one is created
        /// </summary>
        public override void AfterFullLoad()
        {
            base.AfterFullLoad();
            // Children are created only when there are none. A loaded segment that already has
            // children therefore does not get a second set. Each child is registered before it is
            // added.
            if (!Children.Any())
            {
                R2DCHatchOutline outlineLine = new R2DCHatchOutline();
                outlineLine.Register();
                Add(outlineLine);
                R2DCHatchLines lines = new R2DCHatchLines(0);
                lines.Register();
                Add(lines);
                R2DCHatchLines polY = new R2DCHatchLines(1);
                polY.Register();
                Add(polY);
            }
        }

        /// <summary>
        /// Calculates the line and polygon points of the hatching only it does not
        /// redraw them.
        /// </summary>
        /// <returns></returns>
        public Point3List CalculateHatchLinePoints(PatternLine patternLine)
        {
            // _corners is recalculated on every call. With fewer than two points there is no
            // segment to hatch, so an empty list is returned.
            _corners = CalculateDrawPoints();
            if (_corners == null || _corners.Count < 2)
            {
                return new Point3List();
            }

            // All segments in the loop below share these four-entry lists.
            Point3List spts = new Point3List();
            foreach (int i in Enumerable.Range(0, 4))
            {
                spts.Add(Point3.Invalid);
            }

            List<float> radii = new List<float>();
            Enumerable.Range(0, 4).ForEach(i => { radii.Add(float.NaN); });

            // These flags are the same for every segment: both ends are cut and neither end is
            // bent.
            bool cutRight = true, cutLeft = true, bendRight = false, bendLeft = false;
            BendPoint lastPoint = null;
            BendPoint point = _corners[0];
            Point3List linePts = new Point3List();
            // Each pair of neighbouring corners gets its own hatch. For example, 4 corners give 3
            // hatches, joined into one list.
            for (int i = 1; i < _corners.Count; i++)
            {
                lastPoint = point;
                point = _corners[i];
                linePts.AddRange(GetPoints(lastPoint, point, patternLine, spts, radii, cutRight, cutLeft, bendRight, bendLeft));
            }

            return linePts;
        }

        public override List<BendPoint> Corners
        {
            get
            {
                List<BendPoint> bps = CalculateDrawPoints();
                // Unlike CalculateHatchLinePoints, this maps the draw points through
                // Transform.Matrix. It returns new BendPoints and drops z.
                Matrix4 mat = Transform.Matrix;
                for (int i = 0; i < bps.Count; i++)
                {
                    var bp = bps[i];
                    bps[i] = new BendPoint((mat * (Point3)bp.AxisPoint).ToPoint2(),
                                            (mat * (Point3)bp.Side1Point).ToPoint2(),
                                            (mat * (Point3)bp.Side2Point).ToPoint2());
                }
                return bps;
            }
        }

        /// <summary>
        /// The segment itself is never drawn; its children draw the outline and the hatching.
        /// </summary>
        public override bool ShouldRender => false;

        public Pattern Pattern
        {
            get => _pattern;
            set
            {
                // A null value is ignored and the current pattern is kept. Any non-null value,
                // even the same one, triggers a geometry update.
                if (value != null)
                {
                    _pattern = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }
    }
}
