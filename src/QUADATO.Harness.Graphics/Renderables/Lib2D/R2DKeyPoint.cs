/*
 * Defines the small marker renderables drawn on top of 2D shapes: key points, dimension key
 * points, clip points and grip points. Each sets its color and render priority in its constructor.
 * In Create, each lets the base class run first and then issues its own GraphicsLibrary calls, so
 * its marker is inserted after whatever the base emits. Clip and grip points size their markers
 * from the common settings through ToManScaleRatio, which each overrides to shrink the base ratio.
 * Grip points carry the IGrippable they belong to, an index on it and an option value. R2DLine,
 * R2DPoint and R2DSpline read these in ModifyPoint to decide which stored point a move changes.
 */
using System;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.NonInclude;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// Key point in solid opaque red, built with false as the base's last flag; the shorter
    /// constructor passes -1 as the link index.
    /// </summary>
    public class R2DKeyPoint : KeyPoint_NI
    {
        public R2DKeyPoint(Point3 Center, IRenderable lnk)
            : this(Center, lnk, -1)
        {
            _RenderPriority = 1;
        }
        public R2DKeyPoint(Point3 Center, IRenderable lnk, int lnkIndex)
            : base(Center, lnk, lnkIndex, new FlexColor(1.0f, 0.0f, 0.0f, 1.0f), false)
        {
            _RenderPriority = 1;
        }
    }
    /// <summary>
    /// Key point whose color comes from the caller; after the base output it also adds a tiny line.
    /// </summary>
    public class R2DDimensionKeyPoint : KeyPoint_NI
    {

        public R2DDimensionKeyPoint(Point3 Center, IRenderable lnkRenderable, int lnkIndex, FlexColor color)
            : base(Center, lnkRenderable, lnkIndex, color, false)
        {

        }

        protected override void Create()
        {
            base.Create();
            // Adds a line from the center to a point 0.00001 units lower in X, so the key point
            // carries a segment of almost zero length in addition to what base.Create inserts.
            GraphicsLibrary.Instance.InsertLine(_Center, new Point3(_Center.X - .00001f, _Center.Y, _Center.Z));
        }


    }

    /// <summary>
    /// Gray plus-in-circle marker tied to a 2D layer renderable by a clip index.
    /// </summary>
    public class R2DClipPoint : BaseRenderable_NI
    {
        private Point3 _center;

        private BaseTransform2DLayerRenderable _rndrLink;

        public Point3 Center
        {
            get { return _center; }
            set { _center = value; }
        }

        private const float CLIPPOINT_SIZE = .1f;

        private int _clpInd;

        public int Index
        {
            get { return _clpInd; }
        }

        public BaseTransform2DLayerRenderable RndrLink
        {
            get { return _rndrLink; }
        }



        /// <summary>
        /// Sets mid-gray color, render priority 1 and marker content type, and also calls
        /// MortifyRenderable(true) during construction.
        /// </summary>
        public R2DClipPoint(Point3 Center, BaseTransform2DLayerRenderable rndrLink, int clpInd)
        {
            _Color = new FlexColor(.5f, .5f, .5f, 1.0f);
            _center = Center;
            _rndrLink = rndrLink;
            _clpInd = clpInd;
            _RenderPriority = 1;
            MortifyRenderable(true);
            _ContentType = GRAPH_TYPE.MARKER;
        }

        public override void Dispose()
        {
            // The link is cleared before base disposal, so RndrLink returns null afterwards.
            _rndrLink = null;
            base.Dispose();
        }

        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.InsertMarker(_center);
            // Marker size follows the KeyPointRadius setting, passed through the override below so
            // it ends up at a third of the base ratio.
            GraphicsLibrary.Instance.SetMarkerSize(ToManScaleRatio(Settings.Common.KeyPointRadius));
            GraphicsLibrary.Instance.SetMarkerSymbol(MSymbol.PlusCircle);
        }

        protected override float ToManScaleRatio(CommonSettings.ManipSize manSize)
        {
            // Example: if the base returns 0.9 for the setting, the clip marker size is 0.3.
            return base.ToManScaleRatio(manSize) / 3;
        }
    }

    /// <summary>
    /// Black marker for one editable point of an IGrippable shape; it is not selectable and not
    /// shown in the tree.
    /// </summary>
    public class R2DGripPoint : BaseTransformRenderable_NI
    {

        private Point3 _center;

        public Point3 Center
        {
            get { return _center; }
            // Moving the grip requests a geometry update so the marker is redrawn at the new
            // center.
            set { _center = value; _TryUpdate(RenderableUpdateType.Geometry); }
        }

        private IGrippable _rndr;

        public IGrippable Renderable
        {
            get { return _rndr; }
        }

        private int _gripRndrInd;

        public int RndrGripIndex
        {
            get { return _gripRndrInd; }
        }

        /// <summary>
        /// Options are kept as a raw int; Options casts to and from Grip2DOption, while OptionsInt
        /// returns the stored number unchanged.
        /// </summary>
        private int _options;

        public Grip2DOption Options
        {
            get { return (Grip2DOption)_options; }
            set { _options = (int)value; }
        }

        public int OptionsInt
        {
            get { return _options; }
        }



        /// <summary>
        /// The enum overload only casts the options and forwards to the int constructor.
        /// </summary>
        public R2DGripPoint(IGrippable renderableLink, Point3 center, Grip2DOption options, int rndrGripIndex)
            : this(renderableLink, center, (int)options, rndrGripIndex)
        {

        }

        public R2DGripPoint(IGrippable renderableLink, Point3 center, int options, int rndrGripIndex)
        {
            _center = center;
            _rndr = renderableLink;
            _options = options;
            _gripRndrInd = rndrGripIndex;
            _Selectable = false;
            _TreeNodeVisible = false;
            _Color = new FlexColor(0.0f, 0.0f, 0.0f, 1.0f);
            _RenderPriority = 1;
            _ContentType = GRAPH_TYPE.MARKER;
        }

        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.InsertMarker(_center);
            GraphicsLibrary.Instance.SetMarkerSize(ToManScaleRatio(Settings.Common.GripPointSize));

            // Only an options value exactly equal to Position draws a star-triangle; any other
            // value, such as Leftmost, Rightmost or Control, draws a star-square.
            if (_options == (int)Grip2DOption.Position)
                GraphicsLibrary.Instance.SetMarkerSymbol(MSymbol.StarTriangle);
            else
                GraphicsLibrary.Instance.SetMarkerSymbol(MSymbol.StarSquare);

        }

        protected override float ToManScaleRatio(CommonSettings.ManipSize manSize)
        {
            // Grip markers use half the base ratio, compared with a third for clip points.
            return base.ToManScaleRatio(manSize) / 2;
        }

        /// <summary>
        /// Maps the ManipulatorSize setting to a factor from 0.5 for Small up to 2 for Large, with
        /// 1 for Normal and for any value not listed.
        /// </summary>
        private float GetManScaleRatio()
        {
            switch (Settings.Common.ManipulatorSize)
            {
                case CommonSettings.ManipSize.Small:
                    return .5f;
                case CommonSettings.ManipSize.Half:
                    return .75f;
                case CommonSettings.ManipSize.Normal:
                    return 1f;
                case CommonSettings.ManipSize.High:
                    return 1.5f;
                case CommonSettings.ManipSize.Large:
                    return 2;
                default:
                    return 1;
            }
        }
    }
}
