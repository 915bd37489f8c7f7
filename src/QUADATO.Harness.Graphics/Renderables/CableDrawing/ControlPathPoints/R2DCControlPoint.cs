/*
 * A control point marker in a cable drawing. It draws a dotted cross with an arc at its center and
 * writes its Id as text at the origin. Drawing is skipped entirely while _size is zero or
 * negative, and the constructor sets it to 0. Changing Center or Id requests a geometry update
 * through _TryUpdate.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing.ControlPathPoints
{
    /// <summary>
    /// Represents a ControlPoint in the CableDrawing
    /// </summary>
    [SerializedClass("r2dccontrolpoint")]
    public class R2DCControlPoint : R2DCBaseLinePoint
    {
        private string _Id;

        public R2DCControlPoint() : base()
        {
            Initialize();
        }

        private void Initialize()
        {
            // A size of zero keeps the point invisible until a positive size is assigned.
            _size = 0f;
            _Id = string.Empty;
            _childrenZOrder = true;
            _ContentType |= GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE;
        }

        protected override void Create()
        {
            base.Create();

            // Returns after base.Create, so a point with no size adds none of the cross, arc or
            // label.
            if(_size <= 0f)
            {
                return;
            }

            // Colour, width and a dotted line pattern are set before inserting, so they apply to
            // the lines and arc that follow.
            GraphicsLibrary.Instance.SetColor(GRAPH_TYPE.LINE, Color);
            GraphicsLibrary.Instance.SetLineWidth(LineWidth, false);
            GraphicsLibrary.Instance.SetLinePattern(LinePattern, LCap.DOT, LCap.DOT);

            // For example, _size 4 gives lines from -4 to 4 on both axes and an arc of radius 2.
            GraphicsLibrary.Instance.InsertLine(new Point3(-_size, 0, 0), new Point3(_size, 0, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(0, -_size, 0), new Point3(0, _size, 0));

            GraphicsLibrary.Instance.InsertEllipticalArc(new Point3(0, 0, 0), new Point3(_size * 0.5f, 0, 0), new Point3(0, _size * 0.5f, 0));
            GraphicsLibrary.Instance.InsertText(Point3.Zero, _Id, FlexFont.Default, true, true);
        }

        /// <summary>
        /// The center is multiplied by the inverse of Transform.Matrix, giving exactly one key
        /// point.
        /// </summary>
        protected override IEnumerable<Point3> CalculateKeyPoints() => new Point3[1] { this.Transform.Matrix.Inverse() * this.Center.ToPoint3() };

        public override Point2 Center
        {
            // The center is read from the x and y of Position's translation.
            get =>  Position.Translation.ToPoint3().ToPoint2();
            set
            {
                // Translates by the difference between the new point and the current translation,
                // so only the offset changes. For example, going from (2,3) to (5,3) translates by
                // (3,0,0).
                Vector3 diff = Position.Translation;
                Position.TranslateBy(value.ToPoint3().ToVector3() - diff);
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public string Id
        {
            get => _Id;
            set
            {
                // A null Id is stored as an empty string, so the text insert never receives null.
                _Id = value ?? string.Empty;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
    }
}
