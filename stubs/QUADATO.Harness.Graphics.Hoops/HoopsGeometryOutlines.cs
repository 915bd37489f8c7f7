// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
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
        /// <summary>Shells read from imported geometries.</summary>
        private static readonly ConditionalWeakTable<ImportedShellGeometry, HoopsPrimitive> __imported =
            new ConditionalWeakTable<ImportedShellGeometry, HoopsPrimitive>();

        /// <summary>Polycylinder geometries seen, with whether they changed since they were last built.</summary>
        private static readonly ConditionalWeakTable<PolycylinderGeometryBase, StrongBox<bool>> __polycylinders =
            new ConditionalWeakTable<PolycylinderGeometryBase, StrongBox<bool>>();

        /// <summary>
        /// Builds the polycylinder geometry as the renderer's geometry visitor does, the first time and after its
        /// properties changed: interpolates its path and raises its AfterUpdate. Returns whether it was built.
        /// </summary>
        public static bool Build(PolycylinderGeometryBase pg)
        {
            if (!__polycylinders.TryGetValue(pg, out StrongBox<bool> changed))
            {
                changed = new StrongBox<bool>(true);
                __polycylinders.Add(pg, changed);
                pg.PropertyChanged += (s, e) => changed.Value = true;
            }
            if (!changed.Value)
            {
                return false;
            }
            changed.Value = false;
            PolycylinderGeometryBase.InterpolatePolycylinder(pg, PolycylinderInterpolation.GetBreakAngle(Quality.Normal));
            pg.RaiseAfterUpdate();
            return true;
        }

        /// <summary>The primitive drawing the geometry; null for geometries without points.</summary>
        public static HoopsPrimitive FromGeometry(Geometry g)
        {
            return FromGeometry(g, null);
        }

        /// <summary>The primitive drawing the geometry of the node; null for geometries without points.</summary>
        public static HoopsPrimitive FromGeometry(Geometry g, SceneNode node)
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
                case TorusGeometry torus:
                    {
                        // The inner and outer equators and the top and bottom circles, about the z axis.
                        float major = torus.MajorRadius, minor = torus.MinorRadius;
                        HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Shell);
                        p.Outlines.Add(HoopsShapes.Circle(Point3.Zero, major - minor, Vector3.UnitZ));
                        p.Outlines.Add(HoopsShapes.Circle(Point3.Zero, major + minor, Vector3.UnitZ));
                        p.Outlines.Add(HoopsShapes.Circle(new Point3(0f, 0f, minor), major, Vector3.UnitZ));
                        p.Outlines.Add(HoopsShapes.Circle(new Point3(0f, 0f, -minor), major, Vector3.UnitZ));
                        p.Points = new[] { Point3.Zero };
                        p.Radii = new[] { major, minor };
                        return p;
                    }
                case TubeGeometry tube:
                    {
                        // Outer and inner cylinders from the origin up the z axis.
                        HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Cylinder);
                        p.Points = new[] { Point3.Zero, new Point3(0f, 0f, tube.Height) };
                        p.Radii = new[] { tube.InnerRadius, tube.OuterRadius };
                        p.Outlines.AddRange(HoopsShapes.Frustum(p.Points[0], p.Points[1], tube.OuterRadius, tube.OuterRadius));
                        p.Outlines.AddRange(HoopsShapes.Frustum(p.Points[0], p.Points[1], tube.InnerRadius, tube.InnerRadius));
                        return p;
                    }
                case CircularWedgeGeometry wedge:
                    {
                        // The sector from the x axis to the end angle (radians) in the xy plane.
                        HoopsPrimitive p = Polygon(new[] { Point3.Zero }.Concat(ArcXY(Point3.Zero, wedge.Radius, 0f, wedge.EndAngle)).ToArray());
                        p.Radii = new[] { wedge.Radius };
                        return p;
                    }
                case Arc3DGeometry arc:
                    {
                        HoopsPrimitive p = Lines(PrimitiveKind.Arc, false, ArcXY(Point3.Zero, arc.Radius, 0f, arc.EndAngle));
                        p.Radii = new[] { arc.Radius };
                        return p;
                    }
                case ProtrusionGeometry prot:
                    {
                        // The cross-section at the bottom and at the height, joined at each corner.
                        Point3[] bottom = Close(ToArray(prot.CrossSection));
                        Point3[] top = bottom.Select(q => q + Vector3.UnitZ * prot.Height).ToArray();
                        HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Shell);
                        p.Points = ToArray(prot.CrossSection);
                        p.Outlines.Add(bottom);
                        p.Outlines.Add(top);
                        p.Outlines.AddRange(bottom.Select((q, i) => new[] { q, top[i] }));
                        return p;
                    }
                case RevProtrusionGeometry rev:
                    {
                        // The cross-section (x: radius, z: height) turned about the z axis to the start and end angles,
                        // and the arc of each of its points between them.
                        Point3[] xsec = ToArray(rev.CrossSection);
                        HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Shell);
                        p.Points = xsec;
                        foreach (float a in new[] { rev.StartAngle, rev.EndAngle })
                        {
                            p.Outlines.Add(xsec.Select(q => new Point3((float)Math.Cos(a) * q.x, (float)Math.Sin(a) * q.x, q.z)).ToArray());
                        }
                        foreach (Point3 q in xsec)
                        {
                            p.Outlines.Add(ArcXY(new Point3(0f, 0f, q.z), q.x, rev.StartAngle, rev.EndAngle));
                        }
                        return p;
                    }
                case PlaneGeometry _:
                    // The unit square about the origin in the xy plane; the node's scale sizes it.
                    return Polygon(new[] { new Point3(-0.5f, -0.5f, 0f), new Point3(0.5f, -0.5f, 0f), new Point3(0.5f, 0.5f, 0f), new Point3(-0.5f, 0.5f, 0f) });
                case PlanePointGeometry plane:
                    return Polygon(new[] { plane.A, plane.B, plane.C, plane.D });
                case RectangularGridGeometry grid:
                    return Grid(HoopsShapes.RectangularGrid(Point3.Zero, Vector3.UnitX * grid.WindowWidth, Vector3.UnitY * grid.WindowHeight,
                        grid.HorizontalCount, grid.VerticalCount));
                case RadialGridGeometry grid:
                    return Grid(HoopsShapes.RadialGrid(Point3.Zero, Vector3.UnitX * grid.CircleDistance, Vector3.UnitZ,
                        grid.CircleCount, grid.WedgeCount));
                case MeasureLinearGeometry measure:
                    {
                        HoopsPrimitive p = Lines(PrimitiveKind.Line, false, new[] { measure.StartPoint, measure.EndPoint });
                        p.Text = measure.Text;
                        return p;
                    }
                case DimensionLinearBase dim:
                    {
                        HoopsPrimitive p = Lines(PrimitiveKind.Line, false, new[] { dim.DimensionStart, dim.DimensionEnd });
                        p.Text = dim.Text;
                        return p;
                    }
                case FlatPathBase flat:
                    return GeometryTesselator.Tesselate(flat, Quality.Normal, out Point3[] vertices, out int[] faces, out _, out _) && vertices != null
                        ? Shell(vertices, faces) : null;
                case ImportedGeometryReference reference:
                    {
                        // The shared geometry gets its vertex and index readers from the node's loader when it has none.
                        ImportedShellGeometry shared = (ImportedShellGeometry)reference.GetSharedGeometry(node);
                        if (shared != null && shared.VerticeR == null && node?.Loader != null)
                        {
                            shared.Activate(node);
                        }
                        return shared != null ? FromGeometry(shared, node) : null;
                    }
                case ImportedShellGeometry imported:
                    {
                        if (!__imported.TryGetValue(imported, out HoopsPrimitive p) && imported.VerticeR != null && imported.IndicesR != null)
                        {
                            float[] xyz = Read(imported.VerticeR, r => r.ReadSingle());
                            Point3[] pts = Enumerable.Range(0, xyz.Length / 3).Select(i => new Point3(xyz[3 * i], xyz[3 * i + 1], xyz[3 * i + 2])).ToArray();
                            p = Shell(pts, Read(imported.IndicesR, r => r.ReadInt32()));
                            __imported.Add(imported, p);
                        }
                        return p;
                    }
                default:
                    return null;
            }
        }

        /// <summary>The values of a stream holding their count and the values; the stream stays where it was for its later readers.</summary>
        private static T[] Read<T>(BinaryReader r, Func<BinaryReader, T> read)
        {
            long start = r.BaseStream.Position;
            T[] values = new T[r.ReadInt32()];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = read(r);
            }
            r.BaseStream.Position = start;
            return values;
        }

        /// <summary>Arc about the center in the xy plane from the start to the end angle (radians).</summary>
        private static Point3[] ArcXY(Point3 center, float radius, float start, float end)
        {
            return HoopsShapes.Ellipse(center, Vector3.UnitX * radius, Vector3.UnitY * radius, start, end);
        }

        /// <summary>A grid drawn by its lines.</summary>
        private static HoopsPrimitive Grid(List<Point3[]> lines)
        {
            HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Grid);
            p.Outlines.AddRange(lines);
            p.Points = lines.Count > 0 ? lines[0] : new Point3[0];
            return p;
        }

        /// <summary>A shell of the points and face list (count, indices, ...), drawn by its face edges.</summary>
        private static HoopsPrimitive Shell(Point3[] pts, int[] faces)
        {
            HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.Shell);
            p.Points = pts;
            p.Faces = faces ?? new int[0];
            p.Outlines.AddRange(HoopsShapes.ShellEdges(pts, faces));
            return p;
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
