/*
 * Workdesk grid renderables. R3DGridBase starts each grid from the WorkdeskGrids style and exposes
 * line, edge and face styling. When the style leaves a value unset, it falls back to fixed default
 * colours, alpha and patterns. R3DGridRadial and R3DGridGlobal each create their grid geometry
 * lazily in CreateGeometries and store it in the shared _geometry field. Each reads it back
 * through a cast, so radial properties act on circle and wedge settings and global ones on the
 * window size.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;


namespace QUADATO.Harness.Graphics.Renderables.Workdesk
{

    public class R3DGridBase : BaseTransformRenderable_New
    {
        #region Members

        /// <summary>
        /// Set by the subclass's CreateGeometries; the subclasses' Grid casts assume the matching
        /// geometry type.
        /// </summary>
        protected GridBaseGeometry _geometry;

        #endregion

        #region Constructor

        public R3DGridBase(IRenderableParams param) : base(param)
        {
            // Starts from a Clone of WorkdeskGrids; the styling setters below replace Style with
            // changed versions.
            Node.Style = Style.WorkdeskGrids.Clone();
            Node.Flags |= SceneNodeFlags.DisplacementPos;
        }

        #endregion

        #region Properties

        public int LineWeight
        {
            get => _geometry.LineWidth;
            set => _geometry.LineWidth = value;
        }

        public LPattern LinePattern
        {
            // Solid when the style sets no pattern.
            get => this.Style.LinePattern ?? LPattern.Solid;
            set => this.Style = this.Style.ChangeLinePattern(value, true);
        }

        public EPattern EdgePattern
        {
            get => this.Style.EdgePattern ?? EPattern.Solid;
            set => this.Style = this.Style.ChangeEdgePattern(value, true);
        }

        public FlexColor FaceColor
        {
            // Falls back to blue and alpha 0.1 for whichever of the two the style leaves unset.
            get => new FlexColor(this.Style.Diffuse ?? FACE_COLOR, this.Style.Alpha ?? FACE_ALPHA);
            // Colour and alpha are written as separate style entries, and the alpha of value
            // becomes the face alpha.
            set => this.Style = this.Style.ChangeDiffuse(value, true).ChangeAlpha(value.A, false);
        }

        public FlexColor EdgeColor
        {
            // Edge colour alpha is always reported as 1.
            get => new FlexColor(this.Style.EdgeColor ?? EDGE_COLOR, 1);
            set => this.Style = this.Style.ChangeEdgeColor(value, true);
        }

        #endregion

        #region Constants

        private const float FACE_ALPHA = 0.1f;
        private static readonly FlexColor EDGE_COLOR = FlexColor.White;
        protected static readonly FlexColor LINE_COLOR = FlexColor.LightBlue;
        private static readonly FlexColor FACE_COLOR = FlexColor.Blue;


        #endregion
    }
    public class R3DGridRadial : R3DGridBase
    {

        #region Constructor

        public R3DGridRadial(IRenderableParams param) : base(param)
        {
        }

        #endregion

        #region Overrides of DrawableRenderable


        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_radGrid;

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            // Created once; later calls yield the same instance.
            if (_geometry == null) _geometry = new RadialGridGeometry(0, 0, 0, 1);
            yield return _geometry;
        }

        #endregion

        #region Properties

        private RadialGridGeometry Grid => (RadialGridGeometry)_geometry;

        public Point3 Center
        {
            get => _SceneNode.Translation;
            set => _SceneNode.Translation = value;
        }

        /// <summary>
        /// Point at distance CircleDistance from the grid origin, not offset by Center, in the
        /// RefAngle direction. For example, CircleDistance 2 and RefAngle π/2 give about (0,2,0).
        /// </summary>
        public Point3 RefPoint => new Point3(
            x: CircleDistance * MathUtils.Cos(RefAngle),
            y: CircleDistance * MathUtils.Sin(RefAngle),
            z: 0
        );

        public int WedgeCount
        {
            get => Grid.WedgeCount;
            set => Grid.WedgeCount = value;
        }

        public float CircleDistance
        {
            get => Grid.CircleDistance;
            set => Grid.CircleDistance = value;
        }

        public int CircsTotal
        {
            get => Grid.CircleCount;
            set => Grid.CircleCount = value;
        }

        public FlexColor LineColor
        {
            // Light blue with alpha 1 when the style has no line colour.
            get => new FlexColor(_SceneNode.Style.LineColor ?? LINE_COLOR, 1);
            set => Style = Style.ChangeLineColor(value, true);
        }

        public float RefAngle
        {
            // Read from the net matrix, while the setter writes a pure Z orientation to this node
            // and drops any X or Y rotation.
            get => _SceneNode.NetMatrix.Rotation.z;
            set => _SceneNode.Orientation = new Vector3(0, 0, value);
        }

        #endregion


    }

    public class R3DGridGlobal : R3DGridBase
    {
        #region Constructor

        public R3DGridGlobal(IRenderableParams param) 
            : base(param)
        {
        }

        #endregion

        #region Overrides of DrawableRenderable

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_rectGrid;

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geometry == null) _geometry = new RectangularGridGeometry(0, 0, 0, 0, 1);
            yield return _geometry;
        }

        #endregion

        #region Properties

        private RectangularGridGeometry Grid => (RectangularGridGeometry)_geometry;

        public Point3 GridSize
        {
            // Width and height are packed into x and y; z is 0 on read and ignored on write.
            get => new Point3(Grid.WindowWidth, Grid.WindowHeight, 0);
            set
            {
                Grid.WindowWidth = value.x;
                Grid.WindowHeight = value.y;
            }
        }

        #endregion

    }
}
