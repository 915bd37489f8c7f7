// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// Turns the geometries of scene nodes into primitives, as their points or outlines in the node's coordinates.
    /// </summary>
    public static class HoopsGeometryOutlines
    {
        /// <summary>The primitive drawing the geometry; null for geometries without points.</summary>
        public static HoopsPrimitive FromGeometry(Geometry1 g)
        {
            switch (g)
            {
                case LineFlatGeometry line:
                    return Lines(PrimitiveKind.Line, false, new[] { line.Start, line.End });
                case PolylineFlatGeometry pl:
                    return Lines(PrimitiveKind.Polyline, false, ToArray(pl.Points));
                case PolygonGeometryBase pg:
                    return Polygon(ToArray(pg.Points));
                case LWPolyLineFlatGeometry lw:
                    {
                        HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Polyline);
                        if (lw.PointsListList != null)
                        {
                            foreach (Point3List l in lw.PointsListList)
                            {
                                p.Outlines.Add(ToArray(l));
                            }
                        }
                        p.Points = p.Outlines.SelectMany(o => o).ToArray();
                        return p;
                    }
                case CircleFlatGeometry circle:
                    {
                        HoopsPrimitive p = Lines(PrimitiveKind.Circle, false,
                            HoopsShapes.Circle(circle.Origin, circle.Radius, circle.Normal));
                        p.Points = new[] { circle.Origin };
                        p.Radii = new[] { circle.Radius };
                        return p;
                    }
                case ArcFlatGeometry arc:
                    {
                        Vector3 major = arc.Major;
                        Vector3 minor = arc.Minor;
                        if (major.IsZero() || !major.IsValid())
                        {
                            major = Vector3.UnitX * arc.Radius;
                            minor = Vector3.UnitY * arc.Radius;
                        }
                        HoopsPrimitive p = Lines(PrimitiveKind.Arc, false,
                            HoopsShapes.Ellipse(arc.Origin, major, minor, arc.StartAngleRadians, arc.EndAngleRadians));
                        p.Points = new[] { arc.Origin };
                        p.Radii = new[] { arc.Radius };
                        return p;
                    }
                case EllipseFlatGeometry el:
                    {
                        HoopsPrimitive p = Lines(PrimitiveKind.Ellipse, false,
                            HoopsShapes.Ellipse(el.Origin, el.MajorOffset, el.MinorOffset, 0, 2 * Math.PI));
                        p.Points = new[] { el.Origin };
                        return p;
                    }
                case TextGeometryBase text:
                    return Text(text.TextPosition, text.Text);
                case MarkerFlatGeometry marker:
                    return Lines(PrimitiveKind.Marker, false, new[] { marker.Origin });
                case AnnotationGeometryBase note:
                    return Text(note.Target, note.Text);
                case HemisphereGeometry _:
                    {
                        HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Sphere);
                        p.Outlines.Add(HoopsShapes.Circle(Point3.Zero, 1f, Vector3.UnitZ));
                        p.Outlines.Add(HoopsShapes.Ellipse(Point3.Zero, Vector3.UnitX, Vector3.UnitZ, 0, Math.PI));
                        p.Outlines.Add(HoopsShapes.Ellipse(Point3.Zero, Vector3.UnitY, Vector3.UnitZ, 0, Math.PI));
                        p.Points = new[] { Point3.Zero };
                        p.Radii = new[] { 1f };
                        return p;
                    }
                case SphereGeometry _:
                    {
                        HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Sphere);
                        p.Outlines.AddRange(HoopsShapes.Sphere(Point3.Zero, 1f));
                        p.Points = new[] { Point3.Zero };
                        p.Radii = new[] { 1f };
                        return p;
                    }
                case BoxCenteredGeometry _:
                    return Box(new Point3(-0.5f, -0.5f, -0.5f), new Point3(0.5f, 0.5f, 0.5f));
                case BoxGeometry _:
                    return Box(Point3.Zero, new Point3(1f, 1f, 1f));
                case CylinderGeometry _:
                    return Frustum(PrimitiveKind.Cylinder, 1f);
                case ConeGeometry _:
                    return Frustum(PrimitiveKind.Cone, 0f);
                case PolycylinderGeometryBase pc:
                    {
                        Point3[] pts = pc.PolycylinderPoints ?? new Point3[0];
                        HoopsPrimitive p = Lines(PrimitiveKind.Polycylinder, false, pts);
                        p.Radii = new[] { pc.Radius };
                        return p;
                    }
                case PrismGeometry prism:
                    return Polygon(ToArray(prism.Points));
                default:
                    return null;
            }
        }

        /// <summary>A primitive drawn by one polyline through the points.</summary>
        private static HoopsPrimitive Lines(PrimitiveKind kind, bool closed, Point3[] pts)
        {
            HoopsPrimitive p = new HoopsPrimitive(kind);
            p.Points = pts;
            p.Closed = closed;
            p.Outlines.Add(pts);
            return p;
        }

        /// <summary>A closed area with the points as given and its closed outline.</summary>
        private static HoopsPrimitive Polygon(Point3[] pts)
        {
            HoopsPrimitive p = Lines(PrimitiveKind.Polygon, true, Close(pts));
            p.Points = pts;
            return p;
        }

        /// <summary>A text primitive at the position.</summary>
        private static HoopsPrimitive Text(Point3 pos, string text)
        {
            HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Text);
            p.Points = new[] { pos };
            p.Outlines.Add(new[] { pos });
            p.Text = text;
            p.FontSize = QUADATO.Harness.MathLib.Styling.FlexFont.DefaultSize;
            p.FontName = QUADATO.Harness.MathLib.Styling.FlexFont.DefaultFamilyName;
            return p;
        }

        /// <summary>The edges of a box between two corners.</summary>
        private static HoopsPrimitive Box(Point3 a, Point3 b)
        {
            HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Shell);
            p.Points = new[] { a, b };
            p.Outlines.AddRange(HoopsShapes.BoxEdges(a, b));
            return p;
        }

        /// <summary>A unit cone (top radius 0) or cylinder (top radius 1) from the origin up the z axis.</summary>
        private static HoopsPrimitive Frustum(PrimitiveKind kind, float topRadius)
        {
            HoopsPrimitive p = new HoopsPrimitive(kind);
            p.Points = new[] { Point3.Zero, new Point3(0f, 0f, 1f) };
            p.Radii = new[] { 1f, topRadius };
            p.Outlines.AddRange(HoopsShapes.Frustum(p.Points[0], p.Points[1], 1f, topRadius));
            return p;
        }

        /// <summary>The points of a list, empty for null.</summary>
        private static Point3[] ToArray(IEnumerable<Point3> pts)
        {
            return pts == null ? new Point3[0] : pts.ToArray();
        }

        /// <summary>The points with the first one repeated at the end.</summary>
        private static Point3[] Close(Point3[] pts)
        {
            if (pts.Length < 2 || pts[0] == pts[pts.Length - 1])
            {
                return pts;
            }
            return pts.Concat(new[] { pts[0] }).ToArray();
        }
    }
}
