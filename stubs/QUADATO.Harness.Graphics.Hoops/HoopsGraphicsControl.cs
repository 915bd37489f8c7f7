// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using Point = System.Drawing.Point;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// Graphics control of the stand-in renderer: paints the segments and scene nodes flat with System.Drawing
    /// through an orthographic camera, and picks renderables by their drawn points.
    /// </summary>
    public class HoopsGraphicsControl : EmptyGraphicsControl, IGraphicsControlForImport3DPreview
    {
        /// <summary>Pick distance in pixels.</summary>
        private const float PickTolerance = 6f;

        /// <summary>Kind of view the control shows.</summary>
        private readonly GRAPHIC_CONTROL_TYPE _type;

        /// <summary>Scene nodes painted in the selection-set colour.</summary>
        private readonly HashSet<SceneNode> _selected = new HashSet<SceneNode>();

        /// <summary>Scene nodes painted in the highlight-set colour.</summary>
        private readonly HashSet<SceneNode> _highlighted = new HashSet<SceneNode>();

        /// <summary>One primitive to draw, in world coordinates, with its colours.</summary>
        private class DrawItem
        {
            public IRenderable Renderable;
            public HoopsPrimitive Primitive;
            public Color LineColor;
            public Color FaceColor;
            public float LineWidth;
            public LPattern Pattern;
            public int Priority;
        }

        /// <summary>Creates a control showing the given kind of view.</summary>
        public HoopsGraphicsControl(GRAPHIC_CONTROL_TYPE type)
        {
            _type = type;
            InitNodeManager();
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
            // The control's own context for the styles and geometries of its scene.
            if (LoadingContext == null)
            {
                LoadingContext = new LoadingContext("hoops_" + type);
            }
            CreateCamera();
            HoopsGraphicsLibrary.AddControl(this);
            foreach (IRenderable root in RootRenderables.Where(r => !r.Attached))
            {
                root.Register();
            }
        }

        /// <summary>The stand-in library.</summary>
        private static HoopsGraphicsLibrary Lib => (HoopsGraphicsLibrary)GraphicsLibrary.Instance;

        /// <summary>Renderables of the control's root nodes.</summary>
        internal List<IRenderable> RootRenderables
        {
            get
            {
                return new[] { _sceneNode, _constructionNode, _keyPointsNode, _metaGeometriesNode, _manipulatorsNode,
                    _environmentObjectsNode, _topMostNode, _windowSpaceNode, _windowSpaceUniformNode }
                    .Where(n => n != null).Select(n => (IRenderable)n.Renderable).ToList();
            }
        }

        /// <summary>Projection of the control's camera into its client area.</summary>
        private HoopsProjection View => new HoopsProjection(_camera, ClientSize.Width, ClientSize.Height);

        #region Camera
        /// <summary>Creates the camera: looking down the z axis for 2D views, from the front right top for 3D views.</summary>
        protected override void CreateCamera()
        {
            if (_camera != null)
            {
                return;
            }
            bool flat = _type == GRAPHIC_CONTROL_TYPE.Type_2D_Lib || _type == GRAPHIC_CONTROL_TYPE.Type_2D_Nail
                || _type == GRAPHIC_CONTROL_TYPE.Type_2D_CableDrawing;
            _camera = new Camera(this)
            {
                Target = Point3.Zero,
                Position = flat ? new Point3(0f, 0f, 10f) : new Point3(10f, -10f, 10f),
                Up = flat ? Vector3.UnitY : Vector3.UnitZ,
                Width = 10f,
                Height = 10f
            };
        }

        /// <summary>Sets the camera to show the whole box, keeping its viewing direction.</summary>
        private static void FitCamera(CameraBase cam, Box bb)
        {
            if (!bb.IsValid())
            {
                return;
            }
            HoopsProjection axes = new HoopsProjection(cam, 1, 1);
            Point3 c = bb.Center;
            float u = 0f, v = 0f;
            foreach (Point3 p in bb.GetCorners())
            {
                Vector3 d = new Vector3(c, p);
                u = Math.Max(u, Math.Abs(d.DotProduct(axes.Right)));
                v = Math.Max(v, Math.Abs(d.DotProduct(axes.Up)));
            }
            float w = 2.2f * u;
            float h = 2.2f * v;
            if (w < 1e-6f && h < 1e-6f)
            {
                w = h = 1f;
            }
            else if (w < 1e-6f)
            {
                w = h;
            }
            else if (h < 1e-6f)
            {
                h = w;
            }
            float dist = Math.Max(1f, (bb.max - bb.min).Length) * 2f;
            cam.Target = c;
            cam.Position = c - axes.Direction * dist;
            cam.Up = axes.Up;
            cam.Width = w;
            cam.Height = h;
        }

        /// <inheritdoc/>
        protected override void DoFit(SceneNode node)
        {
            SceneNode n = node ?? _sceneNode;
            if (n != null)
            {
                DoFit(n.Renderable);
            }
        }

        /// <inheritdoc/>
        protected override void DoFit(IRenderable br)
        {
            if (br != null)
            {
                DoFit(Lib.GetBoundingBox(br));
            }
        }

        /// <inheritdoc/>
        protected override void DoFit(Box bb)
        {
            FitCamera(_camera, bb);
            Invalidate();
        }

        /// <inheritdoc/>
        protected override void DoFit(Rect win)
        {
            // The window rectangle (-1..1) becomes the whole view.
            HoopsProjection view = View;
            Point3 a = view.PixelToWorld(view.WindowToPixel(new Point3(win.Left, win.Top, 0f)));
            Point3 b = view.PixelToWorld(view.WindowToPixel(new Point3(win.Right, win.Bottom, 0f)));
            Vector3 shift = new Vector3(_camera.Target, new Point3((a.x + b.x) / 2f, (a.y + b.y) / 2f, (a.z + b.z) / 2f));
            float fx = Math.Abs(win.Right - win.Left) / 2f;
            float fy = Math.Abs(win.Top - win.Bottom) / 2f;
            if (fx < 1e-6f || fy < 1e-6f)
            {
                return;
            }
            // The world size the client area shows now.
            float w = Math.Max(1, ClientSize.Width) / view.Scale;
            float h = Math.Max(1, ClientSize.Height) / view.Scale;
            _camera.Target = _camera.Target + shift;
            _camera.Position = _camera.Position + shift;
            _camera.Width = w * fx;
            _camera.Height = h * fy;
            Invalidate();
        }

        /// <inheritdoc/>
        public override CameraBase GetFittedCamera(IRenderable rnd, CameraBase cam)
        {
            CameraBase source = cam ?? _camera;
            Camera fitted = new Camera(this)
            {
                Position = source.Position,
                Target = source.Target,
                Up = source.Up,
                Width = source.Width,
                Height = source.Height
            };
            FitCamera(fitted, Lib.GetBoundingBox(rnd ?? Scene));
            return fitted;
        }

        /// <inheritdoc/>
        protected override void DoZoomToPoint(int delta, Point point)
        {
            // As Camera.Zoom: out for a positive delta, in otherwise; the world point under the mouse stays in place.
            Point3 w = View.PixelToWorld(new Point3(point.X, point.Y, 0f));
            float f = delta > 0 ? _camera.ZoomRatio : 1f / _camera.ZoomRatio;
            Vector3 shift = new Vector3(_camera.Target, w + new Vector3(w, _camera.Target) * f);
            _camera.Target = _camera.Target + shift;
            _camera.Position = _camera.Position + shift;
            _camera.Width *= f;
            _camera.Height *= f;
            Invalidate();
        }
        #endregion Camera

        #region Conversions
        /// <inheritdoc/>
        public override Point3 PixelToWorld(Point3 point) => View.PixelToWorld(point);

        /// <inheritdoc/>
        public override Point3 PixelToWorld(Point3 point, Plane clipPlane) => View.PixelToWorld(point, clipPlane);

        /// <inheritdoc/>
        public override Point3 PixelToWorld(Point3 point, Ray clipRay) => View.PixelToWorld(point, clipRay);

        /// <inheritdoc/>
        public override Point3 PixelToWindow(Point3 point) => View.PixelToWindow(point);

        /// <inheritdoc/>
        public override Point3 WindowToPixel(Point3 point) => View.WindowToPixel(point);

        /// <inheritdoc/>
        public override Point3 WindowToWorld(Point3 point) => View.PixelToWorld(View.WindowToPixel(point));

        /// <inheritdoc/>
        public override Point3 WorldToPixel(Point3 point) => View.WorldToPixel(point);

        /// <inheritdoc/>
        public override Point3 WorldToWindow(Point3 point) => View.PixelToWindow(View.WorldToPixel(point));

        /// <inheritdoc/>
        public override double GetWindowAspectRatio()
        {
            return ClientSize.Height > 0 ? (double)ClientSize.Width / ClientSize.Height : 1.0;
        }
        #endregion Conversions

        #region Drawing
        /// <summary>
        /// The primitives of the visible renderables under the roots (all roots when null), in world coordinates, by priority.
        /// </summary>
        private List<DrawItem> Collect(IEnumerable<IRenderable> roots)
        {
            List<DrawItem> items = new List<DrawItem>();
            foreach (IRenderable r in roots ?? RootRenderables)
            {
                Matrix4 parentNet = r.Parent != null ? Lib.NetMatrix(r.Parent) : Matrix4.Identity;
                Collect(r, parentNet, items, 0);
            }
            return items.OrderBy(i => i.Priority).ToList();
        }

        /// <summary>Adds the primitives of the renderable and its visible descendants.</summary>
        private void Collect(IRenderable r, Matrix4 parentNet, List<DrawItem> items, int depth)
        {
            if (r == null || !r.Visible || depth > 1000)
            {
                return;
            }
            HoopsGraphicsLibrary lib = Lib;
            HoopsSegment seg = lib.SegmentOf(r);
            if (seg != null && seg.Hidden == GRAPH_TYPE.ALL)
            {
                return;
            }
            Matrix4 net = parentNet * lib.LocalMatrix(r);
            Color own = r.Color.IsValid() ? Opaque(r.Color) : ForeColor;
            FlexColor mark = MarkColor(r);
            foreach (HoopsPrimitive p in lib.OwnPrimitives(r))
            {
                GRAPH_TYPE type = TypeOf(p);
                if (seg != null && !seg.IsVisible(type))
                {
                    continue;
                }
                FlexColor line = mark.IsValid() ? mark : seg != null ? seg.GetColor(p.Kind == PrimitiveKind.Text ? GRAPH_TYPE.TEXT : GRAPH_TYPE.LINE) : FlexColor.Invalid;
                FlexColor face = mark.IsValid() ? mark : seg != null ? seg.GetColor(GRAPH_TYPE.FACE) : FlexColor.Invalid;
                items.Add(new DrawItem
                {
                    Renderable = r,
                    Primitive = p.Transformed(net),
                    LineColor = line.IsValid() ? Opaque(line) : own,
                    FaceColor = face.IsValid() ? Opaque(face) : own,
                    LineWidth = seg != null ? Math.Max(1f, seg.LineWidth) : 1f,
                    Pattern = seg != null ? seg.LinePattern : LPattern.Solid,
                    Priority = seg != null ? seg.Priority : r.RenderPriority
                });
            }
            foreach (IRenderable c in ((IParentOf<IRenderable>)r).Children)
            {
                Collect(c, net, items, depth + 1);
            }
        }

        /// <summary>
        /// The highlight or selection colour of the renderable or of its nearest marked parent (a 3D one by its marked
        /// node, a 2D one by the sets); invalid when none is marked.
        /// </summary>
        private FlexColor MarkColor(IRenderable r)
        {
            for (int depth = 0; r != null && depth < 1000; depth++, r = r.Parent)
            {
                SceneNode n = (r as BaseRenderable_New)?.Node;
                if (n != null ? _highlighted.Contains(n) : HighLightSet.Selected(r))
                {
                    return _hlColor;
                }
                if (n != null ? _selected.Contains(n) : SelectSet.Selected(r))
                {
                    return _ssColor;
                }
            }
            return FlexColor.Invalid;
        }

        /// <summary>
        /// The colour without transparency (drawing is flat and opaque), inverted when it would not show on the background.
        /// </summary>
        private Color Opaque(FlexColor c)
        {
            FlexColor shown = c.CreateInvertedIfRequired(BackColor);
            return Color.FromArgb(255, shown.R255(), shown.G255(), shown.B255());
        }

        /// <summary>The graphics type a primitive is drawn as.</summary>
        private static GRAPH_TYPE TypeOf(HoopsPrimitive p)
        {
            switch (p.Kind)
            {
                case PrimitiveKind.Text:
                    return GRAPH_TYPE.TEXT;
                case PrimitiveKind.Marker:
                    return GRAPH_TYPE.MARKER;
                case PrimitiveKind.Polygon:
                case PrimitiveKind.Shell:
                case PrimitiveKind.Mesh:
                case PrimitiveKind.Sphere:
                case PrimitiveKind.Cylinder:
                case PrimitiveKind.Cone:
                    return GRAPH_TYPE.FACE;
                default:
                    return GRAPH_TYPE.LINE;
            }
        }

        /// <summary>A pixel point for drawing.</summary>
        private static PointF ToPixel(HoopsProjection view, Point3 p)
        {
            Point3 px = view.WorldToPixel(p);
            return new PointF(Clamp(px.x), Clamp(px.y));
        }

        /// <summary>Keeps a coordinate in the range System.Drawing accepts.</summary>
        private static float Clamp(float v)
        {
            return float.IsNaN(v) ? 0f : Math.Max(-1e6f, Math.Min(1e6f, v));
        }

        /// <summary>Paints the renderables under the roots (all roots when null) through the projection.</summary>
        private void PaintScene(System.Drawing.Graphics g, HoopsProjection view, IEnumerable<IRenderable> roots)
        {
            g.SmoothingMode = SmoothingMode.None;
            foreach (DrawItem item in Collect(roots))
            {
                HoopsPrimitive p = item.Primitive;
                using (Pen pen = new Pen(item.LineColor, item.LineWidth))
                using (Brush brush = new SolidBrush(item.FaceColor))
                {
                    pen.DashStyle = DashOf(item.Pattern);
                    if (p.Kind == PrimitiveKind.Text)
                    {
                        PointF at = ToPixel(view, p.Points[0]);
                        using (Font font = new Font(p.FontName ?? FlexFont.DefaultFamilyName, p.FontSize > 0f ? p.FontSize : FlexFont.DefaultSize))
                        using (Brush textBrush = new SolidBrush(item.LineColor))
                        using (StringFormat centred = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                        {
                            // Text is centred on its position, the renderer's default alignment.
                            g.DrawString(p.Text ?? string.Empty, font, textBrush, at, centred);
                        }
                        continue;
                    }
                    foreach (Point3[] outline in p.Kind == PrimitiveKind.Grid && p.Radii.Contains(0f) ? UnboundedGrid(g, view, p) : p.Outlines)
                    {
                        PointF[] pts = outline.Where(q => q.IsValid()).Select(q => ToPixel(view, q)).ToArray();
                        if (pts.Length == 1)
                        {
                            g.DrawLine(pen, pts[0].X - 3f, pts[0].Y - 3f, pts[0].X + 3f, pts[0].Y + 3f);
                            g.DrawLine(pen, pts[0].X - 3f, pts[0].Y + 3f, pts[0].X + 3f, pts[0].Y - 3f);
                        }
                        else if (pts.Length > 2 && p.Closed)
                        {
                            g.FillPolygon(brush, pts);
                            g.DrawPolygon(pen, pts);
                        }
                        else if (pts.Length > 1)
                        {
                            g.DrawLines(pen, pts);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lines of a rectangular grid (origin and the ends of its two cell sides, counts as radii) that is unbounded
        /// where its count is 0, across the picture; none when its cells would be less than two pixels wide.
        /// </summary>
        private static List<Point3[]> UnboundedGrid(System.Drawing.Graphics g, HoopsProjection view, HoopsPrimitive p)
        {
            Point3 o = p.Points[0];
            Vector3 a = new Vector3(o, p.Points[1]), b = new Vector3(o, p.Points[2]), n = a.CrossProduct(b);
            RectangleF area = g.VisibleClipBounds;
            // The picture's corners on the grid's plane, in cell sides: d = s * a + t * b.
            List<Vector3> corners = new[] { new Point3(area.Left, area.Top, 0f), new Point3(area.Right, area.Top, 0f),
                new Point3(area.Left, area.Bottom, 0f), new Point3(area.Right, area.Bottom, 0f) }
                .Select(px => new Vector3(o, view.PixelToWorld(px, new Plane(o, n)))).ToList();
            float nn = n.DotProduct(n);
            List<float> s = corners.Select(d => d.CrossProduct(b).DotProduct(n) / nn).ToList();
            List<float> t = corners.Select(d => a.CrossProduct(d).DotProduct(n) / nn).ToList();
            int i0 = p.Radii[0] > 0f ? 0 : (int)Math.Floor(s.Min()), i1 = p.Radii[0] > 0f ? (int)p.Radii[0] : (int)Math.Ceiling(s.Max());
            int j0 = p.Radii[1] > 0f ? 0 : (int)Math.Floor(t.Min()), j1 = p.Radii[1] > 0f ? (int)p.Radii[1] : (int)Math.Ceiling(t.Max());
            if (nn < 1e-20f || s.Concat(t).Any(v => float.IsNaN(v) || float.IsInfinity(v)) || (long)(i1 - i0) + (j1 - j0) > (area.Width + area.Height) / 2f)
            {
                return new List<Point3[]>();
            }
            return HoopsShapes.RectangularGrid(o + a * i0 + b * j0, a, b, i1 - i0, j1 - j0);
        }

        /// <summary>Dash style of a line pattern.</summary>
        private static DashStyle DashOf(LPattern pattern)
        {
            switch (pattern)
            {
                case LPattern.Dashed:
                    return DashStyle.Dash;
                case LPattern.Dotted:
                    return DashStyle.Dot;
                case LPattern.DashDot:
                    return DashStyle.DashDot;
                case LPattern.DashDoubleDot:
                    return DashStyle.DashDotDot;
                default:
                    return DashStyle.Solid;
            }
        }

        /// <summary>
        /// The colour of a WaterMark colour string: its named or (r g b) diffuse text colour, its transmission as
        /// transparency; inverted when it would not show on the background.
        /// </summary>
        private Color WatermarkColor(string spec)
        {
            Match rgb = Regex.Match(spec, @"diffuse=\(r=([\d.]+) g=([\d.]+) b=([\d.]+)\)");
            Match name = Regex.Match(spec, @"(?:text|diffuse)=([a-z]+)");
            Match transmission = Regex.Match(spec, @"transmission=\(r=([\d.]+)");
            Func<Group, float> value = group => float.Parse(group.Value, CultureInfo.InvariantCulture);
            FlexColor c = rgb.Success ? new FlexColor(value(rgb.Groups[1]), value(rgb.Groups[2]), value(rgb.Groups[3]))
                : (FlexColor)Color.FromName(name.Groups[1].Value);
            Color shown = Opaque(c);
            return Color.FromArgb(transmission.Success ? (int)(255 * (1f - value(transmission.Groups[1]))) : 255, shown);
        }

        /// <summary>Paints the watermark text in the middle of the area, in the colour of the WaterMark colour string.</summary>
        private void PaintWatermark(System.Drawing.Graphics g, Size area, string colorSpec)
        {
            using (Font font = new Font(FlexFont.DefaultFamilyName, Math.Max(8f, area.Height / 10f), FontStyle.Bold, GraphicsUnit.Pixel))
            using (Brush brush = new SolidBrush(WatermarkColor(colorSpec)))
            using (StringFormat centred = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString(WaterMark.GetText(), font, brush, new RectangleF(0f, 0f, area.Width, area.Height), centred);
            }
        }

        /// <summary>Draws the renderables (all when rnd is null) into a new bitmap.</summary>
        private Bitmap DrawBitmap(Size size, CameraBase cam, IRenderable rnd)
        {
            int w = size.Width > 0 ? size.Width : Math.Max(1, ClientSize.Width);
            int h = size.Height > 0 ? size.Height : Math.Max(1, ClientSize.Height);
            Bitmap bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
            {
                g.Clear(BackColor);
                if (DisplayWatermark)
                {
                    // Behind the scene (WaterMark.ShowBehind), in the print colour.
                    PaintWatermark(g, bmp.Size, WaterMark.ColorPrint);
                }
                PaintScene(g, new HoopsProjection(cam ?? _camera, w, h), rnd != null ? new[] { rnd } : null);
            }
            return bmp;
        }

        /// <inheritdoc/>
        protected override void DoRender(bool fullRender)
        {
            // What was added, loaded or changed since the last render is built first.
            foreach (IRenderable root in RootRenderables)
            {
                root.Update(false, true, false);
            }
            // Building a geometry raises its AfterUpdate, which may add geometries: build until nothing is left to build.
            bool built;
            do
            {
                built = RootRenderables.OfType<BaseRenderable_New>().Where(r => r.Node != null).SelectMany(r => r.Node.AllSubNodesWithThis())
                    .SelectMany(n => n.Geometries.OfType<PolycylinderGeometryBase>()).ToList().Count(HoopsGeometryOutlines.Build) > 0;
            }
            while (built);
            Invalidate();
            if (IsHandleCreated)
            {
                Update();
            }
        }

        /// <inheritdoc/>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DisplayWatermark)
            {
                PaintWatermark(e.Graphics, ClientSize, _type == GRAPHIC_CONTROL_TYPE.Type_2D_Nail ? WaterMark.ColorNailboard : WaterMark.Color3D);
            }
            PaintScene(e.Graphics, View, null);
        }

        /// <inheritdoc/>
        public override void SaveScene(SaveSceneParams saveParams)
        {
            SaveScreenshotParams shot = saveParams as SaveScreenshotParams;
            Size size = shot != null && shot.Size.Width > 0 && shot.Size.Height > 0 ? shot.Size : ClientSize;
            using (Bitmap bmp = DrawBitmap(size, shot?.Camera, null))
            {
                bmp.Save(saveParams.FileName, ImageFormat.Png);
            }
        }

        /// <inheritdoc/>
        public override System.Drawing.Image GetPreviewImage(Size size, CameraBase cam, IRenderable rnd)
        {
            return DrawBitmap(size, cam ?? GetFittedCamera(rnd, _camera), rnd);
        }
        #endregion Drawing

        #region Picking
        /// <summary>
        /// Pixel distance from the point to the drawn primitive (0 inside closed outlines),
        /// with the nearest drawn world point and the outline it lies on.
        /// </summary>
        private static float Distance(HoopsProjection view, HoopsPrimitive p, PointF at, out Point3 nearest, out Point3[] onOutline)
        {
            float best = float.MaxValue;
            nearest = Point3.Invalid;
            onOutline = null;
            foreach (Point3[] outline in p.Outlines)
            {
                Point3[] world = outline.Where(q => q.IsValid()).ToArray();
                PointF[] pts = world.Select(q => ToPixel(view, q)).ToArray();
                for (int i = 0; i < pts.Length; i++)
                {
                    int j = i + 1 < pts.Length ? i + 1 : i;
                    float d = SegmentDistance(at, pts[i], pts[j], out float t);
                    if (d < best)
                    {
                        best = d;
                        nearest = world[i] + new Vector3(world[i], world[j]) * t;
                        onOutline = world;
                    }
                }
                if (p.Closed && pts.Length > 2 && Inside(at, pts))
                {
                    best = 0f;
                    nearest = view.PixelToWorld(new Point3(at.X, at.Y, 0f), new Plane(world[0], world[1], world[2]));
                    if (!nearest.IsValid())
                    {
                        nearest = world[0];
                    }
                    onOutline = world;
                }
            }
            return best;
        }

        /// <summary>Distance from the point to the line segment a-b; t is the position of the nearest point on it (0 at a, 1 at b).</summary>
        private static float SegmentDistance(PointF p, PointF a, PointF b, out float t)
        {
            float dx = b.X - a.X, dy = b.Y - a.Y;
            float len2 = dx * dx + dy * dy;
            t = len2 > 0f ? Math.Max(0f, Math.Min(1f, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2)) : 0f;
            float x = a.X + t * dx - p.X, y = a.Y + t * dy - p.Y;
            return (float)Math.Sqrt(x * x + y * y);
        }

        /// <summary>Whether the point lies inside the polygon.</summary>
        private static bool Inside(PointF p, PointF[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y)
                    && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>The renderable that takes the selection of the picked one (parents that take their children's selection).</summary>
        private static IRenderable SelectionLevel(IRenderable r)
        {
            for (int depth = 0; r.TransferSelection && r.Parent != null && depth < 1000; depth++)
            {
                r = r.Parent;
            }
            return r;
        }

        /// <summary>
        /// Renderables drawn within the pick tolerance of the window point (in the view, or the given projection),
        /// the one drawn on top first, then the nearest, then the one in front; each gets the picked sub entity:
        /// the nearest drawn point, the plane through it facing the camera and the outline it lies on.
        /// </summary>
        private List<IRenderable> PickAt(IEnumerable<IRenderable> roots, Point3 winPos, HoopsProjection view = null)
        {
            view = view ?? View;
            Point3 px = view.WindowToPixel(winPos);
            PointF at = new PointF(px.x, px.y);
            var hits = new List<Tuple<IRenderable, float, int, Point3, Point3[]>>();
            foreach (DrawItem i in Collect(roots))
            {
                float d = Distance(view, i.Primitive, at, out Point3 nearest, out Point3[] outline);
                if (d <= PickTolerance)
                {
                    hits.Add(Tuple.Create(i.Renderable, d, i.Priority, nearest, outline));
                }
            }
            List<IRenderable> result = new List<IRenderable>();
            foreach (var h in hits.OrderByDescending(h => h.Item3).ThenBy(h => h.Item2).ThenBy(h => view.WorldToPixel(h.Item4).z))
            {
                if (result.Contains(h.Item1))
                {
                    continue;
                }
                result.Add(h.Item1);
                Point3List pts = new Point3List();
                pts.AddRange(h.Item5);
                h.Item1.SubEntity = new RenderableSubEntity(new Plane(h.Item4, -1f * view.Direction), h.Item4, pts, null);
            }
            return result;
        }

        /// <summary>Renderables with drawn points inside the window rectangle.</summary>
        private List<IRenderable> PickIn(IEnumerable<IRenderable> roots, Rect winRect)
        {
            HoopsProjection view = View;
            Point3 a = view.WindowToPixel(new Point3(winRect.Left, winRect.Top, 0f));
            Point3 b = view.WindowToPixel(new Point3(winRect.Right, winRect.Bottom, 0f));
            RectangleF area = RectangleF.FromLTRB(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y));
            return Collect(roots)
                .Where(i => i.Primitive.DrawnPoints.Any(q => q.IsValid() && Contains(area, ToPixel(view, q))))
                .Select(i => i.Renderable).Distinct().ToList();
        }

        /// <summary>Whether the rectangle holds the point, borders included.</summary>
        private static bool Contains(RectangleF r, PointF p)
        {
            return p.X >= r.Left && p.X <= r.Right && p.Y >= r.Top && p.Y <= r.Bottom;
        }

        /// <inheritdoc/>
        protected override void innerSelectByMouse(Point3 winPos, out RenderableList rawResult, out RenderableList result)
        {
            List<IRenderable> hits = PickAt(null, winPos);
            rawResult = new RenderableList();
            rawResult.AddRange(hits);
            result = new RenderableList();
            result.AddRange(hits.Select(SelectionLevel).Distinct());
        }

        /// <inheritdoc/>
        protected override RenderableList innerSelectByArea(Rect winRect)
        {
            RenderableList result = new RenderableList();
            result.AddRange(PickIn(null, winRect).Select(SelectionLevel).Distinct());
            return result;
        }

        /// <inheritdoc/>
        public override IEnumerable<IRenderable> SelectByMouse(IRenderable ir, Point3 winPos)
        {
            return PickAt(ir != null ? new[] { ir } : null, winPos);
        }

        /// <inheritdoc/>
        public override RenderableList SelectByArea(IRenderable ir, Rect winRect)
        {
            RenderableList result = new RenderableList();
            result.AddRange(PickIn(ir != null ? new[] { ir } : null, winRect));
            return result;
        }

        /// <summary>
        /// Picks as the mouse does in the middle of a view looking along the ray from its origin, at the view's scale;
        /// renderables drawn wholly behind the origin are left out.
        /// </summary>
        public override IEnumerable<IRenderable> SelectByRay(IRenderable ir, Ray ray)
        {
            Camera along = new Camera(this)
            {
                Target = ray.Origin,
                Position = ray.Origin - ray.Direction,
                Up = _camera.Up,
                Width = _camera.Width,
                Height = _camera.Height
            };
            HoopsProjection view = new HoopsProjection(along, ClientSize.Width, ClientSize.Height);
            IEnumerable<IRenderable> roots = ir != null ? new[] { ir } : null;
            HashSet<IRenderable> ahead = new HashSet<IRenderable>(Collect(roots)
                .Where(i => i.Primitive.DrawnPoints.Any(q => q.IsValid() && view.WorldToPixel(q).z >= 0f)).Select(i => i.Renderable));
            return PickAt(roots, Point3.Zero, view).Where(ahead.Contains).ToList();
        }
        #endregion Picking

        #region Selection and manipulators
        /// <summary>Sets the colours selected and highlighted renderables are painted in.</summary>
        protected override void SetSelSetHighlightSetColors()
        {
            _ssColor = FlexColor.Red;
            _hlColor = FlexColor.Orange;
        }

        /// <inheritdoc/>
        protected override void SelectNode(SceneNode n)
        {
            _selected.Add(n);
        }

        /// <inheritdoc/>
        protected override void DeSelectNode(SceneNode n)
        {
            _selected.Remove(n);
        }

        /// <inheritdoc/>
        protected override void HighlightNode(SceneNode n)
        {
            _highlighted.Add(n);
        }

        /// <inheritdoc/>
        protected override void DeHighlightNode(SceneNode n)
        {
            _highlighted.Remove(n);
        }

        /// <summary>Shows the manipulator among the control's manipulators, moved to the translation when given, or hides it.</summary>
        protected override void ShowManipulator(IManipulator m, Vector3? transl, bool on)
        {
            IRenderable r = (IRenderable)m;
            if (on && r.Parent != Manipulators)
            {
                Manipulators.Add(r);
            }
            if (transl.HasValue)
            {
                r.Translation = transl.Value;
            }
            r.Visible = on;
            Invalidate();
        }
        #endregion Selection and manipulators

        #region Preview
        /// <inheritdoc/>
        public void SetLoadingContext(LoadingContext loadingContext)
        {
            LoadingContext = loadingContext;
        }

        /// <inheritdoc/>
        public void Init()
        {
            ForceInit();
        }

        /// <summary>The node alone, fitted into a picture of the given size.</summary>
        public System.Drawing.Image GetPreviewImage(SceneNode node, int width, int height)
        {
            return GetPreviewImage(new Size(width, height), null, node.Renderable);
        }
        #endregion Preview

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            HoopsGraphicsLibrary.RemoveControl(this);
            base.Dispose(disposing);
        }
    }
}
