/*
 * A linear measurement renderable: a MeasureLinearGeometry drawn from a start point to an end
 * point with text, in a fixed measure style of red stippled lines and black text. The scene node's
 * translation holds the start point. The geometry keeps the end point in node-local coordinates,
 * so From, To and UpdateTranslation convert between the two. Translate, rotate, scale and quality
 * actions are disabled. The constructor subscribes to global position and size events, and Dispose
 * removes both subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    public class R3DMeasure : R3DBaseTransformRenderable
    {
        /// <summary>
        /// Either created by CreateGeometries or, when still unset, taken from the scene node in
        /// SetUpGeometries. Text, To and UpdateTranslation all read it.
        /// </summary>
        private MeasureLinearGeometry _geometry = null;
        protected R3DMeasure() : base()
        {
            _disabledActions = RenderableActionType.Translate | RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Quality;
        }

        public R3DMeasure(string text, Point3 from, Point3 to, IRenderableParams param) : base(param)
        {
            _disabledActions = RenderableActionType.Translate | RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Quality;
            // _geometry is read here, so it must already be set by the time the base constructor
            // returns.
            _geometry.Text = text;
            UpdateTranslation(from, to);
            Style = new Style("measure").ChangeDiffuse(FlexColor.White, false)
                                        .ChangeLineColor(FlexColor.Red, false)
                                        .ChangeLinePattern(LPattern.STIPPLE_5_4, false)
                                        .ChangeFont(FlexFont.Default, false)
                                        .ChangeFontColor(FlexColor.Black, false);
            // Removed again in Dispose; a measure that is never disposed stays registered with the
            // singleton provider.
            Singleton<EventProvider>.Instance.Register(NamedEvents.PositionChanged, Parent_PositionChanged);
            Singleton<EventProvider>.Instance.Register(NamedEvents.SizeChanged, Window_SizeChanged);
        }

        public override void Dispose()
        {
            Singleton<EventProvider>.Instance.DeRegister(NamedEvents.PositionChanged, Parent_PositionChanged);
            Singleton<EventProvider>.Instance.DeRegister(NamedEvents.SizeChanged, Window_SizeChanged);
            base.Dispose();
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            // Reuses an existing geometry, so repeated calls yield the same instance. A new
            // geometry starts with both points at zero.
            if (_geometry == null)
                _geometry = new MeasureLinearGeometry(Point3.Zero, Point3.Zero);
            yield return _geometry;
        }

        protected override void SetUpGeometries()
        {
            if (_geometry != null)
                return;

            // When no geometry is held yet, takes the first MeasureLinearGeometry of exactly that
            // type already on the node, or null if there is none.
            _geometry = _SceneNode.Geometries.ExactType<MeasureLinearGeometry>().FirstOrDefault();
        }

        public string Text
        {
            get
            {
                return _geometry.Text;
            }
            set
            {
                _geometry.Text = value;
            }
        }

        public Point3 From
        {
            get
            {
                // The start point is the node translation itself.
                return _SceneNode.Translation;
            }
            set
            {
                UpdateTranslation(value, To);
            }
        }

        public Point3 To
        {
            get
            {
                // Maps the locally stored end point back to world space through the node matrix.
                return _SceneNode.Matrix * _geometry.EndPoint;
            }
            set
            {
                UpdateTranslation(From, value);
            }
        }

        public FlexFont Font
        {
            get
            {
                // Falls back to FlexFont.Default when the style sets no font.
                return Style.Font.HasValue ? Style.Font.GetValueOrDefault() : FlexFont.Default;
            }
            set
            {
                Style = Style.ChangeFont(value, true);
            }
        }

        private void Parent_PositionChanged(object sender, EPEventArg e)
        {
        }

        private void Window_SizeChanged(object sender, EPEventArg e)
        {
            // A window resize makes the geometry refresh itself.
            _geometry.Update();
        }

        private void UpdateTranslation(Point3 start, Point3 end)
        {
            // The translation must be set before the inverse is taken, so that the end point is
            // made local to the new start. For example, from (1,0,0) to (3,0,0) with no rotation
            // or scale gives EndPoint (2,0,0).
            _SceneNode.Translation = start;
            _geometry.StartPoint = Point3.Zero;
            _geometry.EndPoint = _SceneNode.Matrix.Inverse() * end;
        }
    }
}
