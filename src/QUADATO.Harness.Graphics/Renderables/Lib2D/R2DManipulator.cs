/*
 * Builds on-screen 2D handles for translating, rotating and scaling, plus the small renderables
 * that draw each handle. Each manipulator creates its child handles in Init, subscribes to their
 * highlight events, and adds them inside a BeginEdit/EndEdit pair. The shared base then records in
 * Options which handle is under the cursor. The rotate manipulator also drives a clock-face arc
 * through ResetClocks, then SetClocks for each new pointer position.
 */
using System;

using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// Helper to display a manipulator2D on the screen
    /// </summary>
    public abstract class R2DManipulator : BaseManipulator_NI
    {
        #region Attributes
        /// <summary>
        /// Holds the Options of the currently highlighted handle, or None when no handle is
        /// highlighted.
        /// </summary>
        protected Manipulator2DOptions _Options;
        #endregion

        #region Properties
        public Manipulator2DOptions Options
        {
            get { return _Options; }
        }
        #endregion

        #region Constructor
        public R2DManipulator() { }
        public R2DManipulator(Int64 key) : base(key) { }
        #endregion

        #region Events
        /// <summary>
        /// The sender is cast to the handle type that the subclass subscribed this handler to, so
        /// each handler must only be attached to that type.
        /// </summary>
        protected void Arrow_Highlighted(Object sender, EventArgs e)
        {
            _Options = (sender as R2DManipulatorArrow).Options;
        }
        protected void Arrow_DeHighlighted(Object sender, EventArgs e)
        {
            // Any de-highlight clears the state, whichever handle raised it.
            _Options = Manipulator2DOptions.None;
        }
        protected void RoundedArrow_Highlighted(Object sender, EventArgs e)
        {
            _Options = (sender as R2DManipulatorRoundedArray).Options;
        }
        protected void RoundedArrow_DeHighlighted(Object sender, EventArgs e)
        {
            _Options = Manipulator2DOptions.None;
        }
        protected void DoubleArrow_Highlighted(Object sender, EventArgs e)
        {
            _Options = (sender as R2DManipulatorDoubleArrow).Options;
        }
        protected void DoubleArrow_DeHighlighted(Object sender, EventArgs e)
        {
            _Options = Manipulator2DOptions.None;
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Manipulators are helpers, so they cannot be selected, raise no events, and are hidden
        /// from the tree.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            _Options = Manipulator2DOptions.None;
            _Selectable = false;
            __raiseevents = false;
            _TreeNodeVisible = false;
        }
        #endregion
    }
    /// <summary>
    /// Manipulator to translate in 2D
    /// </summary>
    public class R2DTranslateManipulator : R2DManipulator
    {
        #region Attributes
        private R2DManipulatorArrow _xarrow;
        private R2DManipulatorArrow _yarrow;
        #endregion

        #region Constructor
        public R2DTranslateManipulator() { }
        public R2DTranslateManipulator(Int64 key) : base(key) { }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Removes the handlers added in Init, which must have run first because it creates the
        /// arrows.
        /// </summary>
        public override void Dispose()
        {
            _xarrow.Highlighted -= Arrow_Highlighted;
            _yarrow.Highlighted -= Arrow_Highlighted;
            _xarrow.DeHighlighted -= Arrow_DeHighlighted;
            _yarrow.DeHighlighted -= Arrow_DeHighlighted;
            base.Dispose();
        }
        #endregion

        #region Overrides
        protected override void Init()
        {
            base.Init();

            // Each arrow's Options value is what Arrow_Highlighted copies into _Options.
            _xarrow = new R2DManipulatorArrow(Vector3.UnitX, Manipulator2DOptions.TranslateX);
            _xarrow.Name = "Arrow X";
            _xarrow.Color = new FlexColor(FlexColor.Red);

            _yarrow = new R2DManipulatorArrow(Vector3.UnitY, Manipulator2DOptions.TranslateY);
            _yarrow.Name = "Arrow Y";
            _yarrow.Color = new FlexColor(FlexColor.Green);

            R2DManipulatorCenter CenterEmpty = new R2DManipulatorCenter();
            CenterEmpty.Name = "Center";

            _xarrow.Highlighted += Arrow_Highlighted;
            _yarrow.Highlighted += Arrow_Highlighted;

            _xarrow.DeHighlighted += Arrow_DeHighlighted;
            _yarrow.DeHighlighted += Arrow_DeHighlighted;

            CenterEmpty.Highlightable = false;

            // All children are added between BeginEdit and EndEdit, so the group is updated once.
            BeginEdit();
            Add(_xarrow);
            Add(_yarrow);
            Add(CenterEmpty);
            EndEdit();
        }
        #endregion
    }
    /// <summary>
    /// Manipulator to rotate in 2D
    /// </summary>
    public class R2DRotateManipulator : R2DManipulator
    {
        #region Private types
        /// <summary>
        /// Tracks which way the pointer has wound around the fixed angle, so the arc can be drawn
        /// on the correct side.
        /// </summary>
        private enum DirectionType
        {
            Forward_Left,   //increasing  [0    -> 360]
            Back_Right,     //decreasing  [360  -> 0]
        }
        #endregion

        #region Attributes
        /// <summary>
        /// _fixangle is the start angle set by ResetClocks; _prevangle is the last angle passed to
        /// SetClocks, both measured from the X axis around Origin.
        /// </summary>
        private Single _fixangle;
        private Single _prevangle;
        /// <summary>
        /// Defaults to Forward_Left; it persists between drags because ResetClocks does not reset
        /// it.
        /// </summary>
        private DirectionType _direction;
        private R2DManipulatorRoundedArray _rarrow; //rotating arrow
        private R2DManipulatorClockFace _clface; //orientation clockface
        #endregion

        #region Constructor
        public R2DRotateManipulator() { }
        public R2DRotateManipulator(Int64 key) : base(key) { }
        #endregion

        #region IDisposable Members
        public override void Dispose()
        {
            _rarrow.Highlighted -= RoundedArrow_Highlighted;
            _rarrow.DeHighlighted -= RoundedArrow_DeHighlighted;
            base.Dispose();
        }
        #endregion

        #region Overrides
        protected override void Init()
        {
            base.Init();

            _rarrow = new R2DManipulatorRoundedArray(Vector3.UnitX, Manipulator2DOptions.Rotate);
            _rarrow.Name = "Rotate Arrow";
            _rarrow.Color = new FlexColor(FlexColor.Green);
            _clface = new R2DManipulatorClockFace(Vector3.UnitX);
            _clface.Name = "Clock Face";
            _clface.Color = new FlexColor(FlexColor.Gray80);
            R2DManipulatorCenter CenterEmpty = new R2DManipulatorCenter();
            CenterEmpty.Name = "Center";

            _rarrow.Highlighted += RoundedArrow_Highlighted;
            _rarrow.DeHighlighted += RoundedArrow_DeHighlighted;

            _clface.Highlightable = false;
            CenterEmpty.Highlightable = false;

            BeginEdit();
            Add(_rarrow);
            Add(_clface);
            Add(CenterEmpty);
            EndEdit();
        }
        #endregion

        #region Operation
        /// <summary>
        /// Starts a rotation: it records the fixed angle and collapses all three clock-face points
        /// onto FixPoint, so no arc shows yet.
        /// </summary>
        public void ResetClocks(Point3 FixPoint)
        {
            _fixangle = Math2D.GetAngleFromXAxis(Origin, FixPoint);
            _prevangle = _fixangle;
            _clface.StartPoint = FixPoint;
            _clface.MiddlePoint = FixPoint;
            _clface.EndPoint = FixPoint;
        }
        /// <summary>
        /// Takes the sweep from the fixed angle to the previous and to the new pointer angle. A
        /// jump across the 0/2π boundary between them decides the direction; the arc's middle point
        /// is then placed on that side.
        /// </summary>
        public void SetClocks(Point3 NewPoint)
        {
            Single oldangle = AngleUtils.AngleOfSectorIn2PI(_fixangle, _prevangle);
            // _prevangle is updated inside this expression, after oldangle has already used its
            // earlier value.
            Single newangle = AngleUtils.AngleOfSectorIn2PI(_fixangle, _prevangle = Math2D.GetAngleFromXAxis(Origin, NewPoint));
            // Middle of the counter-clockwise sweep, for example a fixed angle of 0 and a sweep of
            // 1.0 give 0.5.
            Single angmid = _fixangle + newangle * 0.5f;

            // A sweep going from above 3π/2 to below π/2 means the pointer crossed the start
            // moving forward, and the reverse means it crossed backward. For example, 6.0 to 0.2
            // selects Forward_Left.
            if (oldangle > Math.PI * 1.5 && newangle < Math.PI * 0.5f) _direction = DirectionType.Forward_Left;
            if (oldangle < Math.PI * 0.5 && newangle > Math.PI * 1.5f) _direction = DirectionType.Back_Right;

            // When winding backward, the middle point is turned by π onto the clockwise arc and
            // wrapped into 0..2π. For example, a sweep of 5.5 gives 2.75 + π ≈ 5.89.
            if (_direction == DirectionType.Back_Right)
            {
                angmid += (Single)Math.PI;
                if (angmid > Math.PI * 2) angmid -= (Single)(Math.PI * 2);
            }

            BeginEdit();
            // Start and middle are unit-radius points around the local origin, while the end point
            // keeps the pointer's real distance from Origin.
            _clface.StartPoint = Math2D.GetRelativePoint(Point3.Zero, 1.0f, _fixangle);
            _clface.MiddlePoint = Math2D.GetRelativePoint(Point3.Zero, 1.0f, angmid);
            _clface.EndPoint = NewPoint - Origin;
            EndEdit();
        }
        #endregion
    }
    /// <summary>
    /// Manipulator to scale in 2D
    /// </summary>
    public class R2DScaleManipulator : R2DManipulator
    {
        #region Attributes
        private R2DManipulatorDoubleArrow _warrow;
        #endregion

        #region Constructor
        public R2DScaleManipulator() { }
        public R2DScaleManipulator(Int64 key) : base(key) { }
        #endregion

        #region IDisposable Members
        public override void Dispose()
        {
            _warrow.Highlighted -= DoubleArrow_Highlighted;
            _warrow.DeHighlighted -= DoubleArrow_DeHighlighted;
            base.Dispose();
        }
        #endregion

        #region Overrides
        protected override void Init()
        {
            base.Init();

            // A single handle along the (1,1) diagonal drives the ScaleW option.
            _warrow = new R2DManipulatorDoubleArrow(new Vector3(1, 1, 0), Manipulator2DOptions.ScaleW);
            _warrow.Name = "Arrow W";
            _warrow.Color = new FlexColor(FlexColor.Violet, 0.8f);

            R2DManipulatorCenter CenterEmpty = new R2DManipulatorCenter();
            CenterEmpty.Name = "Center";

            _warrow.Highlighted += DoubleArrow_Highlighted;
            _warrow.DeHighlighted += DoubleArrow_DeHighlighted;

            CenterEmpty.Highlightable = false;

            BeginEdit();
            Add(_warrow);
            Add(CenterEmpty);
            EndEdit();
        }
        #endregion
    }
    /// <summary>
    /// Shared base for the handle pieces: it stores the direction a piece faces and the Options it
    /// reports. It also gives every piece the top selection priority.
    /// </summary>
    class ManipulatorBase2DRenderable : BaseTransform2DVHSyncRenderable
    {
        protected Vector3 _Orientation;
        private Manipulator2DOptions _options;

        public ManipulatorBase2DRenderable(Vector3 Orientation, Manipulator2DOptions Options)
            : base()
        {
            _Orientation = Orientation;
            _options = Options;
            _Selectable = false;
            // Int32.MaxValue gives handle pieces the highest possible selection priority.
            _SelectionPriority = Int32.MaxValue;
            __raiseevents = false;
            _TreeNodeVisible = false;
        }

        public Manipulator2DOptions Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Left empty so flipping a drawing does not move or mirror the handle pieces.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        
        }
    }
    class R2DManipulatorArrow : ManipulatorBase2DRenderable
    {
        public R2DManipulatorArrow(Vector3 Orientation, Manipulator2DOptions Options) : base(Orientation, Options)
        {
            _ContentType = GRAPH_TYPE.FACE;
        }

        protected override void Create()
        {
            base.Create();
            Point3List iPolygon = new Point3List();
            // The shaft is a rectangle from x=0.02 to 0.08 and 0.02 tall, built along +X around
            // the origin.
            iPolygon.Add(new Point3(0.02f, 0.01f, 0));
            iPolygon.Add(new Point3(0.08f, 0.01f, 0));
            iPolygon.Add(new Point3(0.08f, -0.01f, 0));
            iPolygon.Add(new Point3(0.02f, -0.01f, 0));
            GraphicsLibrary.Instance.InsertPolygon(iPolygon.ToArray());
            iPolygon.Clear();
            // The head is a triangle from x=0.08 to the tip at 0.125, 0.06 wide at its base.
            iPolygon.Add(new Point3(0.08f, 0.03f, 0));
            iPolygon.Add(new Point3(0.125f, 0.00f, 0));
            iPolygon.Add(new Point3(0.08f, -0.03f, 0));
            GraphicsLibrary.Instance.InsertPolygon(iPolygon.ToArray());
            // Sizes the arrow from the ManipulatorSize setting, then turns it from
            // DefaultOrientation to the requested direction, such as UnitY for the Y arrow.
            Construction.Scale = new Vector3(ToManScaleRatio(Harness.Core.Settings.Settings.Common.ManipulatorSize));
            Construction.Rotation = Matrix4.FromRotation(DefaultOrientation, _Orientation).Rotation;
        }
    }
    class R2DManipulatorRoundedArray : ManipulatorBase2DRenderable
    {
        public R2DManipulatorRoundedArray(Vector3 Orientation, Manipulator2DOptions Options) : base(Orientation, Options)
        {
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;
        }

        protected override void Create()
        {
            base.Create();
            Point3List iPolygon = new Point3List();

            // The arrowhead sits at the top of the radius-0.1 circle, spanning y 0.07 to 0.13 and
            // pointing toward +X.
            iPolygon.Add(new Point3(0.0f, 0.13f, 0));
            iPolygon.Add(new Point3(0.045f, 0.1f, 0));
            iPolygon.Add(new Point3(0f, 0.07f, 0));
            GraphicsLibrary.Instance.InsertPolygon(iPolygon.ToArray());

            // Arc of radius 0.1 around the origin that forms the curved body. LINE is part of the
            // content type because of this arc.
            GraphicsLibrary.Instance.InsertEllipticalArc(Point3.Zero, new Point3(0.1f, 0, 0), new Point3(0, 0.1f, 0), 0.25f, 0.166666666666f);

            // The line width scales with the same manipulator ratio as the shape, so the arc's
            // thickness stays in proportion. Unlike the straight arrow, no rotation from
            // _Orientation is applied.
            Single MRatio = ToManScaleRatio(Harness.Core.Settings.Settings.Common.ManipulatorSize);
            GraphicsLibrary.Instance.SetLineWidth(0.0035f * MRatio);

            Construction.Scale = new Vector3(ToManScaleRatio(Harness.Core.Settings.Settings.Common.ManipulatorSize));
        }
    }
}
