/*
 * Defines a document-wide rectangular grid whose cell size, edge width, edge pattern and color
 * describe one repeating lattice anchored at the origin. The cell size is held as a Point2, and
 * the grid is drawn by Create only when both spacings are positive. Setters and SetGlobalGridProps
 * request an update after writing, and the grid cannot be hidden or flipped.
 */
using System;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("r2_globalgrid")]
    [UvcClass("r2_globalgrid")]
    public class R2DGlobalGrid : BaseUserStaticRenderable
    {
        #region FIELDS

        /// <summary>
        /// Cell spacing along x and y; the parameterless constructor leaves both at zero, so
        /// nothing is drawn until a size is set.
        /// </summary>
        [SerializedAttribute("gsn")]
        protected Point2 _gridsize;

        [SerializedAttribute("gsu")]
        protected BaseTransform2DVHSyncRenderable.Unit2List _GridSize_U;

        /// <summary>
        /// Edge pattern used by Create, separate from the line Pattern property of the base class.
        /// </summary>
        [SerializedAttribute("epatt")]
        protected EPattern _PatternX;

        #endregion

        #region PROPERTIES

        [Editable(Name = "pgnSpacing2", Description = "pgdSpacing2", Category = "pgcGeneral", UnitClass = UNIT_CLASS.LENGTH)]
        public ValueHolderList Size_VH
        {
            // The Point2 size goes out as a Point3 for unit conversion and comes back as a Point2.
            get => ToValueHolderList(_gridsize.ToPoint3(), _GridSize_U);
            set
            {
                _gridsize = FromValueHolderList(value, _GridSize_U).ToPoint2();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        [Editable(Name = "pgnLinePattern", Description = "pgdLinePattern", Category = "pgcAppearance")]
        public EPattern PatternX
        {
            get => _PatternX;
            set
            {
                _PatternX = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public override LPattern Pattern
        {
            get => base.Pattern;
            set
            {
                base.Pattern = value;
            }
        }

        public Point2 Size
        {
            get => _gridsize;
            set
            {
                _gridsize = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        #endregion

        #region METHODS

        public R2DGlobalGrid()
        {
            _ContentType = GRAPH_TYPE.EDGE;
            // Registers the removed key as the two-float constructor also does, since that
            // constructor does not chain to this one.
            InitializeRemovedFields();
        }

        public R2DGlobalGrid(float distanceX, float distanceY)
        {
            _gridsize = new Point2(distanceX, distanceY);
            _GridSize_U = new BaseTransform2DVHSyncRenderable.Unit2List();
            _PatternX = EPattern.Continuous;
            _ContentType = GRAPH_TYPE.EDGE;
            InitializeRemovedFields();
        }

        public R2DGlobalGrid(float distanceX, float distanceY, float width, EPattern pattern, FlexColor color) : this(distanceX, distanceY)
        {
            _Width = width;
            _PatternX = pattern;
            _Color = color;
        }

        private void InitializeRemovedFields()
        {
            // Registers "gs", a key distinct from "gsn" used for _gridsize, through
            // AddRemovedField with a null value.
            this.AddRemovedField("gs", null);
        }

        public void SetGlobalGridProps(Point2 gridSize, float width, EPattern pattern, FlexColor color)
        {
            _gridsize = gridSize;
            _Width = width;
            _PatternX = pattern;
            _Color = color;
            // All four values are written before one combined geometry and properties update.
            _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
        }

        protected override void Create()
        {
            base.Create();
            // A zero or negative spacing on either axis skips drawing completely.
            if (_gridsize.x > 0 && _gridsize.y > 0)
            {
                GraphicsLibrary.Instance.SetEdgeWidth(_Width);
                GraphicsLibrary.Instance.SetEdgePattern(_PatternX);
                // The grid starts at the origin and steps by one x spacing and one y spacing; for
                // size (10, 5) the step vectors are (10,0,0) and (0,5,0).
                GraphicsLibrary.Instance.InsertGridRectangular(Point3.Zero, new Point3(_gridsize.x, 0, 0), new Point3(0, _gridsize.y, 0), 0, 0);
            }
        }

        protected override void SetDisabledActions()
        {
            base.SetDisabledActions();
            // Adds visibility to the base set of disabled actions, so the grid cannot be hidden.
            _disabledActions |= RenderableActionType.Visibility;
        }

        /// <summary>
        /// Flipping has no effect on the grid.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {}

        #endregion
    }
}
