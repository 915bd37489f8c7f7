/*
 * Represents a marker at a fixed 3D point that is tied to another renderable through a link and an
 * index. The constructors fill the base-class styling fields and hide the marker from the tree
 * view. Create draws it through the shared GraphicsLibrary as a block-symbol marker, sized from
 * the key-point radius setting at one third of the usual manipulator scale.
 */
namespace QUADATO.Harness.Graphics.NonInclude
{
    using QUADATO.Harness.Common.Interfaces;
    using QUADATO.Harness.Common.Persistence;
    using QUADATO.Harness.Core;
    using QUADATO.Harness.Core.Interfaces;
    using QUADATO.Harness.Core.Serialization.Interfaces;
    using QUADATO.Harness.Core.Settings;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using MathLib;

    public class KeyPoint_NI : BaseRenderable_NI, IKeyPoint, IRenderableLink, IRenderable, ISelectableHl<IRenderable>, ISelectable<IRenderable>, ITreeEntityDescriptor<IRenderable>, ITreeEntity<IRenderable>, IIDentifiable, IParentOf<IRenderable>, IChildOf<IRenderable>, INameable, IFlexSerializable, ICustomSerializable, IBoundable, IBatchEditable, IWithKeypoints
    {
        protected Point3 _Center;
        protected IRenderable _link;
        protected int _linkIndex;

        /// <summary>
        /// By default the marker is opaque red (RGBA 1, 0, 0, 1) and cannot be selected.
        /// </summary>
        public KeyPoint_NI(Point3 center, IRenderable lnk, int lnkIndex) : this(center, lnk, lnkIndex, new MathLib.Styling.FlexColor(1f, 0f, 0f, 1f), false)
        {
        }

        public KeyPoint_NI(Point3 center, IRenderable lnk, int lnkIndex, MathLib.Styling.FlexColor color, bool selectable)
        {
            this._Color = color;
            this._Selectable = selectable;
            this._Center = center;
            this._link = lnk;
            this._linkIndex = lnkIndex;
            this._SelectionPriority = 0x7fffd8ef;
            this._ContentType = GRAPH_TYPE.MARKER;
            // The marker is kept out of the tree view, so it appears only in the drawing.
            base._TreeNodeVisible = false;
        }

        public Point3 Center =>
            this._Center;

        public IRenderable Link
        {
            get => 
                this._link;
            set => 
                this._link = value;
        }

        public int LinkIndex
        {
            get => 
                this._linkIndex;
            set => 
                this._linkIndex = value;
        }

        /// <summary>
        /// Every key point gets the same name, so names never tell two key points apart.
        /// </summary>
        public override void GenerateName()
        {
            base.Name = "KP";
        }

        /// <summary>
        /// Base Create runs first. The size and symbol calls come after InsertMarker for this
        /// point.
        /// </summary>
        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.InsertMarker(this._Center);
            GraphicsLibrary.Instance.SetMarkerSize(this.ToManScaleRatio(Settings.Common.KeyPointRadius));
            GraphicsLibrary.Instance.SetMarkerSymbol(MSymbol.block);
        }

        /// <summary>
        /// Example: if the base ratio for the radius setting is 0.9, the marker uses 0.3.
        /// </summary>
        protected override float ToManScaleRatio(CommonSettings.ManipSize manSize) => 
            (base.ToManScaleRatio(manSize) / 3f);
    }
}
