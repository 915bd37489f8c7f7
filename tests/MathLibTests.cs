/*
 * Checks geometry maths: matrix transforms of points and curves, reading rotation and scale back
 * from a matrix, ray and plane intersections, merging boxes, interpolated polycylinder paths,
 * Catmull-Rom curves and 2D line crossings. Points are compared within a small tolerance through
 * one helper.
 */
using System;
using System.Linq;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Utils;
using Xunit;
using Lib2DUtils = QUADATO.Harness.Graphics.Renderables.Lib2D.Utils;

namespace QUADATO.Harness.Graphics.Tests
{
    public class MathLibTests
    {
        /// <summary>
        /// Compares every coordinate within 1e-4 and shows both points when it fails.
        /// </summary>
        private static void Near(Point3 expected, Point3 actual)
        {
            Assert.True(expected.EqualsWithEps(actual, 1e-4f), "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void SegPointRel_Recompute_TransformsByTheMatrix_RightFactorFirst()
        {
            // turn a quarter about Z, then move by (10, 0, 0)
            Matrix4 m = Matrix4.FromTranslation(new Vector3(10f, 0f, 0f)) * Matrix4.FromRotation(MathUtils.HalfPI, Vector3.UnitZ);

            // (1, 0, 0) turned a quarter about Z is (0, 1, 0); moved by 10 along X it is (10, 1,
            // 0). The obesity stays 0.5.
            SegPointRel moved = new SegPointRel(new Point3(1f, 0f, 0f), 0.5f).Recompute(m);

            Near(new Point3(10f, 1f, 0f), moved.Position);
            Assert.Equal(0.5f, moved.Obesity);
        }

        [Fact]
        public void Lib2DUtils_ReadsRotationAndScaleOutOfTheMatrix()
        {
            // Moves by (3, 4, 0), turns a quarter about Z and scales by 2 on every axis.
            Matrix4 m = Matrix4.FromTransform(new Vector3(3f, 4f, 0f), new Vector3(0f, 0f, MathUtils.HalfPI), new Vector3(2f, 2f, 2f));

            Assert.Equal(2f, Lib2DUtils.GetScale(m), 4);
            Assert.Equal(MathUtils.HalfPI, Lib2DUtils.Get2DRotation(m), 4);
            // Under this matrix an arc angle of 0.25 is expected back as 0.5.
            Assert.Equal(0.5f, Lib2DUtils.TransformArcAngle(0.25f, m), 4);
            // Angles turned into a matrix (about Z first, X last) read back as the same angles.
            Vector3 angles = new Vector3(0.3f, -0.7f, 1.1f);
            // A non-uniform scale must not spoil reading the angles back.
            Near(angles.ToPoint3(), Matrix4.FromTransform(Vector3.Zero, angles, new Vector3(2f, 0.5f, 4f)).Rotation.ToPoint3());
        }

        [Fact]
        public void CurvePts_Recompute_ByTheInverse_UndoesTheTransform_SingularHasNoInverse()
        {
            Matrix4 m = Matrix4.FromTransform(new Vector3(1f, -2f, 3f), new Vector3(0.3f, -0.7f, 1.1f), new Vector3(2f, 0.5f, 4f));
            var pts = new CurvePts(new Point3(1f, 2f, 3f), new Point3(4f, 5f, 6f), 1f, 0.1f, new Point3(-1f, 0f, 2f), 1f, 0.1f);

            pts.Recompute(m);
            // Guards the round trip: the first transform must move the point by more than 0.01.
            Assert.False(pts.LimitPoint.EqualsWithEps(new Point3(1f, 2f, 3f), 1e-2f));
            pts.Recompute(m.Inverse());

            Near(new Point3(1f, 2f, 3f), pts.LimitPoint);
            // A zero Y scale makes the matrix singular; its inverse comes back invalid rather than
            // throwing.
            Assert.False(Matrix4.FromScale(new Vector3(1f, 0f, 1f)).Inverse().IsValid());
        }

        [Fact]
        public void Plane_Intersect_Ray_HitsThePlane_ParallelRayGivesInvalid()
        {
            var plane = new Plane(new Point3(0f, 0f, 5f), new Vector3(0f, 0f, 2f));

            // The normal (0, 0, 2) need not be unit length; along (1, 2, 2) z reaches 5 at 2.5
            // steps, giving (2.5, 5, 5).
            Near(new Point3(2.5f, 5f, 5f), plane.Intersect(new Ray(new Point3(0f, 0f, 0f), new Vector3(1f, 2f, 2f))));
            // A ray with no Z part runs parallel to the plane and never meets it.
            Assert.False(plane.Intersect(new Ray(new Point3(0f, 0f, 0f), new Vector3(1f, 1f, 0f))).IsValid());
        }

        [Fact]
        public void Ray_Intersects_GivesTheShortestLinkOfTwoLines_ParallelGivesInvalid()
        {
            var a = new Ray(new Point3(0f, 0f, 0f), new Vector3(2f, 0f, 0f));
            float t = 0f;

            // The closest points are (2, 0, 0) on the X axis and (2, 0, 1) on the other line, so
            // the link starts on the first ray and points 1 along Z.
            Ray link = a.Intersects(new Ray(new Point3(2f, -1f, 1f), new Vector3(0f, 1f, 0f)), ref t);

            Near(new Point3(2f, 0f, 0f), link.Origin);
            Near(new Point3(0f, 0f, 1f), link.Direction);
            Assert.Equal(1f, t, 4);
            Assert.False(a.Intersects(new Ray(new Point3(0f, 1f, 0f), new Vector3(-1f, 0f, 0f)), ref t).IsValid());
            // Parallel rays give no link, and t is set to NaN.
            Assert.True(float.IsNaN(t));
        }

        [Fact]
        public void Box_SumBoxes_MergesValidBoxes_AndIgnoresInvalidOnes()
        {
            // The second box is given with X corners 3 and 2, yet the sum still spans X from 0 to
            // 3; the invalid box adds nothing.
            Box sum = Box.SumBoxes(new[] { new Box(new Point3(0f, 0f, 0f), new Point3(1f, 1f, 1f)), Box.Invalid, new Box(new Point3(3f, -2f, 0.5f), new Point3(2f, 0f, 4f)) });

            Near(new Point3(0f, -2f, 0f), sum.min);
            Near(new Point3(3f, 1f, 4f), sum.max);
            // A set with no valid box sums to an invalid box.
            Assert.False(Box.SumBoxes(new[] { Box.Invalid }).IsValid());
        }

        [Fact]
        public void PolycylinderGeometry_InterpolatesItsPathThroughTheControlPoints()
        {
            Point3[] at = { new Point3(0f, 0f, 0f), new Point3(1f, 0f, 0f), new Point3(2f, 1f, 0f), new Point3(3f, 1f, 0f) };
            var pcyl = new PolycylinderGeometryInterpolated(at.Select(p => new PolycylinderControlPoint(p, false, -1f)), 0.1f, PathInterpolationAlg.Rounded);

            ControlPathSegment[] segments = pcyl.GetControlPathSegments();

            // Four control points give one segment per neighbouring pair, three in all.
            Assert.Equal(3, segments.Length);
            for (int i = 0; i < 3; i++)
            {
                Near(at[i], segments[i].ControlPoints.First());
                Near(at[i + 1], segments[i].ControlPoints.Last());
            }
            Point3[] middle = segments[1].ControlPoints;
            Assert.True(middle.Length > 4);
            for (int k = 1; k < middle.Length - 1; k++)
            {
                // the S-bend between (1, 0) and (2, 1) is point-symmetric about (1.5, 0.5) and climbs all the way
                Near(new Point3(3f, 1f, 0f), middle[k] + middle[middle.Length - 1 - k]);
                Assert.True(middle[k].y > middle[k - 1].y && middle[k].x > middle[k - 1].x);
            }
        }

        [Fact]
        public void CatmullRom_RunsThroughTheInnerPoints_AndBendsTowardsTheNeighbours()
        {
            Point3 p0 = new Point3(0f, 0f, 0f), p1 = new Point3(1f, 0f, 0f), p2 = new Point3(2f, 0f, 0f), p3 = new Point3(3f, 1f, 0f);

            Near(p1, Interpolation.InterpolateCatmullRom(p0, p1, p2, p3, 0f));
            Near(p2, Interpolation.InterpolateCatmullRom(p0, p1, p2, p3, 1f));
            // At t = 0.5 the x terms give 0.5 × (2 + 1 + 0 + 0) = 1.5; only p3 has a y, so y = 0.5
            // × (−1 × 0.25 + 1 × 0.125) = −0.0625.
            Near(new Point3(1.5f, -0.0625f, 0f), Interpolation.InterpolateCatmullRom(p0, p1, p2, p3, 0.5f));
            Point3[] pts = Interpolation.InterpolateCatmullRomEnh(p0, p1, p2, p3, 5, 0.6f);
            // The enhanced form returns exactly the number of points asked for.
            Assert.Equal(5, pts.Length);
            Near(new Point3(1.26875f, -0.028125f, 0f), pts[1]);
        }

        [Fact]
        public void CrossLines_ByNormals_BySegments_AndByLines()
        {
            Point3 leftBottom = new Point3(0f, 0f, 0f), rightTop = new Point3(2f, 1f, 0f);

            // the lines through the points with the given normals: the bottom side and the right side meet at the right-bottom corner
            Near(new Point3(2f, 0f, 0f), Math2D.GetCrossLinesPoint(leftBottom, new Vector3(0f, 1f, 0f), rightTop, new Vector3(1f, 0f, 0f)));
            // Normals (0, 1) and (0, −2) are parallel, so the lines never cross.
            Assert.False(Math2D.GetCrossLinesPoint(leftBottom, new Vector3(0f, 1f, 0f), rightTop, new Vector3(0f, -2f, 0f)).IsValid());
            // through two points each: segments that must cross, lines that may cross beyond them
            Near(new Point3(1f, 0.5f, 0f), Math2D.GetCrossLinesPoint(leftBottom, rightTop, new Point3(0f, 1f, 0f), new Point3(2f, 0f, 0f)));
            // The lines would meet at (2, 0), but that lies past the end (1, 0) of the first
            // segment, so no point is given.
            Assert.False(Math2D.GetCrossLinesPoint(leftBottom, new Point3(1f, 0f, 0f), new Point3(2f, -1f, 0f), new Point3(2f, 1f, 0f)).IsValid());
            // Taken as whole lines, the same directions meet at (2, 0) even though it lies outside
            // both point pairs.
            Near(new Point3(2f, 0f, 0f), Math2D.GetLineLineIntersection(leftBottom, new Point3(1f, 0f, 0f), new Point3(2f, -1f, 0f), new Point3(2f, -0.5f, 0f)));
        }
    }
}
