// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Common.Structures;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// The stand-in renderer's graphics library: keeps one segment per renderable key in memory,
    /// with the primitives inserted into it and the attributes set on it, and answers the queries from them.
    /// </summary>
    public class HoopsGraphicsLibrary : GraphicsLibrary, IGraphicsLibrary
    {
        #region Fields
        /// <summary>Segments by key.</summary>
        private readonly Dictionary<long, HoopsSegment> _segments = new Dictionary<long, HoopsSegment>();

        /// <summary>Segments opened and not closed yet, the current one on top.</summary>
        private readonly Stack<HoopsSegment> _open = new Stack<HoopsSegment>();

        /// <summary>Segment taking attributes and primitives while none is open.</summary>
        private readonly HoopsSegment _global = new HoopsSegment(0L);

        /// <summary>Glyph definitions by name.</summary>
        private readonly Dictionary<string, sbyte[]> _glyphs = new Dictionary<string, sbyte[]>();

        /// <summary>Texture definitions by name.</summary>
        private readonly Dictionary<string, byte[]> _textures = new Dictionary<string, byte[]>();

        /// <summary>Images inserted or set, by name, as the bytes of their files.</summary>
        private readonly Dictionary<string, byte[]> _images = new Dictionary<string, byte[]>();

        /// <summary>The image library, made on first use.</summary>
        private ImageLibrary _imageLibrary;

        /// <summary>Serial data between Begin- and End(De)Serialize, by key.</summary>
        private readonly Dictionary<long, MemoryStream> _serial = new Dictionary<long, MemoryStream>();

        /// <summary>Controls that show renderables, the latest last.</summary>
        private static readonly List<WeakReference> __controls = new List<WeakReference>();

        /// <summary>Tesselation quality for shells.</summary>
        private float _quality = 1f;

        /// <summary>Backplane culling flag.</summary>
        private bool _backplaneCulling;

        /// <summary>Occlusion culling flag.</summary>
        private bool _occlusionCulling;
        #endregion Fields

        #region Properties
        /// <summary>The renderer is HOOPS.</summary>
        public override LibraryType LibraryType
        {
            get { return LibraryType.Hoops; }
        }

        /// <summary>The one image library of the renderer, registered under the highest key.</summary>
        public override ImageLibrary ImageLibrary
        {
            get { return _imageLibrary ?? (_imageLibrary = new ImageLibrary(long.MaxValue)); }
        }

        /// <summary>The segment primitives and attributes go to.</summary>
        private HoopsSegment Current
        {
            get { return _open.Count > 0 ? _open.Peek() : _global; }
        }
        #endregion Properties

        #region Segments and views
        /// <summary>Records a control as a view of renderables.</summary>
        internal static void AddControl(HoopsGraphicsControl ctrl)
        {
            __controls.RemoveAll(w => !w.IsAlive);
            __controls.Add(new WeakReference(ctrl));
        }

        /// <summary>Forgets a control.</summary>
        internal static void RemoveControl(HoopsGraphicsControl ctrl)
        {
            __controls.RemoveAll(w => !w.IsAlive || w.Target == ctrl);
        }

        /// <summary>The control whose scene holds the renderable; else the latest control.</summary>
        internal static HoopsGraphicsControl ControlOf(IRenderable ir)
        {
            IRenderable root = ir;
            for (int depth = 0; root != null && root.Parent != null && depth < 1000; depth++)
            {
                root = root.Parent;
            }
            HoopsGraphicsControl last = null;
            foreach (WeakReference w in __controls)
            {
                if (w.Target is HoopsGraphicsControl c && !c.IsDisposed)
                {
                    if (root != null && c.RootRenderables.Contains(root))
                    {
                        return c;
                    }
                    last = c;
                }
            }
            return last;
        }

        /// <summary>The segment of the renderable, or null.</summary>
        public HoopsSegment SegmentOf(IRenderable ir)
        {
            if (ir == null || ir.GS_ID == 0L)
            {
                return null;
            }
            _segments.TryGetValue(ir.GS_ID, out HoopsSegment s);
            return s;
        }

        /// <summary>The segment under the key, created when missing.</summary>
        private HoopsSegment Segment(long key)
        {
            if (key == 0L)
            {
                return _global;
            }
            if (!_segments.TryGetValue(key, out HoopsSegment s))
            {
                s = new HoopsSegment(key);
                _segments[key] = s;
            }
            return s;
        }

        /// <summary>The segment of the renderable, created when missing.</summary>
        private HoopsSegment Segment(IRenderable ir)
        {
            HoopsSegment s = Segment(ir.GS_ID);
            if (s != _global)
            {
                s.Name = ir.ID;
                IRenderable parent = ir.Parent;
                s.ParentKey = parent != null ? parent.GS_ID : 0L;
            }
            return s;
        }

        /// <summary>Keys of the segment and all segments below it.</summary>
        private List<long> SubTree(long key)
        {
            List<long> keys = new List<long> { key };
            for (int i = 0; i < keys.Count; i++)
            {
                long k = keys[i];
                keys.AddRange(_segments.Values.Where(s => s.ParentKey == k && s.Key != k && !keys.Contains(s.Key)).Select(s => s.Key));
            }
            return keys;
        }

        /// <summary>Adds a primitive to the current segment.</summary>
        private HoopsPrimitive Add(HoopsPrimitive p)
        {
            Current.Primitives.Add(p);
            return p;
        }

        /// <summary>A primitive drawn by the given polylines.</summary>
        private HoopsPrimitive Add(PrimitiveKind kind, Point3[] points, bool closed, params Point3[][] outlines)
        {
            HoopsPrimitive p = new HoopsPrimitive(kind);
            p.Points = points ?? new Point3[0];
            p.Closed = closed;
            p.Outlines.AddRange(outlines);
            return Add(p);
        }

        /// <summary>
        /// Primitives the renderable draws itself, in its own coordinates: those inserted into its segment
        /// and the geometries of its scene node.
        /// </summary>
        public List<HoopsPrimitive> OwnPrimitives(IRenderable ir)
        {
            List<HoopsPrimitive> result = new List<HoopsPrimitive>();
            HoopsSegment s = SegmentOf(ir);
            if (s != null)
            {
                result.AddRange(s.Primitives.Where(p => p.Kind != PrimitiveKind.CuttingPlane));
            }
            if (ir is BaseRenderable_New brn && brn.Node != null)
            {
                foreach (Geometry g in brn.Node.Geometries)
                {
                    HoopsPrimitive p = HoopsGeometryOutlines.FromGeometry(g, brn.Node);
                    if (p != null)
                    {
                        result.Add(p);
                    }
                }
            }
            return result;
        }

        /// <summary>Matrix of the renderable relative to its parent.</summary>
        public Matrix4 LocalMatrix(IRenderable ir)
        {
            if (ir is BaseRenderable_New brn && brn.Node != null)
            {
                return brn.Node.Matrix;
            }
            HoopsSegment s = SegmentOf(ir);
            return s != null ? s.Matrix : Matrix4.Identity;
        }

        /// <summary>Matrices of the renderable and its parents composed.</summary>
        public Matrix4 NetMatrix(IRenderable ir)
        {
            Matrix4 m = Matrix4.Identity;
            for (int depth = 0; ir != null && depth < 1000; depth++)
            {
                m = LocalMatrix(ir) * m;
                ir = ir.Parent;
            }
            return m;
        }

        /// <summary>Drawn points of the renderable and its descendants, transformed by the matrix.</summary>
        private void CollectPoints(IRenderable ir, Matrix4 m, List<Point3> pts, int depth)
        {
            foreach (HoopsPrimitive p in OwnPrimitives(ir))
            {
                foreach (Point3 q in p.DrawnPoints)
                {
                    pts.Add(m * q);
                }
            }
            if (depth > 1000)
            {
                return;
            }
            foreach (IRenderable c in ((IParentOf<IRenderable>)ir).Children)
            {
                CollectPoints(c, m * LocalMatrix(c), pts, depth + 1);
            }
        }

        /// <summary>The drawn points of the renderable and its children, transformed by the matrix.</summary>
        private List<Point3> CollectPoints(IRenderable ir, Matrix4 m)
        {
            List<Point3> pts = new List<Point3>();
            CollectPoints(ir, m, pts, 0);
            return pts;
        }

        /// <summary>Box around the points.</summary>
        private static Box BoxOf(IEnumerable<Point3> pts)
        {
            Box b = Box.Invalid;
            foreach (Point3 p in pts)
            {
                if (p.IsValid())
                {
                    b.Add(p);
                }
            }
            return b;
        }

        /// <summary>Sphere around the points, centred on their box.</summary>
        private static Sphere SphereOf(List<Point3> pts)
        {
            Box b = BoxOf(pts);
            if (!b.IsValid())
            {
                return Sphere.Invalid;
            }
            Point3 c = b.Center;
            float r = 0f;
            foreach (Point3 p in pts)
            {
                if (p.IsValid())
                {
                    r = Math.Max(r, c.Distance(p));
                }
            }
            return new Sphere(c, r);
        }
        #endregion Segments and views

        #region Inserting
        /// <inheritdoc/>
        public override void InsertCircle(Point3 p1, Point3 p2, Point3 p3)
        {
            Add(PrimitiveKind.Circle, new[] { p1, p2, p3 }, true, HoopsShapes.ArcThrough(p1, p2, p3, true));
        }

        /// <inheritdoc/>
        public override void InsertCircle(Point3 p1, float radius, Vector3 normal)
        {
            HoopsPrimitive p = Add(PrimitiveKind.Circle, new[] { p1 }, true, HoopsShapes.Circle(p1, radius, normal));
            p.Radii = new[] { radius };
        }

        /// <inheritdoc/>
        public override void InsertCircle(Point3 center, float radius)
        {
            InsertCircle(center, radius, Vector3.UnitZ);
        }

        /// <inheritdoc/>
        public override void InsertCircularArc(Point3 p1, Point3 p2, Point3 p3)
        {
            Add(PrimitiveKind.Arc, new[] { p1, p2, p3 }, false, HoopsShapes.ArcThrough(p1, p2, p3, false));
        }

        /// <inheritdoc/>
        public override void InsertCircularChord(Point3 p1, Point3 p2, Point3 p3)
        {
            Point3[] arc = HoopsShapes.ArcThrough(p1, p2, p3, false);
            Add(PrimitiveKind.Arc, new[] { p1, p2, p3 }, true, arc.Concat(new[] { arc[0] }).ToArray());
        }

        /// <inheritdoc/>
        public override void InsertCircularWedge(Point3 p1, Point3 p2, Point3 p3)
        {
            Point3[] arc = HoopsShapes.ArcThrough(p1, p2, p3, false);
            HoopsShapes.CircleThrough(p1, p2, p3, out Point3 c, out float r, out Vector3 n);
            Add(PrimitiveKind.Arc, new[] { p1, p2, p3 }, true, new[] { c }.Concat(arc).Concat(new[] { c }).ToArray());
        }

        /// <inheritdoc/>
        public override void InsertCuttingPlane(float a, float b, float c, float d)
        {
            HoopsPrimitive p = new HoopsPrimitive(PrimitiveKind.CuttingPlane);
            p.Radii = new[] { a, b, c, d };
            Add(p);
        }

        /// <inheritdoc/>
        public override void InsertCone(Point3 center, float radius, float height)
        {
            Point3 apex = center + Vector3.UnitZ * height;
            HoopsPrimitive p = Add(PrimitiveKind.Cone, new[] { center, apex }, false, HoopsShapes.Frustum(center, apex, radius, 0f).ToArray());
            p.Radii = new[] { radius, height };
        }

        /// <inheritdoc/>
        public override void InsertCylinder(Point3 p1, Point3 p2, float radius, CAP_MODE cap)
        {
            HoopsPrimitive p = Add(PrimitiveKind.Cylinder, new[] { p1, p2 }, false, HoopsShapes.Frustum(p1, p2, radius, radius).ToArray());
            p.Radii = new[] { radius };
        }

        /// <inheritdoc/>
        public override void InsertEllipse(Point3 c, Point3 major, Point3 minor)
        {
            Add(PrimitiveKind.Ellipse, new[] { c, major, minor }, true,
                HoopsShapes.Ellipse(c, new Vector3(c, major), new Vector3(c, minor), 0, 2 * Math.PI));
        }

        /// <inheritdoc/>
        protected override void InsertEllipticalArc_inner(Point3 c, Point3 major, Point3 minor, float start, float end)
        {
            // Start and end are fractions of the full turn.
            Add(PrimitiveKind.Arc, new[] { c, major, minor }, false,
                HoopsShapes.Ellipse(c, new Vector3(c, major), new Vector3(c, minor), start * 2 * Math.PI, end * 2 * Math.PI));
        }

        /// <inheritdoc/>
        public override void InsertGlyph(string name, sbyte[] data)
        {
            _glyphs[name] = data;
        }

        /// <inheritdoc/>
        public override void InsertGridRectangular(Point3 origin, Point3 ref1, Point3 ref2, int count1, int count2)
        {
            // A count of 0 leaves the grid unbounded that way; the view draws it across the picture.
            Add(PrimitiveKind.Grid, new[] { origin, ref1, ref2 }, false,
                HoopsShapes.RectangularGrid(origin, new Vector3(origin, ref1), new Vector3(origin, ref2), count1, count2).ToArray())
                .Radii = new float[] { count1, count2 };
        }

        /// <inheritdoc/>
        public override void InsertGridRadial(Point3 origin, Point3 ref1, Point3 ref2, int count1, int count2)
        {
            Vector3 a = new Vector3(origin, ref1);
            Add(PrimitiveKind.Grid, new[] { origin, ref1, ref2 }, false,
                HoopsShapes.RadialGrid(origin, a, a.CrossProduct(new Vector3(origin, ref2)), count1, count2).ToArray());
        }

        /// <inheritdoc/>
        public override void InsertImage(string name, Point3 center, FlexColor[,] pixels)
        {
            HoopsPrimitive p = Add(PrimitiveKind.Image, new[] { center }, false, new[] { center });
            p.Text = name;
            p.Radii = pixels == null ? new float[0] : new float[] { pixels.GetLength(0), pixels.GetLength(1) };
        }

        /// <inheritdoc/>
        public override void InsertImage(string name, Point3 center, string filename)
        {
            HoopsPrimitive p = Add(PrimitiveKind.Image, new[] { center }, false, new[] { center });
            p.Text = name;
            _images[name] = File.ReadAllBytes(filename);
        }

        /// <inheritdoc/>
        public override void InsertLabel(string text, Point3 position, Point3 target, FlexFont font,
            FlexColor textColor, FlexColor backgroundColor, FlexColor lineColor, bool drawArrow, bool drawOnTop)
        {
            InsertNote(text, position, target, font);
        }

        /// <inheritdoc/>
        public override void InsertMeasure(string text, Point3 position, Point3 target, FlexFont font,
            FlexColor textColor, FlexColor backgroundColor, FlexColor lineColor, bool drawArrow, bool drawOnTop)
        {
            InsertNote(text, position, target, font);
        }

        /// <summary>A text at the position with a leader line to the target.</summary>
        private void InsertNote(string text, Point3 position, Point3 target, FlexFont font)
        {
            Add(PrimitiveKind.Line, new[] { position, target }, false, new[] { position, target });
            AddText(position, text, font);
        }

        /// <inheritdoc/>
        public override void InsertLine(Point3 a, Point3 b)
        {
            Add(PrimitiveKind.Line, new[] { a, b }, false, new[] { a, b });
        }

        /// <inheritdoc/>
        public override void InsertMarker(Point3 pos)
        {
            Add(PrimitiveKind.Marker, new[] { pos }, false, new[] { pos });
        }

        /// <inheritdoc/>
        public override void InsertMesh(Point3[,] points, TCoord[,] tcoords)
        {
            int rows = points.GetLength(0);
            int cols = points.GetLength(1);
            List<Point3[]> lines = new List<Point3[]>();
            for (int i = 0; i < rows; i++)
            {
                lines.Add(Enumerable.Range(0, cols).Select(j => points[i, j]).ToArray());
            }
            for (int j = 0; j < cols; j++)
            {
                lines.Add(Enumerable.Range(0, rows).Select(i => points[i, j]).ToArray());
            }
            Add(PrimitiveKind.Mesh, points.Cast<Point3>().ToArray(), false, lines.ToArray());
        }

        /// <inheritdoc/>
        public override void InsertNurbsCurve(int degree, Point3[] points, float[] weights, float[] knots, double start, double end)
        {
            // Drawn by its control polygon.
            HoopsPrimitive p = Add(PrimitiveKind.Nurbs, points, false, points);
            // Only the weights are kept, as radii; degree, knots, start and end are ignored,
            // whereas HOOPS itself evaluates the NURBS curve from all of them when it draws it.
            p.Radii = weights ?? new float[0];
        }

        /// <inheritdoc/>
        public override void InsertNurbsSurface(int u_degree, int v_degree, Point3[,] points, float[] weights, float[] u_knots, float[] v_knots)
        {
            // Drawn by its control net.
            InsertMesh(points, null);
            // The control net's mesh is only relabelled as a NURBS primitive; degrees, weights and
            // both knot vectors are ignored, whereas HOOPS itself draws the evaluated NURBS
            // surface.
            Current.Primitives[Current.Primitives.Count - 1].Kind = PrimitiveKind.Nurbs;
        }

        /// <inheritdoc/>
        public override void InsertPolycylinder(Point3[] points, float[] radii, CAP_MODE cap, float quality)
        {
            HoopsPrimitive p = Add(PrimitiveKind.Polycylinder, points, false, points);
            p.Radii = radii ?? new float[0];
        }

        /// <inheritdoc/>
        public override void InsertPolygon(Point3[] points)
        {
            Point3[] closed = points.Length > 0 ? points.Concat(new[] { points[0] }).ToArray() : points;
            Add(PrimitiveKind.Polygon, points, true, closed);
        }

        /// <inheritdoc/>
        public override void InsertPolyline(Point3[] points)
        {
            Add(PrimitiveKind.Polyline, points, false, points);
        }

        /// <inheritdoc/>
        public override void InsertShell(int level, Point3[] points, int[] faces, Vector3[] normals, TCoord[] tcoords)
        {
            HoopsPrimitive p = Add(PrimitiveKind.Shell, points, false, HoopsShapes.ShellEdges(points, faces).ToArray());
            p.Faces = faces ?? new int[0];
            p.Normals = normals;
            p.TexCoords = tcoords;
        }

        /// <inheritdoc/>
        public override void InsertSphere(Point3 center, float radius)
        {
            HoopsPrimitive p = Add(PrimitiveKind.Sphere, new[] { center }, false, HoopsShapes.Sphere(center, radius).ToArray());
            p.Radii = new[] { radius };
        }

        /// <summary>A text primitive at the position.</summary>
        private void AddText(Point3 pos, string text, FlexFont font)
        {
            HoopsPrimitive p = Add(PrimitiveKind.Text, new[] { pos }, false, new[] { pos });
            p.Text = text;
            p.FontSize = font.Size > 0f ? font.Size : FlexFont.DefaultSize;
            p.FontName = string.IsNullOrEmpty(font.FamilyName) ? FlexFont.DefaultFamilyName : font.FamilyName;
        }

        /// <inheritdoc/>
        public override void InsertText(IEnumerable<Point3> poss, IEnumerable<string> texts, FlexFont font, bool zoomable, bool transformable)
        {
            InsertText(poss, texts, font, FlexSpacing.Default, zoomable, transformable);
        }

        /// <inheritdoc/>
        public override void InsertText(IEnumerable<Point3> poss, IEnumerable<string> texts, FlexFont font, FlexSpacing spacing, bool zoomable, bool transformable)
        {
            Current.Font = font;
            foreach (var pt in poss.Zip(texts, (p, t) => new { p, t }))
            {
                AddText(pt.p, pt.t, font);
            }
        }

        /// <inheritdoc/>
        public override void InsertAdjustedText(IEnumerable<Point3> poss, IEnumerable<string> texts, FlexFont font, float rot,
            TxtHLocation hlocation, TxtVLocation vlocation, bool zoomable, bool transformable)
        {
            InsertAdjustedText(poss, texts, font, FlexSpacing.Default, rot, hlocation, vlocation, zoomable, transformable);
        }

        /// <inheritdoc/>
        public override void InsertAdjustedText(IEnumerable<Point3> poss, IEnumerable<string> texts, FlexFont font, FlexSpacing spacing,
            float rot, TxtHLocation hlocation, TxtVLocation vlocation, bool zoomable, bool transformable)
        {
            Current.TextRotation = rot;
            Current.TextHLocation = hlocation;
            Current.TextVLocation = vlocation;
            InsertText(poss, texts, font, spacing, zoomable, transformable);
        }

        /// <inheritdoc/>
        public override void SetFont(FlexFont font, FlexSpacing spacing, bool zoomable, bool tranformable)
        {
            Current.Font = font;
        }

        /// <inheritdoc/>
        public override FlexColor InsertTexture(string imageName)
        {
            _textures[imageName] = null;
            return new FlexColor(FlexColor.White, 1f, imageName, imageName);
        }

        /// <inheritdoc/>
        public override FlexColor InsertTexture(int width, int height, byte[] data)
        {
            string name = "texture_" + _textures.Count + "_" + width + "x" + height;
            _textures[name] = data;
            return new FlexColor(FlexColor.White, 1f, name, name);
        }
        #endregion Inserting

        #region Segment handling
        /// <inheritdoc/>
        public override void OpenSegment(IRenderable sg)
        {
            _open.Push(Segment(sg));
        }

        /// <inheritdoc/>
        public override void CloseSegment()
        {
            if (_open.Count > 0)
            {
                _open.Pop();
            }
        }

        /// <inheritdoc/>
        public override void CopySegment(long old, IRenderable novy)
        {
            if (_segments.TryGetValue(old, out HoopsSegment s))
            {
                Segment(novy).CopyFrom(s);
            }
        }

        /// <inheritdoc/>
        public override SegSelectability SetNativeSelection(IRenderable sg, SegSelectability Selectable)
        {
            HoopsSegment s = Segment(sg);
            s.Selectability = Selectable;
            // An inherited state takes the first explicit state above.
            while (s != null && s.Selectability == SegSelectability.None)
            {
                s = s.ParentKey != 0L && _segments.TryGetValue(s.ParentKey, out HoopsSegment p) ? p : null;
            }
            return s != null ? s.Selectability : SegSelectability.Selectable;
        }

        /// <inheritdoc/>
        public override void MoveRenderableByKey(IRenderable ParentNew, IRenderable what)
        {
            HoopsSegment s = SegmentOf(what);
            if (s != null)
            {
                s.ParentKey = ParentNew != null ? ParentNew.GS_ID : 0L;
            }
        }

        /// <inheritdoc/>
        public override void DeleteGeometry(IRenderable id, bool openseg)
        {
            SegmentOf(id)?.Primitives.Clear();
        }

        /// <inheritdoc/>
        public override void DeleteGeometryByType(IRenderable id, System.Type type)
        {
            if (type == null)
            {
                return;
            }
            // Geometries of the type leave the renderable's scene node.
            if (id is BaseRenderable_New brn && brn.Node != null)
            {
                foreach (Geometry g in brn.Node.Geometries.Where(type.IsInstanceOfType).ToList())
                {
                    brn.Node.Remove(g);
                }
            }
            // Primitives whose kind the type names (a line, polygon, shell, text, ... type) leave the segment.
            HoopsSegment s = SegmentOf(id);
            if (s != null)
            {
                foreach (PrimitiveKind kind in Enum.GetValues(typeof(PrimitiveKind)))
                {
                    if (type.Name.IndexOf(kind.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        s.Primitives.RemoveAll(p => p.Kind == kind);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public override void Delete(IRenderable id)
        {
            if (id == null || id.GS_ID == 0L)
            {
                return;
            }
            foreach (long k in SubTree(id.GS_ID))
            {
                _segments.Remove(k);
            }
        }

        /// <inheritdoc/>
        public override void DeleteChildren(IRenderable id)
        {
            if (id == null || id.GS_ID == 0L)
            {
                return;
            }
            foreach (long k in SubTree(id.GS_ID).Skip(1))
            {
                _segments.Remove(k);
            }
        }

        /// <inheritdoc/>
        public override bool IsEmpty(IRenderable br)
        {
            return OwnPrimitives(br).Count == 0;
        }

        /// <inheritdoc/>
        public override void DeleteShells(IRenderable id)
        {
            SegmentOf(id)?.Primitives.RemoveAll(p => p.Kind == PrimitiveKind.Shell);
        }
        #endregion Segment handling

        #region Attributes
        /// <inheritdoc/>
        public override FlexColor GetColor(GRAPH_TYPE type)
        {
            return Current.GetColor(type);
        }

        /// <inheritdoc/>
        public override void SetColor(GRAPH_TYPE type, FlexColor c)
        {
            SetColor(type, c, true);
        }

        /// <inheritdoc/>
        public override void SetColor(GRAPH_TYPE type, FlexColor c, bool preserveOtherTypes)
        {
            HoopsSegment s = Current;
            if (!preserveOtherTypes)
            {
                s.Colors.Clear();
            }
            if (type == GRAPH_TYPE.ALL || type == GRAPH_TYPE.DEFAULT)
            {
                s.Colors.Clear();
                s.Colors[GRAPH_TYPE.ALL] = c;
                return;
            }
            foreach (GRAPH_TYPE t in new[] { GRAPH_TYPE.LINE, GRAPH_TYPE.FACE, GRAPH_TYPE.EDGE, GRAPH_TYPE.TEXT,
                GRAPH_TYPE.MARKER, GRAPH_TYPE.PERIMETER, GRAPH_TYPE.INTERIOR })
            {
                if ((type & t) != 0)
                {
                    s.Colors[t] = c;
                }
            }
        }

        /// <inheritdoc/>
        public override void SetVisibility(GRAPH_TYPE type, bool visible)
        {
            HoopsSegment s = Current;
            s.Hidden = visible ? s.Hidden & ~type : s.Hidden | type;
        }

        /// <inheritdoc/>
        public override void SetLineWidth(float width, bool zoomable)
        {
            Current.LineWidth = width;
            Current.LineWidthZoomable = zoomable;
        }

        /// <inheritdoc/>
        public override void SetLineWidthPx(int widthPx)
        {
            Current.LineWidth = widthPx;
            Current.LineWidthZoomable = false;
        }

        /// <inheritdoc/>
        public override void SetLinePattern(LPattern pattern, LCap startCap, LCap endCap)
        {
            Current.LinePattern = pattern;
            Current.StartCap = startCap;
            Current.EndCap = endCap;
        }

        /// <inheritdoc/>
        public override void SetEdgeWidth(float width)
        {
            Current.EdgeWidth = width;
        }

        /// <inheritdoc/>
        public override void SetEdgePattern(EPattern pattern)
        {
            Current.EdgePattern = pattern;
        }

        /// <inheritdoc/>
        public override void SetFacePattern(FPattern pattern)
        {
            Current.FacePattern = pattern;
        }

        /// <inheritdoc/>
        public override void SetFaceStyle(FPattern pattern, FlexColor backgroundColor, FlexColor patternColor)
        {
            Current.FacePattern = pattern;
            Current.Colors[GRAPH_TYPE.FACE] = backgroundColor;
            Current.Colors[GRAPH_TYPE.INTERIOR] = patternColor;
        }

        /// <inheritdoc/>
        public override Vector3 GetTextSize(IRenderable br, string text)
        {
            HoopsSegment s = SegmentOf(br) ?? Current;
            using (Font f = s.Font.GetFont())
            {
                return TextUtils.GetTextSize(text, f);
            }
        }

        /// <inheritdoc/>
        public override Vector3 GetTextSize(IRenderable br, string text, float spacing, Font tFont)
        {
            return TextUtils.GetTextSize(text, tFont, false, spacing);
        }

        /// <inheritdoc/>
        public override void SetTextAlignment(TxtHLocation hLocation, TxtVLocation vLocation)
        {
            Current.TextHLocation = hLocation;
            Current.TextVLocation = vLocation;
        }

        /// <inheritdoc/>
        public override void SetTextAlignment(TxtHLocation hLocation, TxtVLocation vLocation, TxtAlignment tAlignment)
        {
            SetTextAlignment(hLocation, vLocation);
        }

        /// <inheritdoc/>
        public override void SetTextPath(IRenderable br, Vector3 dir)
        {
            Segment(br).TextPath = dir;
        }

        /// <inheritdoc/>
        public override void SetTextRotation(IRenderable br, float angle)
        {
            Segment(br).TextRotation = angle;
        }

        /// <inheritdoc/>
        public override void SetMarkerSize(float size)
        {
            Current.MarkerSize = size;
        }

        /// <inheritdoc/>
        public override void SetMarkerSymbol(MSymbol MarkerSymbol)
        {
            Current.MarkerSymbol = MarkerSymbol;
        }

        /// <inheritdoc/>
        public override void SetHSRA(IRenderable br, HSRA algorithm)
        {
            // Hidden surface removal does not apply to flat drawing.
        }

        /// <inheritdoc/>
        public override void SetBackplaneCulling(bool value)
        {
            _backplaneCulling = value;
        }

        /// <inheritdoc/>
        public override void SetOcclusionCulling(bool value)
        {
            _occlusionCulling = value;
        }

        /// <inheritdoc/>
        public override int GetPriority()
        {
            return Current.Priority;
        }

        /// <inheritdoc/>
        public override void SetPriority(int priority)
        {
            Current.Priority = priority;
        }

        /// <inheritdoc/>
        public override Point3[] GetClipRegion()
        {
            return Current.ClipRegion ?? new Point3[0];
        }

        /// <inheritdoc/>
        public override void SetClipRegion(Point3[] points)
        {
            Current.ClipRegion = points;
        }

        /// <inheritdoc/>
        public override void SetNonScalable(IRenderable ir, bool enable)
        {
            Segment(ir).NonScalable = enable;
        }

        /// <inheritdoc/>
        public override void MakeNonScalable(IRenderable ir)
        {
            SetNonScalable(ir, true);
        }
        #endregion Attributes

        #region Queries
        /// <inheritdoc/>
        public override Box GetBoundingBox(IRenderable ir)
        {
            return BoxOf(CollectPoints(ir, NetMatrix(ir)));
        }

        /// <inheritdoc/>
        public override Box GetBoundingBoxLocal(IRenderable ir)
        {
            return BoxOf(CollectPoints(ir, Matrix4.Identity));
        }

        /// <inheritdoc/>
        public override Sphere GetBoundingSphere(IRenderable ir)
        {
            return SphereOf(CollectPoints(ir, NetMatrix(ir)));
        }

        /// <inheritdoc/>
        public override Sphere GetBoundingSphereLocal(IRenderable ir)
        {
            return SphereOf(CollectPoints(ir, Matrix4.Identity));
        }

        /// <inheritdoc/>
        public override Point3[] GetVerticesOfIncludedSegments(IRenderable br)
        {
            return OwnPrimitives(br).SelectMany(p => p.DrawnPoints).ToArray();
        }

        /// <summary>The shell primitives of the renderable's segment.</summary>
        private List<HoopsPrimitive> Shells(IRenderable br)
        {
            HoopsSegment s = SegmentOf(br);
            return s == null ? new List<HoopsPrimitive>() : s.Primitives.Where(p => p.Kind == PrimitiveKind.Shell && p.Faces.Length > 0).ToList();
        }

        /// <summary>The part [index, index + count) of the items; count -1 takes the rest.</summary>
        private static T[] Range<T>(List<T> items, int index, int count)
        {
            index = Math.Max(0, Math.Min(index, items.Count));
            int n = count < 0 ? items.Count - index : Math.Min(count, items.Count - index);
            return items.GetRange(index, n).ToArray();
        }

        /// <inheritdoc/>
        public override Point3[] GetShellPoints(IRenderable br, int index, int count)
        {
            return Range(Shells(br).SelectMany(p => p.Points).ToList(), index, count);
        }

        /// <inheritdoc/>
        public override int[] GetShellFaces(IRenderable br, int index, int count)
        {
            // The face lists of all shells, their indices shifted to the joined point list.
            List<int> faces = new List<int>();
            int offset = 0;
            foreach (HoopsPrimitive p in Shells(br))
            {
                int i = 0;
                while (i < p.Faces.Length)
                {
                    int n = Math.Abs(p.Faces[i]);
                    faces.Add(p.Faces[i]);
                    for (int k = 1; k <= n && i + k < p.Faces.Length; k++)
                    {
                        faces.Add(p.Faces[i + k] + offset);
                    }
                    i += n + 1;
                }
                offset += p.Points.Length;
            }
            return Range(faces, index, count);
        }

        /// <inheritdoc/>
        public override Vector3[] GetShellNormals(IRenderable br, int index, int count)
        {
            return Range(Shells(br).Where(p => p.Normals != null).SelectMany(p => p.Normals).ToList(), index, count);
        }

        /// <inheritdoc/>
        public override TCoord[] GetShellTexCoords(IRenderable br, int index, int count)
        {
            return Range(Shells(br).Where(p => p.TexCoords != null).SelectMany(p => p.TexCoords).ToList(), index, count);
        }

        /// <inheritdoc/>
        public override StructureInfo GetStructure(IRenderable ir)
        {
            long key = ir.GS_ID;
            HoopsSegment s = SegmentOf(ir);
            StructureInfo si = new StructureInfo(key, s != null ? s.Name : ir.ID, null);
            FillStructure(si, 0);
            return si;
        }

        /// <summary>Adds the sub segments of the structure's segment, recursively.</summary>
        private void FillStructure(StructureInfo si, int depth)
        {
            if (depth > 1000)
            {
                return;
            }
            foreach (HoopsSegment c in _segments.Values.Where(x => x.ParentKey == si.Key && x.Key != si.Key).OrderBy(x => x.Key))
            {
                StructureInfo ci = new StructureInfo(c.Key, c.Name, null);
                si.Children.Add(ci);
                FillStructure(ci, depth + 1);
            }
        }

        /// <inheritdoc/>
        protected override string GetStructureUserOption_Name(long key)
        {
            return _segments.TryGetValue(key, out HoopsSegment s) ? s.Name : null;
        }

        /// <inheritdoc/>
        protected override bool GetStructureUserOption_TransferSelection(long key)
        {
            return Contains(key) && this[key].TransferSelection;
        }

        /// <inheritdoc/>
        protected override bool GetStructureUserOption_TreeNodeVisible(long key)
        {
            return !Contains(key) || this[key].TreeNodeVisible;
        }

        /// <inheritdoc/>
        protected override bool GetStructureUserOption_IgnoreNode(long key)
        {
            return Contains(key) && this[key].IgnoreNode;
        }

        /// <inheritdoc/>
        protected override FlexColor GetStructureUserOption_NetFaceColor(long key)
        {
            // The face colour set on the segment or the nearest segment above it.
            for (int depth = 0; depth < 1000 && _segments.TryGetValue(key, out HoopsSegment s); depth++)
            {
                FlexColor c = s.GetColor(GRAPH_TYPE.FACE);
                if (c.IsValid())
                {
                    return c;
                }
                key = s.ParentKey;
            }
            return FlexColor.Invalid;
        }

        /// <inheritdoc/>
        protected override bool HasGeometry(long key)
        {
            return _segments.TryGetValue(key, out HoopsSegment s) && s.Primitives.Count > 0;
        }

        /// <inheritdoc/>
        public override byte[] GetImageData(IRenderable br)
        {
            return br.Name != null && _images.TryGetValue(br.Name, out byte[] data) ? data : null;
        }

        /// <inheritdoc/>
        public override void SetImageData(IRenderable br, string name, byte[] data)
        {
            _images[name] = data;
        }

        /// <inheritdoc/>
        public override int GetImageWidth(IRenderable br)
        {
            return ImageSize(br).Width;
        }

        /// <inheritdoc/>
        public override int GetImageHeight(IRenderable br)
        {
            return ImageSize(br).Height;
        }

        /// <summary>Pixel size of the image renderable's picture; empty when it has none.</summary>
        private Size ImageSize(IRenderable br)
        {
            byte[] data = GetImageData(br);
            if (data == null)
            {
                return Size.Empty;
            }
            using (System.Drawing.Image picture = System.Drawing.Image.FromStream(new MemoryStream(data)))
            {
                return picture.Size;
            }
        }
        #endregion Queries

        #region Tesselation
        /// <inheritdoc/>
        public override int[] Triangulate(Point3[] points, int[] faces)
        {
            // Each face (count, indices) becomes a fan of triangles; holes (negative counts) are skipped.
            List<int> tris = new List<int>();
            int i = 0;
            while (faces != null && i < faces.Length)
            {
                int n = faces[i];
                int m = Math.Abs(n);
                if (n > 2 && i + n < faces.Length)
                {
                    for (int k = 1; k < n - 1; k++)
                    {
                        tris.Add(faces[i + 1]);
                        tris.Add(faces[i + 1 + k]);
                        tris.Add(faces[i + 2 + k]);
                    }
                }
                i += m + 1;
            }
            return tris.ToArray();
        }

        /// <inheritdoc/>
        public override void Tesselate(IRenderable br, bool remove)
        {
            HoopsSegment s = SegmentOf(br);
            if (s == null || s.Tesselated)
            {
                return;
            }
            List<HoopsPrimitive> shells = new List<HoopsPrimitive>();
            foreach (HoopsPrimitive p in s.Primitives.Where(x => x.Kind != PrimitiveKind.Shell))
            {
                // Closed outlines become one face each.
                foreach (Point3[] o in p.Outlines.Where(o => o.Length > 3 && o[0] == o[o.Length - 1]))
                {
                    Point3[] pts = o.Take(o.Length - 1).ToArray();
                    HoopsPrimitive shell = new HoopsPrimitive(PrimitiveKind.Shell);
                    shell.Points = pts;
                    shell.Faces = new[] { pts.Length }.Concat(Enumerable.Range(0, pts.Length)).ToArray();
                    shell.Outlines.Add(o);
                    shells.Add(shell);
                }
            }
            if (remove)
            {
                s.Primitives.RemoveAll(x => x.Kind != PrimitiveKind.Shell);
            }
            s.Primitives.AddRange(shells);
            s.Tesselated = true;
        }

        /// <inheritdoc/>
        public override void Tesselate(float quality)
        {
            _quality = quality;
        }

        /// <inheritdoc/>
        public override void GenerateLOD(IRenderable ir, int numOfLODLevels, float reductionRatio)
        {
            // Flat drawing shows the full detail only.
        }
        #endregion Tesselation

        #region Scene node queries
        /// <inheritdoc/>
        public Box GetBoundingBoxLocal(SceneNode node)
        {
            return GetBoundingBoxLocal(node.Renderable);
        }

        /// <inheritdoc/>
        public Box GetBoundingBox(SceneNode n)
        {
            return GetBoundingBox(n.Renderable);
        }

        /// <inheritdoc/>
        public Sphere GetBoundingSphere(SceneNode n)
        {
            return GetBoundingSphere(n.Renderable);
        }

        /// <summary>The points of the geometry's primitive and its face list; null when it draws nothing.</summary>
        public void GetShellVertices(Geometry g, out Point3List vertices, out List<int> indices)
        {
            HoopsPrimitive p = HoopsGeometryOutlines.FromGeometry(g);
            vertices = p != null ? new Point3List(p.Points) : null;
            indices = p != null ? p.Faces.ToList() : null;
        }

        /// <summary>
        /// Nodes of the control's scene whose geometries' box overlaps the box of the geometry placed at the node;
        /// no collision paths are computed.
        /// </summary>
        public IEnumerable<SceneNode> GetCollidingGeometries(IGraphicsControl grControl, SceneNode node, Geometry g, out Dictionary<SceneNode, Point3ListList> collisionPaths)
        {
            collisionPaths = new Dictionary<SceneNode, Point3ListList>();
            Box own = GeometryBox(new[] { g }, node.NetMatrix);
            List<SceneNode> mine = node.AllSubNodesWithThis().ToList();
            return ((BaseRenderable_New)grControl.Scene).Node.AllSubNodes()
                .Where(n => !mine.Contains(n) && Overlap(own, GeometryBox(n.Geometries, n.NetMatrix))).ToList();
        }

        /// <summary>Box around the drawn points of the geometries, transformed by the matrix.</summary>
        private static Box GeometryBox(IEnumerable<Geometry> geometries, Matrix4 m)
        {
            return BoxOf(geometries.Select(HoopsGeometryOutlines.FromGeometry).Where(p => p != null).SelectMany(p => p.DrawnPoints).Select(q => m * q));
        }

        /// <summary>Whether the two valid boxes overlap.</summary>
        private static bool Overlap(Box a, Box b)
        {
            return a.IsValid() && b.IsValid() && a.min.x <= b.max.x && b.min.x <= a.max.x
                && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
        }

        /// <summary>Draws the renderable as its control shows it, into the paper less its margins.</summary>
        public void Print(IRenderable rnd, System.Drawing.Graphics graphics, IGraphicsControl graphicsControl, CameraBase cam, MarginsF margins, SizeF paperSize, bool print3d)
        {
            Size size = new Size((int)(paperSize.Width - margins.Left - margins.Right), (int)(paperSize.Height - margins.Top - margins.Bottom));
            using (System.Drawing.Image image = graphicsControl.GetPreviewImage(size, cam, rnd))
            {
                graphics.DrawImage(image, margins.Left, margins.Top, size.Width, size.Height);
            }
        }
        #endregion Scene node queries

        #region Serialization
        /// <inheritdoc/>
        public override void Serialize(IRenderable ir, Stream s)
        {
            HoopsSegment seg = SegmentOf(ir) ?? new HoopsSegment(ir.GS_ID);
            BinaryWriter w = new BinaryWriter(s);
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    w.Write(seg.Matrix[i, j]);
                }
            }
            w.Write(seg.Primitives.Count);
            foreach (HoopsPrimitive p in seg.Primitives)
            {
                w.Write((int)p.Kind);
                WritePoints(w, p.Points);
                w.Write(p.Radii.Length);
                foreach (float r in p.Radii)
                {
                    w.Write(r);
                }
                w.Write(p.Text ?? string.Empty);
                w.Write(p.Faces.Length);
                foreach (int f in p.Faces)
                {
                    w.Write(f);
                }
                w.Write(p.Closed);
                w.Write(p.FontSize);
                w.Write(p.FontName ?? string.Empty);
                w.Write(p.Outlines.Count);
                foreach (Point3[] o in p.Outlines)
                {
                    WritePoints(w, o);
                }
            }
            w.Flush();
        }

        /// <inheritdoc/>
        public override void Deserialize(IRenderable ir, Stream s)
        {
            HoopsSegment seg = Segment(ir);
            BinaryReader r = new BinaryReader(s);
            Matrix4 m = Matrix4.Identity;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    m[i, j] = r.ReadSingle();
                }
            }
            seg.Matrix = m;
            seg.Primitives.Clear();
            int count = r.ReadInt32();
            for (int k = 0; k < count; k++)
            {
                HoopsPrimitive p = new HoopsPrimitive((PrimitiveKind)r.ReadInt32());
                p.Points = ReadPoints(r);
                p.Radii = new float[r.ReadInt32()];
                for (int i = 0; i < p.Radii.Length; i++)
                {
                    p.Radii[i] = r.ReadSingle();
                }
                p.Text = r.ReadString();
                p.Faces = new int[r.ReadInt32()];
                for (int i = 0; i < p.Faces.Length; i++)
                {
                    p.Faces[i] = r.ReadInt32();
                }
                p.Closed = r.ReadBoolean();
                p.FontSize = r.ReadSingle();
                p.FontName = r.ReadString();
                int outlines = r.ReadInt32();
                for (int i = 0; i < outlines; i++)
                {
                    p.Outlines.Add(ReadPoints(r));
                }
                seg.Primitives.Add(p);
            }
        }

        /// <summary>Writes a point count and the points.</summary>
        private static void WritePoints(BinaryWriter w, Point3[] pts)
        {
            w.Write(pts.Length);
            foreach (Point3 p in pts)
            {
                w.Write(p.x);
                w.Write(p.y);
                w.Write(p.z);
            }
        }

        /// <summary>Reads points written by <see cref="WritePoints"/>.</summary>
        private static Point3[] ReadPoints(BinaryReader r)
        {
            Point3[] pts = new Point3[r.ReadInt32()];
            for (int i = 0; i < pts.Length; i++)
            {
                pts[i] = new Point3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            }
            return pts;
        }

        /// <inheritdoc/>
        public override int BeginSerialize(IRenderable ir)
        {
            MemoryStream ms = new MemoryStream();
            Serialize(ir, ms);
            ms.Position = 0;
            _serial[ir.GS_ID] = ms;
            return (int)ms.Length;
        }

        /// <inheritdoc/>
        public override int Serialize(IRenderable ir, byte[] bytes)
        {
            return _serial.TryGetValue(ir.GS_ID, out MemoryStream ms) ? ms.Read(bytes, 0, bytes.Length) : 0;
        }

        /// <inheritdoc/>
        public override void EndSerialize(IRenderable ir)
        {
            _serial.Remove(ir.GS_ID);
        }

        /// <inheritdoc/>
        public override bool BeginDeserialize(IRenderable ir, int size)
        {
            _serial[ir.GS_ID] = new MemoryStream(Math.Max(0, size));
            return size > 0;
        }

        /// <inheritdoc/>
        public override void Deserialize(IRenderable ir, byte[] bytes, int count)
        {
            if (_serial.TryGetValue(ir.GS_ID, out MemoryStream ms))
            {
                ms.Write(bytes, 0, count);
            }
        }

        /// <inheritdoc/>
        public override void EndDeserialize(IRenderable ir)
        {
            if (_serial.TryGetValue(ir.GS_ID, out MemoryStream ms))
            {
                _serial.Remove(ir.GS_ID);
                if (ms.Length > 0)
                {
                    ms.Position = 0;
                    Deserialize(ir, ms);
                }
            }
        }
        #endregion Serialization

        #region Matrices
        /// <inheritdoc/>
        public override Matrix4 GetMatrix(IRenderable ir)
        {
            return LocalMatrix(ir);
        }

        /// <inheritdoc/>
        public override Matrix4 GetNetMatrix(IRenderable ir)
        {
            return NetMatrix(ir);
        }

        /// <inheritdoc/>
        public override void SetMatrix(IRenderable ir, Matrix4 m)
        {
            Segment(ir).Matrix = m;
        }

        /// <inheritdoc/>
        public override void TransformMatrix(IRenderable ir, Matrix4 m)
        {
            // The transformation applies after the matrix already set.
            HoopsSegment s = Segment(ir);
            s.Matrix = m * s.Matrix;
        }

        /// <inheritdoc/>
        public override void TransformGeometry(IRenderable ir, Matrix4 m)
        {
            HoopsSegment s = SegmentOf(ir);
            if (s == null)
            {
                return;
            }
            for (int i = 0; i < s.Primitives.Count; i++)
            {
                s.Primitives[i] = s.Primitives[i].Transformed(m);
            }
        }

        /// <inheritdoc/>
        public override void TransformTexture(IRenderable ir, Matrix4 m)
        {
            // No textures are drawn.
        }

        /// <inheritdoc/>
        public override Plane TransformPlane(Plane plane, Matrix4 m)
        {
            return m * plane;
        }
        #endregion Matrices

        #region Conversions
        /// <inheritdoc/>
        public override Point3 PixelToWorld(IRenderable ir, Point3 point)
        {
            HoopsGraphicsControl c = ControlOf(ir);
            return c != null ? c.PixelToWorld(point) : Point3.Invalid;
        }

        /// <inheritdoc/>
        public override Point3 PixelToWorld(IRenderable ir, Point3 point, Plane clipPlane)
        {
            HoopsGraphicsControl c = ControlOf(ir);
            return c != null ? c.PixelToWorld(point, clipPlane) : Point3.Invalid;
        }

        /// <inheritdoc/>
        public override Point3 PixelToWorld(IRenderable ir, Point3 point, Ray clipRay)
        {
            HoopsGraphicsControl c = ControlOf(ir);
            return c != null ? c.PixelToWorld(point, clipRay) : Point3.Invalid;
        }

        /// <inheritdoc/>
        public override Point3 WindowToPixel(IRenderable ir, Point3 point)
        {
            HoopsGraphicsControl c = ControlOf(ir);
            return c != null ? c.WindowToPixel(point) : Point3.Invalid;
        }

        /// <inheritdoc/>
        public override Point3 WindowToWorld(IRenderable ir, Point3 point)
        {
            HoopsGraphicsControl c = ControlOf(ir);
            return c != null ? c.WindowToWorld(point) : Point3.Invalid;
        }

        /// <inheritdoc/>
        public override Point3 WorldToPixel(IRenderable ir, Point3 point)
        {
            HoopsGraphicsControl c = ControlOf(ir);
            return c != null ? c.WorldToPixel(point) : Point3.Invalid;
        }

        /// <inheritdoc/>
        public override Point3 WorldToWindow(IRenderable ir, Point3 point)
        {
            HoopsGraphicsControl c = ControlOf(ir);
            return c != null ? c.WorldToWindow(point) : Point3.Invalid;
        }
        #endregion Conversions
    }
}
