/*
 * Draws a dimension polyline: a measure label on each segment and, when there are more than two
 * points, a total-length text just past the last point. Points are held in local coordinates, and
 * the Points property converts them through _pTransform in both directions. Setting Points
 * requests a geometry update. Create removes the old children, rebuilds all of them, and moves the
 * construction origin to the first point. The single display property formats every length.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    public class R2DMeasure : BaseTransform2DVHSyncRenderable
    {
        protected  Point3List _points;

        protected const float MARGIN_X = -0.05f;
        protected const float MARGIN_Y = -0.15f;

        public Point3List Points
        {
            get { return _points.ToTransformed(_pTransform.Matrix); }
            // Stored through the inverse transform, so the getter's forward transform returns the
            // same world points that were set.
            set { _points = value.ToTransformed(_pTransform.Matrix.Inverse()); _TryUpdate(RenderableUpdateType.Geometry); }
        }

        private Property _prop;
        private FlexFont _font;

        public R2DMeasure(Point3List pts, FlexFont font, Property dispProp)
        {
            _points = pts;
            _font = font;

            _prop = dispProp;

            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
        }

        public R2DMeasure(Point3List pts, FlexFont font, float width, LPattern pattern, FlexColor color, Property dispProp) : this(pts, font, dispProp)
        {
            _font = font;
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }

        protected override void Create()
        {
            // Null or empty lists draw nothing. A single point draws no segment, but it still sets
            // the translation.
            if (_points != null && _points.Count > 0)
            {
                base.Create();
                // Old children are removed first, so a rebuild does not stack new labels on top of
                // the old ones.
                GraphicsLibrary.Instance.DeleteChildren(this);

                float dTotalLength = 0f;

                for (int ixSeg = 0; ixSeg < _points.Count - 1; ixSeg++)
                {
                    float dLength = MathUtils.Abs((_points[ixSeg + 1] - _points[ixSeg]).ToVector3().Length);

                    // A length is formatted by writing it into the shared property and reading the
                    // display string back; the property keeps the last value written.
                    _prop.ValueHolder.NumVal = dLength;
                    string sTextToInsert = _prop.GetDisplayValue();

                    GraphicsLibrary.Instance.InsertMeasure(sTextToInsert, _points[ixSeg], _points[ixSeg + 1], _font, FlexColor.Gray80, new FlexColor(1f, 1f, 0.85f), FlexColor.Gray40, true, true);

                    dTotalLength += dLength;
                }

                // The total appears only for two or more segments, since a single segment's own
                // label already shows it.
                if (_points.Count > 2)
                {
                    _prop.ValueHolder.NumVal = dTotalLength;
                    string sTotalLength = _prop.GetDisplayValue();

                    // The offset runs along the last segment's direction. For example, a segment
                    // pointing along +x gives (0.08, 0, 0) in window units, which the next steps
                    // turn into a world offset from the last point.
                    Vector3 vTemp = (Vector3)(_points[_points.Count - 1] - _points[_points.Count - 2]);
                    Vector3 vMargin = new Vector3(0.08f, 0.08f, 0f);
                    vTemp.Normalize();

                    Point3 pTemp = (vTemp * vMargin).ToPoint3();

                    // Subtracting the world image of the window origin leaves only the world-space
                    // size of the window offset.
                    pTemp = GraphicsLibrary.Instance.WindowToWorld(this, pTemp) - GraphicsLibrary.Instance.WindowToWorld(this, Point3.Zero);

                    pTemp += _points[_points.Count - 1];

                    GraphicsLibrary.Instance.InsertText(pTemp, sTotalLength, _font, false, false);
                    GraphicsLibrary.Instance.SetTextAlignment(TxtHLocation.LEFT, TxtVLocation.BOTTOM);
                }

                // The construction is translated to the first point.
                Construction.Init(Matrix4.FromTranslation((Vector3)_points[0]));
            }
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
		{
		}
    }
}
