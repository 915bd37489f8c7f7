namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    using QUADATO.Harness.Core.Attributes;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.MathLib;
    using QUADATO.Harness.MathLib.Styling;

    /// <summary>
    /// Иерархия классов, поддерживающих шаблоны заполнения.
    /// </summary>
    public abstract class BaseTransform2DFilledRenderable : BaseTransform2DVHSyncRenderable, IFillableRenderable, I2DFillingExportable
    {
        /// <summary>
        /// Шаблон заполнения примитива.
        /// </summary>
        [Harness.Common.Persistence.Serialized("fill")]
        protected FlexFill _Fill;
        /// <summary>
        /// Флаг для ручного определения того, стоит ли игнорировать команду приближения.
        /// </summary>
        [Harness.Common.Persistence.Serialized("dnizoom")]
        protected bool _doNotIgnoreZoomable;

        /// <inheritdoc />
        public BaseTransform2DFilledRenderable()
        {
            // Both constructors call Init, so every instance starts with a disabled fill and the
            // zoom flag off, whichever base constructor ran.
            Init();
        }

        /// <inheritdoc />
        public BaseTransform2DFilledRenderable(long refkey)
            : base(refkey)
        {
            Init();
        }

        /// <summary>
        /// Runs after the base constructor, so these defaults override anything the base set in
        /// these two fields.
        /// </summary>
        private void Init()
        {
            // The fill starts disabled, so nothing is filled until Fill or FillEnable turns it on.
            _Fill = new FlexFill(false);
            _doNotIgnoreZoomable = false;
        }

        /// <summary>
        /// Получает или задает значение, определяющее, будет ли примтиив игнорировать команду типа зумирования примитива.
        /// </summary>
        public bool DoNotIgnoreZoomable
        {
            get
            {
                return _doNotIgnoreZoomable;
            }

            set
            {
                // No update is requested here; the new value only takes effect at the next
                // SetLineWidth call.
                _doNotIgnoreZoomable = value;
            }
        }

        /// <summary>
        /// Получает или задает свойства заполнения примитива.
        /// </summary>
        public FlexFill Fill
        {
            get
            {
                return _Fill;
            }

            set
            {
                _Fill = value;

                // Every fill change requests both a geometry and a properties refresh, as the
                // other fill setters below also do.
                _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
            }
        }

        /// <summary>
        /// Получает или задает значение, определяющее, стоит ли производить заполнение данного примитива.
        /// </summary>
        [Editable(Name = "pgnFillEnable", Description = "pgdFillEnable", Category = "pgcAppearance")]
        public bool FillEnable
        {
            get
            {
                return _Fill.Enable;
            }

            set
            {
                _Fill.Enable = value;

                _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
            }
        }

        /// <summary>
        /// Получает или задает шаблон штриховки примитива.
        /// </summary>
        [Editable(Name = "pgnFillHatchPattern", Description = "pgdFillHatchPattern", Category = "pgcAppearance")]
        public FPattern FillPattern
        {
            get
            {
                return _Fill.Pattern;
            }

            set
            {
                _Fill.Pattern = value;

                _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
            }
        }

        /// <summary>
        /// Получает или задает цвет фона.
        /// </summary>
        [Harness.Common.Uvp.UvcProperty("uvcFillBackgroundColor")]
        [Editable(Name = "pgnFillBackgroundColor", Description = "pgdFillBackgroundColor", Category = "pgcAppearance")]
        public FlexColor FillBackgroundColor
        {
            get
            {
                return _Fill.BackgroundColor;
            }

            set
            {
                _Fill.BackgroundColor = value;

                _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
            }
        }

        /// <summary>
        /// Получает или задает цвет линий, использующихся для заполнения.
        /// </summary>
        [Harness.Common.Uvp.UvcProperty("uvcFillColor")]
        [Editable(Name = "pgnFillColor", Description = "pgdFillColor", Category = "pgcAppearance")]
        public FlexColor FillColor
        {
            get
            {
                return _Fill.FillColor;
            }

            set
            {
                _Fill.FillColor = value;

                _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
            }
        }

        /// <inheritdoc />
        protected override bool OnChangingColorInternal(FlexColor color, bool set)
        {
            // While a color is being set, the content is switched to LINE; OnChangedColorInternal
            // always switches it back to DEFAULT, so these two calls must come in pairs.
            if(set)
            {
                _CurrentContent = GRAPH_TYPE.LINE;
            }

            return false;
        }

        /// <inheritdoc />
        protected override void OnChangedColorInternal(FlexColor color, bool set)
        {
            _CurrentContent = GRAPH_TYPE.DEFAULT;

            // A properties refresh is requested only when set is false; when set is true, no
            // refresh is requested here.
            if(!set)
            {
                _TryUpdate(RenderableUpdateType.Properties);
            }
        }

        /// <summary>
        /// Метод, позволяющий установить толщину линии с учетом зумирования.
        /// </summary>
        protected virtual void SetLineWidth()
        {
            // With the flag off (the default), only _Width is passed and the zoom-dependent
            // ZoomableLineWidth is not used.
            if(_doNotIgnoreZoomable)
            {
                GraphicsLibrary.Instance.SetLineWidth(
                    _Width,
                    ZoomableLineWidth);
            }
            else
            {
                GraphicsLibrary.Instance.SetLineWidth(_Width);
            }
        }
    }
}
