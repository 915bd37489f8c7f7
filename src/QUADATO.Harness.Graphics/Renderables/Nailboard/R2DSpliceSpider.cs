/*
 * Draws a splice spider: straight legs from a center point, each at its own angle and of a shared
 * length, with a text label placed just beyond each leg end. Legs are stored as parallel lists of
 * angles and texts. Drawing, bounding box, grips and the flat control-point list all iterate the
 * angle list. Geometry is built relative to the center and placed with a translation by the
 * center. Edits made through properties, grips or the Change methods request a geometry update
 * rather than redrawing directly. Old saved column visibility is migrated into a new column set
 * when loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Splice spider symbol.
    /// </summary>
    [Serializable, SerializedClass("r2_splicespider")]
    public class R2DSpliceSpider
    : BaseTransform2DTextRenderable
    {
        #region Fields

        /// <summary>
        /// Kept untransformed; the Center property applies the placement transform when read or
        /// written.
        /// </summary>
        [Serialized("centr")] protected Point3 _center;

        /// <summary>
        /// Angles are paired with _legTexts by index, and Create draws nothing for the legs unless
        /// both lists have the same count.
        /// </summary>
        [Serialized("angl")] protected List<float> _legAngles;
        [Serialized("text")] protected List<string> _legTexts;
        [Serialized("len")] protected float _legLength;
        [Serialized("spliceSpiderCols2")] protected SpliceSpiderCols _spcols;
        [Serialized("spfont")] protected FlexFont _spfont;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an empty instance of the class <see cref="R2DSpliceSpider"/>.
        /// </summary>
        public R2DSpliceSpider()
        {
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;//combine the line and text
            InitializeRemovedFields();
        }

        /// <summary>
        /// The arrays are copied into new lists, so later changes to the caller's arrays do not
        /// affect the spider.
        /// </summary>
        public R2DSpliceSpider(Point3 center, float[] legAngles, string[] legTexts, float legLength,
            SpliceSpiderCols cols, FlexFont font, bool register)
        {
            _center = center;
            _legAngles = new List<float>(legAngles);
            _legTexts = new List<string>(legTexts);
            _legLength = legLength;
            _spcols = cols;
            _spfont = font;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;

            if (register)
                Register();

            InitializeRemovedFields();
        }

        private void InitializeRemovedFields()
        {
            this.AddRemovedField("spcol", typeof(Dictionary<string, bool>), (value) =>
            {
                Dictionary<string, bool> oldCols = value as Dictionary<string, bool>;

                //update _spcol columns only if oldCols is deserialized
                if (oldCols != null)
                {
                    // As in the table class, only visibility is copied from the old dictionary
                    // into a fresh initialized column set.
                    _spcols = new SpliceSpiderCols(true);

                    //just get the visibility
                    _spcols.Keys.ForEach(key =>
                    {
                        if (oldCols.ContainsKey(key))
                        {
                            _spcols[key].Visible = oldCols[key];
                        }
                    });
                }
            }, null);
        }

        #endregion Constructors

        #region 2DProperties

        /// <summary>
        /// The list is the base points, then the center, then one point holding the leg length in X
        /// and the font size in Y, then one point per leg with its angle in X.
        /// </summary>
        public override Point3List ControlPoints
        {
            get
            {
                Point3List pts;
                pts = base.ControlPoints;
                pts.Add(_center);
                pts.Add(new Point3(_legLength, _spfont.Size, 0));
                foreach (float ang in _legAngles)
                {
                    pts.Add(new Point3(ang, 0, 0));
                }
                return pts;
            }
            set
            {
                Point3List pts = value;
                // The setter reads the center at index 3 and legs from index 5, so it expects the
                // base to contribute 3 points. With 4 legs it accepts only 9 points, and any other
                // count is ignored without error.
                if (pts != null && pts.Count == _legAngles.Count + 5)
                {
                    base.ControlPoints = value;
                    _center = pts[3];
                    _legLength = pts[4].X;
                    // The font object is changed in place rather than replaced.
                    _spfont.Size = pts[4].Y;
                    //set angles
                    for (int i = 0; i < _legAngles.Count; i++)
                    {
                        _legAngles[i] = pts[i + 5].X;
                    }
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        /// <summary>
        /// The center position of the splice spider
        /// </summary>
        public Point3 Center
        {
            // Reading converts the stored local center to placed coordinates; writing applies the
            // inverse matrix so the stored value stays local.
            get => _pTransform.Matrix * _center;
            set
            {
                _center = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// The length of a leg
        /// </summary>
        public float LegLength
        {
            get => _legLength;
            set
            {
                _legLength = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Columns of the leg texts
        /// </summary>
        public SpliceSpiderCols TextDefinition
        {
            get => _spcols;
            set
            {
                _spcols = value;

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Text font
        /// </summary>
        public FlexFont TextFont
        {
            get => _spfont;
            set
            {
                _spfont = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public override Box BoundingBoxLocal
        {
            get
            {
                // With no legs, a zero-size box at the transformed center is returned.
                if (_legAngles.Count == 0)
                    return new Box(Center, Center);
                Box b = base.BoundingBoxLocal;
                for (int i = 0; i < _legAngles.Count; i++)
                {
                    // Each label box is half the text size on each side of the origin and is then
                    // moved to the label position. Indexing _legTexts by the angle index assumes
                    // there are at least as many texts as angles.
                    Vector3 size = GraphicsLibrary.Instance.GetTextSize(this, _legTexts[i]);
                    size *= 0.5f;
                    var bb = new Box((Point3)(-size), (Point3)size);
                    bb.Translate((Vector3)GetTextPositionByAngle(_legAngles[i], _legTexts[i]));
                    b.Add(bb);
                }
                return b;
            }
        }

        #endregion 2DProperties

        #region Graphic

        protected override void Create()
        {
            base.Create();

            // A count mismatch skips all legs and labels but still runs the Construction.Init
            // below.
            if (_legAngles.Count == _legTexts.Count)
            {
                GraphicsLibrary.Instance.SetLineWidth(_Width);
                GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.Flat, LCap.Flat);

                List<string> texts = new List<string>();
                List<Point3> textPos = new List<Point3>();
                for (int i = 0; i < _legAngles.Count; i++)
                {
                    // Each leg runs from the center to the point at the leg length along its
                    // angle.
                    GraphicsLibrary.Instance.InsertLine(_center, Math2D.GetRelativePoint(_center, _legLength, _legAngles[i]));
                    texts.Add(_legTexts[i]);
                    textPos.Add(GetTextPositionByAngle(_legAngles[i], _legTexts[i]));
                }
                // Labels are collected first and passed in one call with the spider font.
                TransformText(texts, textPos, _spfont, false);
            }
            // The construction is placed by a translation to the center, which matches the grip
            // points being built around Point3.Zero.
            Construction.Init(Matrix4.FromTranslation((Vector3)_center));
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            // The center grip is added before the leg-end grips, which is what lets ModifyPoint
            // map grip index i to leg i - 1.
            _GripPoints.Add(Point3.Zero, Grip2DOption.Center);
            foreach (float ang in _legAngles)
            {
                // Leg-end grips sit at leg length along each angle from the origin, relative to
                // the construction placed at the center.
                _GripPoints.Add(Math2D.GetRelativePoint(Point3.Zero, _legLength, ang), Grip2DOption.LegEnd);
            }

            UpdateGripPoints();
        }

        /// <summary>
        /// Bakes the current transform into the stored values before base.RepositionPoints runs.
        /// The center is moved by the matrix and the leg length is scaled by the X scale only, so a
        /// scale of 2 turns a length of 5 into 10.
        /// </summary>
        public override void RepositionPoints()
        {
            //translate
            _center = _pTransform.Matrix * _center;
            _legLength *= _pTransform.Scale.X;

            //reposition text
            RecomputeText(ref _spfont);
            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // Grip indices beyond the center and one grip per leg are ignored, including the base
            // call.
            if (RGrip.RndrGripIndex < _legAngles.Count + 1)
            {
                switch (RGrip.Options)
                {
                    case Grip2DOption.Center:
                        _center = WLocation;
                        break;

                    case Grip2DOption.LegEnd:
                        // Dragging a leg end changes only that leg's angle, which is measured from
                        // the center to the drop location. The leg length stays the same.
                        _legAngles[RGrip.RndrGripIndex - 1] = Math2D.GetAngleFromXAxis(_center, WLocation);
                        break;
                }
                base.ModifyPoint(RGrip, WLocation);
            }
        }

        protected override void SetDisabledActions()
        {
            base.SetDisabledActions();
            // Flip is disabled here, and FlipPoints below does nothing.
            _disabledActions |= RenderableActionType.Flip;
        }

        public override void FlipPoints(FlipMethod flip, Point3 center) { }

        /// <summary>
        /// Change the columns of the splice spider (not the legs!)
        /// </summary>
        /// <param name="cols"></param>
        /// <param name="texts"></param>
        public void ChangeColumns(SpliceSpiderCols cols, string[] texts)
        {
            // The new texts replace the old ones only when their count equals the current text
            // count; otherwise the call does nothing.
            if (_legTexts.Count == texts.GetLength(0))
            {
                _spcols = cols;
                _legTexts = new List<string>(texts);
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Change the amount of legs of the splice spider
        /// </summary>
        /// <param name="angles"></param>
        /// <param name="texts"></param>
        public void ChangeUpdateLegs(float[] angles, string[] texts)
        {
            // Nothing changes unless there are as many texts as angles.
            if (texts.GetLength(0) == angles.GetLength(0))
            {
                // Angles are replaced only when the leg count changes. With the same count, the
                // current angles are kept even if the passed ones differ, and only the texts are
                // replaced.
                if(_legAngles.Count != angles.GetLength(0))
                    _legAngles = new List<float>(angles);

                _legTexts = new List<string>(texts);
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Starts at the leg end and pushes the label outward by a small amount horizontally and
        /// vertically, away from the center. Each direction follows the sign of the vector from the
        /// center to the leg end, and a component of exactly zero takes the negative direction. For
        /// example, with font size 2 and a four-character text, both offsets are 0.001. At 135
        /// degrees the label moves left and up.
        /// </summary>
        private Point3 GetTextPositionByAngle(float angle, string text)
        {
            Point3 textPosition = Point3.Invalid;
            angle = AngleUtils.AngleWrapTo2Pi(angle);
            float extraHeight = _spfont.Size * 0.0005f;
            float extraWidth = 0;
            if (text != null)
            {
                // The horizontal offset grows with the text length, while the vertical offset
                // depends only on font size. A null text gets no horizontal offset.
                extraWidth = _spfont.Size * 0.0005f * text.Length / 4;
            }
            textPosition = Math2D.GetRelativePoint(_center, _legLength, angle);
            Vector3 centerTarget = new Vector3(_center, textPosition);
            if (centerTarget.X > 0)
            {
                textPosition = Math3D.GetRelativePoint(textPosition, Vector3.UnitX, extraWidth);
            }
            else
            {
                textPosition = Math3D.GetRelativePoint(textPosition, Vector3.NegativeUnitX, extraWidth);
            }
            if (centerTarget.Y > 0)
            {
                textPosition = Math3D.GetRelativePoint(textPosition, Vector3.UnitY, extraHeight);
            }
            else
            {
                textPosition = Math3D.GetRelativePoint(textPosition, Vector3.NegativeUnitY, extraHeight);
            }

            return textPosition;
        }

        #endregion
    }
}
