/*
 * Draws one straight line of the given Width, starting at the local origin, pointing along +x when
 * on the left side or along -x otherwise, and turned by AngleToHorizontal. Width and Length
 * setters request a geometry update, while the side and angle decide only the line's direction.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2dccoating")]
    public class R2DCCoating : BaseTransform2DFixedGripRenderable
    {
        [Serialized("width")]
        protected float _width;
        [Serialized("length")]
        protected float _length;
        [Serialized("lside")]
        protected bool _leftSide;

        [Serialized("atohor")]
        protected float _angleToHorizontal;

        public R2DCCoating() : base()
        {
            Initialize();
        }

        private void Initialize()
        {
            _ContentType = GRAPH_TYPE.LINE;
            _childrenZOrder = true;
        }

        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.SetLineWidth(Width, true);
            GraphicsLibrary.Instance.SetColor(GRAPH_TYPE.LINE, Color);

            Point2 moveHomePointsCenter = Point2.Zero;
            // For length 3 on the left side the vector is (3,0) before rotation; on the right side
            // it is (-3,0).
            Vector2 toEnd = _leftSide ? _length * Vector2.UnitX : _length * Vector2.NegativeUnitX;
            toEnd = toEnd.GetRotated(_angleToHorizontal);
            Point2 end = moveHomePointsCenter + toEnd;

            GraphicsLibrary.Instance.InsertLine(moveHomePointsCenter, end);
        }

        public float Width
        {
            get => _width;
            set
            {
                // Width must be above zero, while Length below accepts zero and so allows a
                // zero-length line.
                if (value > 0)
                {
                    _width = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        public float Length
        {
            get => _length;
            set
            {
                if (value >= 0)
                {
                    _length = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        public bool OnLeftSide
        {
            get => _leftSide;
            set
            {
                _leftSide = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        /// <summary>
        /// OnRightSide is only the negation of OnLeftSide and shares its field.
        /// </summary>
        public bool OnRightSide
        {
            get => !OnLeftSide;
            set => OnLeftSide = !value;
        }

        public float AngleToHorizontal
        {
            get => _angleToHorizontal;
            // Unlike the other setters, this requests no update, so a new angle appears only when
            // the geometry is next rebuilt.
            set => _angleToHorizontal = value;
        }
    }
}
