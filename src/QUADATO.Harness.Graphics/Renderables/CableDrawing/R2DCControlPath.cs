/*
 * Defines 2D cable-drawing renderables: hatch lines that draw one pattern line of a parent hatched
 * segment, an insulator segment outlining both rims of a path with arcs at rounded bends, a
 * control path that holds segments and passes its color, obesity, line pattern and width down to
 * them, a notes table with header and grid lines switched off, an invisible segment and a light
 * symbol. The control path keeps its key points in the cached _KeyPoints list. Adding or removing
 * a child, or calling RefreshKeyPoints, clears that list, and the next key point request rebuilds
 * it from the children's start, end and bend points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.UtilityClasses;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    /// <summary>
    /// Draws the hatch line at _lineIndex of the parent's pattern; it only draws when its Parent is
    /// an R2DcHatchedControlPathSegment.
    /// </summary>
    [SerializedClass("r2dchtclns")]
    public class R2DCHatchLines : BaseTransform2DLayerRenderable
    {	
        // Attributes
        [Serialized("lidx")]
        protected int _lineIndex;


        // Constructors
        public R2DCHatchLines() { Initialize(); }
        public R2DCHatchLines(int index)
            : this()
        {
            Initialize();

            // The index selects which entry of the parent's Pattern.Lines this renderable draws;
            // it is checked against the list size on every lookup.
            _lineIndex = index;

            TransferSelection = true;
        }

        // Initialization
        private void Initialize()
        {
            // Flags are OR-ed in, so any content type bits already set are kept.
            _ContentType |= GRAPH_TYPE.LINE
                | GRAPH_TYPE.FACE
                | GRAPH_TYPE.EDGE;
        }

        /// <summary>
        /// Nothing is drawn when the parent is hidden or not valid to render, when the pattern line
        /// is missing, or when it is explicitly disabled; a null Enabled counts as enabled.
        /// </summary>
        protected override void Create()
        {
            base.Create();

            if (ParentHatchRenderable.Hidden)
                return;

            if (ParentHatchRenderable.ValidToRender == false)
                return;

            var line = GetMyPatternLine();

            if (line is null || (line.Enabled != null && !line.Enabled.Value))
                return;

            // Color, pattern and width are set on the graphics library before the lines below are
            // inserted.
            SetLineColor();
            SetLinePattern();
            SetLineWidth();

            var points = ParentHatchRenderable?.CalculateHatchLinePoints(line);

            // Points are consumed in pairs, each pair forming one line; with 5 points the lines
            // are 0-1 and 2-3, and the unpaired last point is ignored.
            for (var i = 0; i < points.Count - 1; i += 2)
            {
                GraphicsLibrary.Instance.InsertLine(points[i], points[i + 1]);
            }
        }

        private PatternLine GetMyPatternLine()
        {
            var lines = ParentHatchRenderable?.Pattern?.Lines;

            // Returns null when there is no parent, pattern or line list, or when the index is out
            // of range; for 3 lines, index 3 gives null.
            return lines != null && lines.Count > _lineIndex ? lines[_lineIndex] : null;
        }


        private void SetLineColor()
        {
            var color = ParentHatchRenderable.Color;

            // An invalid color leaves whatever line color the library already holds.
            if (color.IsValid())
            {
                GraphicsLibrary.Instance.SetColor(GRAPH_TYPE.LINE, color);
            }
        }

        private void SetLineWidth()
        {
            var line = GetMyPatternLine();

            if (line != null)
            {
                // Width is only set when the pattern line defines a thickness, passing its SI
                // value.
                if (line.Thickness.HasValue)
                {
                    GraphicsLibrary.Instance.SetLineWidth(line.Thickness.Value.SIValue, true);
                }
            }
        }

        private void SetLinePattern()
        {
            // Hatch lines are always drawn solid, whatever the pattern line holds.
            GraphicsLibrary.Instance.SetLinePattern(LPattern.Solid);
        }

        /// <summary>
        /// Null when the parent is not a hatched control path segment.
        /// </summary>
        private R2DcHatchedControlPathSegment ParentHatchRenderable => Parent as R2DcHatchedControlPathSegment;
    }


    /// <summary>
    /// Path segment drawn as two parallel rim lines, one per side of the bend points, with arcs
    /// where a bend point is rounded.
    /// </summary>
    [SerializedClass("r2dcinsulator")]
    public class R2DCInsulator : R2DCControlPathSegment
    {
        public R2DCInsulator() { }

        // Initialization
        private void Initialize()
        {
            _ContentType |= GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE;
        }

        /// <summary>
        /// Walks consecutive rim point pairs. A rounded point is entered at its RoundedPoint1 and
        /// left at its RoundedPoint2, so the straight lines skip its bend. For simple A, rounded B,
        /// simple C: step 1 links A to B's RoundedPoint1 and step 2 links B's RoundedPoint2 to C.
        /// rimPoints must hold at least one point.
        /// </summary>
        protected override void Decorate(List<BendPoint> rimPoints)
        {
            BendPoint lastPoint = null;
            BendPoint currentPoint = null;

            currentPoint = rimPoints[0];

            for (var i = 1; i < rimPoints.Count; i++)
            {
                lastPoint = currentPoint;
                currentPoint = rimPoints[i];

                if (!lastPoint.IsRounded && !currentPoint.IsRounded)
                {
                    // Connect simple points
                    GraphicsLibrary.Instance.InsertLine(lastPoint.Side1Point, currentPoint.Side1Point);
                    GraphicsLibrary.Instance.InsertLine(lastPoint.Side2Point, currentPoint.Side2Point);
                }
                else if (!lastPoint.IsRounded && currentPoint.IsRounded)
                {
                    // Connect simple to rounded
                    GraphicsLibrary.Instance.InsertLine(lastPoint.Side1Point, currentPoint.Side1RoundedPoint1);
                    GraphicsLibrary.Instance.InsertLine(lastPoint.Side2Point, currentPoint.Side2RoundedPoint1);
                }
                else if (lastPoint.IsRounded && !currentPoint.IsRounded)
                {
                    // Connect rounded to simple
                    GraphicsLibrary.Instance.InsertLine(lastPoint.Side1RoundedPoint2, currentPoint.Side1Point);
                    GraphicsLibrary.Instance.InsertLine(lastPoint.Side2RoundedPoint2, currentPoint.Side2Point);
                }
                else
                {
                    // Connect rounded to rounded
                    GraphicsLibrary.Instance.InsertLine(lastPoint.Side1RoundedPoint2, currentPoint.Side1RoundedPoint1);
                    GraphicsLibrary.Instance.InsertLine(lastPoint.Side2RoundedPoint2, currentPoint.Side2RoundedPoint1);
                }


                // The arc of a rounded point is drawn when it is the earlier point of a pair, so
                // the final rim point never gets an arc.
                if (lastPoint.IsRounded)
                {
                    GraphicsLibrary.Instance.InsertCircularArc(lastPoint.Side1RoundedPoint1, lastPoint.Side1RoundedMiddlePoint, lastPoint.Side1RoundedPoint2);
                    GraphicsLibrary.Instance.InsertCircularArc(lastPoint.Side2RoundedPoint1, lastPoint.Side2RoundedMiddlePoint, lastPoint.Side2RoundedPoint2);
                }
            }
        }
    }

    /// <summary>
    /// Container of control path segments that pushes its styling to them and supplies key points
    /// collected from them.
    /// </summary>
    [SerializedClass("r2dcsegment")]
    public class R2DCControlPath : BaseTransform2DLayerRenderable
    {
        // Attributes
        [Serialized("lwidth")]
        protected float _lineWidth;

        [Serialized("lpatt")]
        protected LPattern _linePattern;

        [Serialized("setclr")]
        protected FlexColor _setColor;


        // Constructors
        public R2DCControlPath()
        { Initialize(); }

        public R2DCControlPath(FlexColor color)
            : this()
        {
            _setColor = color;
            // _setColor keeps the requested color, while _Color holds the variant from
            // CreateInvertedIfRequired, checked against the cable drawing background.
            _Color = _setColor.CreateInvertedIfRequired(StudioSettings.Instance.BackgroundCableDrawingColor1);
        }

        // Initialization
        private void Initialize()
        {
            // Goes through the property setters, which also flag this renderable and its
            // descendants for a full update.
            LineWidth = 0.00025f;
            LinePattern = LPattern.Solid;
            _setColor = FlexColor.Black;

            _ContentType = GRAPH_TYPE.LINE;

            _childrenZOrder = true;
        }

        /// <summary>
        /// General function that is calling another function upon every child R2DCControlPathSegment.
        /// </summary>
        /// <param name="action">Function to call. The child R2DCControlPathSegment will be transfered in as parameter</param>
        private void DoOnChildSegments(Action<R2DCControlPathSegment> action)
        {
            // Children of other types are skipped.
            foreach (R2DCControlPathSegment child in Children.Where(child => child is R2DCControlPathSegment))
            {
                action(child);
            }
        }
        
        public override FlexColor Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                // The color is stored and derived first, so child segments below receive the
                // derived value rather than the requested one.
                _setColor = value;
                _Color = _setColor.CreateInvertedIfRequired(StudioSettings.Instance.BackgroundCableDrawingColor1);

                _needUpdate = RenderableUpdateType.All;

                // Update all segments with defined color
                DoOnChildSegments(child => child.Color = _Color);

                // Children are updated before this renderable is forced to re-render.
                UpdateChildren(true, true);
                Update(true, true, true); // Enforce render
            }
        }
        #region Key Points

        protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
        {
            return new R2DKeyPoint(position, parent, index);
        }

        public override bool Add(IRenderable inode)
        {
            // Clearing the cache makes the next key point request include the changed children.
            _KeyPoints = null;

            return base.Add(inode);
        }

        public override void Remove(IRenderable node)
        {
            _KeyPoints = null;

            base.Remove(node);
        }
        private List<Point3> ObtainKeyPoints()
        {
            var points = new List<Point3>();

            // Expects every child to be an R2DCControlPathSegment. Per child it adds start, end,
            // then bend points.
            foreach (var child in Children)
            {
                var childSegment = child as R2DCControlPathSegment;

                // Key points are relative to this path's Translation; a start at (5,2,0) with
                // translation (1,1,0) gives (4,1,0).
                points.Add((Point3)(childSegment.StartPoint.ToVector3() - Translation));
                points.Add((Point3)(childSegment.EndPoint.ToVector3() - Translation));

                foreach (var bendPoint in childSegment.BendPoints)
                {
                    points.Add(bendPoint.ToPoint3() - Translation);
                }
            }

            return points;
        }

        private void EnsureKeyPointsExist()
        {
            // An empty list is rebuilt too, so a path without children recomputes on each call.
            if (_KeyPoints == null || _KeyPoints.Count <= 0)
            {
                _KeyPoints = ObtainKeyPoints();
            }
        }

        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            EnsureKeyPointsExist();

            return _KeyPoints;
        }

        public override List<int> PrepareKeyPointsOffsets(FMouseEventArgs e)
        {
            EnsureKeyPointsExist();

            var keyPointsOffsets = new List<int>();

            // Offsets are just the positions 0 to n-1; 3 key points give [0,1,2].
            for (var i = 0; i < _KeyPoints.Count; i++)
            {
                keyPointsOffsets.Add(i);
            }

            return keyPointsOffsets;
        }

        public override Point3 GetKeyPointPosition(int index)
        {
            // Unlike EnsureKeyPointsExist, only a null cache triggers a rebuild here.
            if (_KeyPoints == null)
                _KeyPoints = ObtainKeyPoints();

            return base.GetKeyPointPosition(index);
        }

        #endregion
        public void RefreshKeyPoints()
        {
            _KeyPoints = null;
        }

        /// <summary>
        /// Obesity defines how "fat" lines will be.
        /// </summary>
        public float Obesity
        {
            set
            {
                // Non-positive values are ignored. Nothing is stored here; each child segment
                // keeps its own value.
                if (value > 0f)
                {
                    DoOnChildSegments(childSegment => childSegment.Obesity = value);
                }
            }
        }

        public LPattern LinePattern
        {
            get
            {
                return _linePattern;
            }
            set
            {
                _linePattern = value;

                _needUpdate = RenderableUpdateType.All;

                // Flags every descendant, not only direct children, before requesting the update.
                this.ChildrenFlat<IRenderable>().ForEach(child => child._needUpdate = RenderableUpdateType.All);

                _TryUpdate(RenderableUpdateType.All);
            }
        }

        public float LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;

                _needUpdate = RenderableUpdateType.All;

                // Same propagation as LinePattern: this renderable and all descendants are flagged
                // for a full update.
                this.ChildrenFlat<IRenderable>().ForEach(child => child._needUpdate = RenderableUpdateType.All);

                _TryUpdate(RenderableUpdateType.All);
            }
        }
    }

    /// <summary>
    /// Table with header, inner lines and border lines switched off, keeping its own column set.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_cunotestable")]
    public class R2DCCuNotesTable : R2DTable
    {
        [Serialized("cutblcols")]
        protected CuNotesTableCols _tcols;


        // Initialization
        public R2DCCuNotesTable() : base() { Initialize(); }
        public R2DCCuNotesTable
        (
            Point3 topPosition,
            Point3 bottomPosition,
            string[,] content,
            string caption, string note,
            CuNotesTableCols cols,
            float[] colWidths,
            bool register
        ) : base
        (
            topPosition,
            bottomPosition,
            content,
            caption,
            note,
            colWidths,
            register
        )
        {
            Initialize();

            // Columns, caption and note are stored after Initialize has changed the table
            // settings.
            _tcols = cols;
            _tcaption = caption;
            _tnote = note;
        }

        private void Initialize()
        {
            var configUI = TableConfigurationUI;
            
            // Both constructors run this, so every instance starts without header or grid lines.
            configUI.TSettings.UseHeader = false;
            configUI.TSettings.DrawInnerLines = false;
            configUI.TSettings.DrawBorderLines = false;
        }

        public virtual void Update()
        {
            // Requests a geometry-only update.
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        // Properties
        public CuNotesTableCols TableCols
        {
            get { return _tcols; }
            set { _tcols = value; }
        }

        public bool DrawBorder
        {
            // The getter reports only the inner lines, while the setter switches inner and border
            // lines together.
            get { return TableConfigurationUI.TSettings.DrawInnerLines; }
            set
            {
                var configUI = TableConfigurationUI;
                
                configUI.TSettings.DrawInnerLines = value;
                configUI.TSettings.DrawBorderLines = value;
            }
        }
    }
    
    /// <summary>
    /// Column set for the notes table; it adds no columns by default.
    /// </summary>
    [Serializable]
    [SerializedClass("cunotestablecols")]
    public class CuNotesTableCols : TableColumns
    {
        /// <summary>
        /// Column name constants; their casing differs from each other.
        /// </summary>
        public const string NUMBER = "Number";
        public const string NOTE = "NOTE";

        public CuNotesTableCols() { }

        /// <summary>
        /// CuNotesTableCols Constructor
        /// </summary>
        /// <param name="init">Initialize the columns with the default columns.</param>
        public CuNotesTableCols(bool init)
            : base(init)
        {

        }

        protected override List<string> GetColOrder()
        {
            return base.GetColOrder();
        }

        /// <summary>
        /// Left empty, so no default columns are added on initialization.
        /// </summary>
        public override void Init()
        {
        }

        public override object Clone()
        {
            // Built with false, then filled with a clone of each column, so the copy shares no
            // column objects with this set.
            var clone = new CuNotesTableCols(false);

            ForEach(tcs => clone.Add(tcs.Clone()));

            return clone;
        }
    }

    /// <summary>
    /// Segment that takes part in the path but draws nothing.
    /// </summary>
    [SerializedClass("r2dcinvisiblesegment")]
    public class R2DCInvisibleSegment : R2DCControlPathSegment
    {
        public R2DCInvisibleSegment() { }

        /// <summary>
        /// Avoid rendering values in base class (in Transform layer)
        /// </summary>
        protected override void DoRender() { }
    }

    [SerializedClass("r2dclight")]
    public class R2DCLight : R2DCBaseLinePoint
    {
        public R2DCLight()
        {
            // The symbol scales with the control path thickness: ten times ControlPathObesity.
            Size = ControlPathObesity * 10;

            ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.PERIMETER;
        }

        protected override void Create()
        {
            base.Create();

            // w is the radius. d is w·sin(π/4), so both diagonals end on the arc's radius; for
            // Size 2, w = 1 and the line ends are at (±0.707, ±0.707).
            var w = Size / 2f;
            var d = w * MathUtils.Sin(0.7853982f);

            GraphicsLibrary.Instance.InsertEllipticalArc(Point3.Zero, new Point3(-w, 0, 0), new Point3(0, w, 0), 0, 1);
            GraphicsLibrary.Instance.InsertLine(new Point3(d, d, 0), new Point3(-d, -d, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(d, -d, 0), new Point3(-d, d, 0));
        }
    }
}
