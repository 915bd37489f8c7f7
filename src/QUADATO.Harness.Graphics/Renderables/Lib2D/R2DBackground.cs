/*
 * Draws a background as a rectangular outline running from the local origin to the stored
 * background size. The constructors and SetBackgroundProps set the size and line style, and each
 * change requests an update so Create rebuilds the outline from the current values.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    using Common;
    using Core;
    using Core.Serialization;
    using Core.Serialization.Interfaces;
    using MathLib;
    using MathLib.Lists;
    using MathLib.Styling;
    using Core.Attributes;
    using QUADATO.Harness.Common.Persistence;

    [SerializedClass("r2_background")]
    [System.Serializable]
    public class R2DBackground : BaseUserStaticRenderable
    {
        [Serialized("bg")]
        protected BackgroundSize _BSize;

        #region  Constructors & Destructors

        public R2DBackground()
        {
            _ContentType = GRAPH_TYPE.LINE;
        }

        public R2DBackground(BackgroundSize bsize)
        {
            // Copies the given size, so later changes to the caller's object leave this background
            // unchanged; SetBackgroundProps and the Size setter keep the instance passed in
            // instead.
            _BSize = bsize.Clone();
            _ContentType = GRAPH_TYPE.LINE;
        }

        public R2DBackground(float BackgroundWidth, float BackgroundHeight)
        {
            _BSize = new BackgroundSize();
            _BSize.Size = new Point3(BackgroundWidth, BackgroundHeight, 0);
            _ContentType = GRAPH_TYPE.LINE;
        }

        /// <summary>
        /// Runs the size constructor first, then applies the line style on top of it.
        /// </summary>
        public R2DBackground(BackgroundSize bsize, float Width, LPattern Pattern, FlexColor Color) : this(bsize)
        {
            _Width = Width;
            _Pattern = Pattern;
            _Color = Color;
        }


        public R2DBackground(float BackgroundWidth, float BackgroundHeight, float Width, LPattern Pattern, FlexColor Color)
            : this(BackgroundWidth, BackgroundHeight)
        {
            _Width = Width;
            _Pattern = Pattern;
            _Color = Color;
        }

        #endregion

        #region Rendering

        [Editable(Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.BackgroundEditor", Name = "pgnSize", Description = "pgdSize", Category = "pgcAdvanced")]
        public BackgroundSize Size
        {
            get { return _BSize; }
            set { _BSize = value; _TryUpdate(RenderableUpdateType.Geometry); }
        }

        public void SetBackgroundProps(BackgroundSize backgroundSize, float width, LPattern pattern, FlexColor color)
        {
            this._BSize = backgroundSize;
            this._Width = width;
            this._Pattern = pattern;
            this._Color = color;
            // Flags both geometry and properties because the size and the style change together
            // here.
            _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
        }

        protected override void Create()
        {
            base.Create();
            Point3List plist = new Point3List();
            plist.Add(new Point3(0, 0, 0));
            plist.Add(new Point3(0, _BSize.Size.Y, 0));
            plist.Add(new Point3(_BSize.Size.X, _BSize.Size.Y, 0));
            plist.Add(new Point3(_BSize.Size.X, 0, 0));
            // Repeating the origin closes the outline; a size of 0.297 by 0.21 gives (0,0),
            // (0,0.21), (0.297,0.21), (0.297,0) and back to (0,0).
            plist.Add(new Point3(0, 0, 0));
            // Width and pattern are set before the polyline is inserted so that it is drawn with
            // them.
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern);
            GraphicsLibrary.Instance.InsertPolyline(plist.ToArray());
        }

        /// <summary>
        /// Flipping is ignored, so the outline stays anchored at the origin.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }

        #endregion

    }
}
