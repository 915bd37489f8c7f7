/*
 * Represents an imported graphic subsymbol that draws lines, filled faces and markers from its
 * visible sub-entities. Line width follows zoom by default, the fill starts disabled, and the
 * marker content flag is kept in step with MarkerVisible through UpdateContentType.
 * UpdateParameters and color changes push the marker and fill styles to GraphicsLibrary.Instance.
 * Loading turns markers on whenever a marker size of zero or more was stored.
 */
using System;
using System.Linq;

using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Core;   // MSymbol
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// Imported Vector Subsymbol Graphics
    /// </summary>
    [Serializable]
    [SerializedClass("r2_isubsym")]
    public class ImportedVectorSubSymbolGraphics : ImportedVectorSubSymbol, IImportedVectorGraphicsRenderable, IFillableRenderable, I2DFillingExportable, ILineGraphTypeRenderable
    {
        [Serialized("m_ms")]
        public MSymbol _markerSymbol;   // symbol of the marker
        [Serialized("m_vis")]
        public bool _markerVisible; // markers are shown if set to true

        /// <summary>
        /// -1 means no size is set. UpdateParameters and AfterDeserialize treat only values of 0 or
        /// more as set.
        /// </summary>
        [Serialized("m_sz")]
        public float _markerSize = -1;  // size of the markers
        [Serialized("fill")]
        protected FlexFill _fill;


        public ImportedVectorSubSymbolGraphics() 
        {
            Init(FlexColor.Invalid);
        }

        /// <summary>
        /// Init runs first and resets _fill, so the fill passed in has to be assigned after it. The
        /// FACE flag that Init added is then cleared for this constructor.
        /// </summary>
        public ImportedVectorSubSymbolGraphics(Point3 SymbolPosition, float Width, LPattern Pattern, FlexColor Color, FlexFill FillStyle = new FlexFill()) : base(SymbolPosition, Width, Pattern)
        {
            Init(Color);
            _fill = FillStyle;
            unchecked
            {
                _ContentType &= ~GRAPH_TYPE.FACE;
            }
        }

        /// <summary>
        /// The MARKER flag added here stays until UpdateContentType runs, through MarkerVisible or
        /// AfterDeserialize.
        /// </summary>
        public void Init(FlexColor color)
        {
            _zoomableLines = true; // line width changes dynamically on zoom unless it is explicity set to false (_w property)
            _fill = new FlexFill(false);
            _ContentType |= (GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.MARKER);
            Color = color;
        }

        public FlexFill Fill => _fill;

        public float MarkerSize
        {
            get { return _markerSize; }
            set { _markerSize = value; }
        }
        
        public MSymbol MarkerSymbol
        {
            get { return _markerSymbol; }
            set { _markerSymbol = value; }
        }

        public bool MarkerVisible
        {
            get { return _markerVisible; }
            set
            {
                // Changing visibility rebuilds the content flags and then asks for a full update,
                // so the change gets drawn.
                _markerVisible = value;
                UpdateContentType();
                _TryUpdate(RenderableUpdateType.All);
            }
        }

        protected override void Create()
        { 
            base.Create();        

            foreach (BaseEntity ent in _subEntities)
            {
                // Hidden sub-entities are not drawn at all.
                if (!ent.Visible) continue;
                ent.Create();
            }
        }

        protected override void UpdateParameters()
        {
            base.UpdateParameters();

            // Marker
            if (MarkerSize >= 0)
            {
                GraphicsLibrary.Instance.SetMarkerSymbol(MarkerSymbol);
                GraphicsLibrary.Instance.SetMarkerSize(MarkerSize);
            }

            // Filling
            if (_fill.Enable)
            {
                GraphicsLibrary.Instance.SetFaceStyle(_fill.Pattern, _fill.BackgroundColor, _fill.FillColor);
            }
        }

        protected override void OnChangedColorInternal(FlexColor color, bool set)
        {
            // With fill enabled, the face style is applied again inside an Open/Close pair before
            // the base handles the color change.
            if (_fill.Enable)
            {
                Open();
                GraphicsLibrary.Instance.SetFaceStyle(_fill.Pattern, _fill.BackgroundColor, _fill.FillColor);
                Close();
            }
            base.OnChangedColorInternal(color, set);
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            // A stored size of 0 or more forces markers on even if the saved flag was false, and
            // the content flags are then rebuilt from that flag.
            if (MarkerSize >= 0)
                _markerVisible = true;

            UpdateContentType();
        }


        /**
         * Only sets Markers at the moment.
         */ 
        private void UpdateContentType()
        {
            if (_markerVisible)
                _ContentType |= GRAPH_TYPE.MARKER;
            else
                unchecked
                {
                    _ContentType &= ~GRAPH_TYPE.MARKER;
                }
        }
    }
}
