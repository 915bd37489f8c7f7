/*
 * Print-frame text that keeps a single grip and records where that grip was last dragged. _lastPos
 * starts as Point2.Invalid, is set on every ModifyPoint from the world drag location, and can be
 * set or reset by callers through UpdateLastPosition and ResetLastPosition.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [SerializedClass("r2dpagenumber")]
    public class R2DPrintFrameText : R2DText
    {
        /// <summary>
        /// Last grip position in 2D; Point2.Invalid means none has been recorded.
        /// </summary>
        protected Point2 _lastPos = MathLib.Point2.Invalid;
        public R2DPrintFrameText()
        {

        }

        public R2DPrintFrameText(Point3 position, float rotation, string text, TextBrackets brackets, FlexFont font,
            FlexLocation location, bool register)
            : base(position, rotation, text, brackets, font, location, register)
        {
        }

        public R2DPrintFrameText(Point3 position, float rotation, string text, TextBrackets brackets, FlexFont font,
            FlexLocation location,
            FlexColor color,
            bool register) : this(position, rotation, text, brackets, font, location, register)
        {
        }

        public R2DPrintFrameText(Point3 position, float rotation, Point3 point1, Point3 point2, TextBrackets brackets, FlexFont font, FlexLocation location, bool register, bool showUnits)
            : base(position, rotation, point1, point2, brackets, font, location, register, showUnits)
        {
        }

        #region Methods

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            // Grips added by the base class are discarded, leaving one grip at the origin with the
            // type from GripPointType.
            _GripPoints.Clear();
            _GripPoints.Add(Point3.Zero, GripPointType);
            UpdateGripPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // The drag position is recorded before the base call handles the move itself.
            _lastPos = WLocation.ToPoint2();
            base.ModifyPoint(RGrip, WLocation);
        }

        public void ResetLastPosition()
        {
            _lastPos = MathLib.Point2.Invalid;
        }

        public void UpdateLastPosition(Point2 position)
        {
            _lastPos = position;
        }

        #endregion
        #region Properties
        public Point2 LastPos => _lastPos;

        public override Grip2DOption GripPointType => Grip2DOption.HA_W_HB_W_VA_W_VB_W;
        #endregion
    }
}
