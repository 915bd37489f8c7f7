// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using System.Collections.Generic;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// Kind of a primitive inserted into a segment.
    /// </summary>
    public enum PrimitiveKind
    {
        Line,
        Polyline,
        Polygon,
        Circle,
        Arc,
        Ellipse,
        Marker,
        Text,
        Shell,
        Mesh,
        Sphere,
        Cylinder,
        Cone,
        Polycylinder,
        Grid,
        Image,
        Nurbs,
        CuttingPlane
    }

    /// <summary>
    /// One primitive of a segment: what was inserted (kind, points, radii, text, faces)
    /// and the outlines that draw it, in the segment's coordinates.
    /// </summary>
    public class HoopsPrimitive
    {
        /// <summary>Kind of the primitive.</summary>
        public PrimitiveKind Kind;

        /// <summary>Points as inserted.</summary>
        public Point3[] Points = new Point3[0];

        /// <summary>Radii as inserted (circles, cylinders, spheres, cutting plane coefficients).</summary>
        public float[] Radii = new float[0];

        /// <summary>Text of text, label and measure primitives.</summary>
        public string Text;

        /// <summary>Face list of shells (count, indices, count, indices, ...).</summary>
        public int[] Faces = new int[0];

        /// <summary>Vertex normals of shells, when given.</summary>
        public Vector3[] Normals;

        /// <summary>Texture coordinates of shells, when given.</summary>
        public TCoord[] TexCoords;

        /// <summary>Font size of text primitives.</summary>
        public float FontSize;

        /// <summary>Font family of text primitives.</summary>
        public string FontName;

        /// <summary>Polylines that draw the primitive.</summary>
        public List<Point3[]> Outlines = new List<Point3[]>();

        /// <summary>Whether the outlines are closed areas (polygons).</summary>
        public bool Closed;

        /// <summary>Creates a primitive of the given kind.</summary>
        public HoopsPrimitive(PrimitiveKind kind)
        {
            Kind = kind;
        }

        /// <summary>All points that the primitive draws.</summary>
        public IEnumerable<Point3> DrawnPoints
        {
            get
            {
                foreach (Point3[] line in Outlines)
                {
                    foreach (Point3 p in line)
                    {
                        yield return p;
                    }
                }
            }
        }

        /// <summary>A copy with all points transformed by the matrix.</summary>
        public HoopsPrimitive Transformed(Matrix4 m)
        {
            HoopsPrimitive t = (HoopsPrimitive)MemberwiseClone();
            t.Points = m * Points;
            t.Outlines = new List<Point3[]>();
            foreach (Point3[] line in Outlines)
            {
                t.Outlines.Add(m * line);
            }
            return t;
        }
    }
}
