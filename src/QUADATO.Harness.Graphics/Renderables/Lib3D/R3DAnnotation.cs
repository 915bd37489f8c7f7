/*
 * A 3D renderable that shows a text label at a position and can point it at a linked key point.
 * The text is stored on an AnnotationGeometry and the position on the scene node's translation.
 * Colors, font and line pattern are kept in a Style built by GetStyle. After loading,
 * AfterDeserialize copies the serialized fields back into these live properties, and AfterFullLoad
 * resolves the target link either at once or on the linked node's next update. Any change to
 * translation or transform calls UpdateTarget, which recomputes the target point in the
 * annotation's local space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Textures;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    [SerializedClass("r3_label")]
    public class R3DAnnotation : R3DBaseTransformRenderable, IRenumberable
    {
        private static readonly FlexColor DEF_COLOR_TEXT = FlexColor.Black;
        private static readonly FlexColor DEF_COLOR_BACK = FlexColor.White;
        private static readonly FlexColor DEF_COLOR_LINE = FlexColor.Red;
        private static readonly FlexFont DEF_FONT = FlexFont.Default;
        private static readonly LPattern DEF_PATTERN = LPattern.BorderSolid;

        #region serialized members

        [SerializedAttribute("text")] protected string _text;
        [SerializedAttribute("txtpos")] protected Point3 _textPos;
        [SerializedAttribute("tg")] protected KeyPointLink _target;
        [SerializedAttribute("tgpos")] protected Point3 _targetPos;
        [SerializedAttribute("txcol")] protected FlexColor _textColor;
        [SerializedAttribute("bgcol")] protected FlexColor _backgroundColor;
        [SerializedAttribute("lcolor")] protected FlexColor _lineColor;
        [SerializedAttribute("lstyle")] protected LPattern _lineStyle;
        [SerializedAttribute("font")] protected FlexFont _font;

        #endregion

        protected AnnotationGeometryBase _geometry;

        /// <summary>
        /// Copies the key point link already stored on the node, if a node exists when this runs;
        /// otherwise _target stays null.
        /// </summary>
        protected R3DAnnotation()
        {
            if (Node != null)
            {
                _target = Node.GetData<KeyPointLink>(SceneNodeDataType.KeypoinLink);
            }
        }

        public R3DAnnotation(string text, Point3 position, IRenderableParams param)
            : base(param)
        {
            // Text writes to _geometry and TextPosition writes to _SceneNode, so both must exist
            // by the time these setters run.
            Text = text;
            TextPosition = position;
            Style = GetStyle(DEF_COLOR_TEXT, DEF_COLOR_BACK, DEF_COLOR_LINE, DEF_FONT, DEF_PATTERN);

            // Rotation, scaling and quality changes are turned off, so moving is the main
            // transform left for the annotation.
            _disabledActions = RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Quality;
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            // Pushes the raw serialized fields into the geometry, node data and Style. The rebuilt
            // Style always uses DEF_PATTERN for the line.
            Text = _text;
            TextPosition = _textPos;
            TargetLink = _target;
            Style = GetStyle(_textColor, _backgroundColor, _lineColor, _font, DEF_PATTERN);
        }

        #region "IRenderable3D" implementation

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_label;

        /// <summary>
        /// Reuses _geometry if one is already set, so repeated calls yield the same single
        /// instance.
        /// </summary>
        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geometry == null)
            {
                _geometry = new AnnotationGeometry();
            }
            yield return _geometry;
        }

        /// <summary>
        /// Looks up the first geometry of exactly type AnnotationGeometry on the node. If none is
        /// found, _geometry stays null.
        /// </summary>
        protected override void SetUpGeometries()
        {
            if (_geometry != null)
            {
                return;
            }
            _geometry = _SceneNode.Geometries
                .ExactType<AnnotationGeometry>()
                .FirstOrDefault();
        }

        public override void AfterFullLoad()
        {
            base.AfterFullLoad();

            if (TargetLink != null)
            {
                // When the link resolves to a renderable with VertexKeyPoints, the target is
                // computed on that node's next AfterUpdate instead of now. If that renderable has
                // no node, nothing is computed here. Any other result is computed at once.
                if (TargetLink.GetLink(_SceneNode.LoadingContext) is BaseRenderable_New seg &&
                    seg.VertexKeyPoints)
                {
                    var linkedNode = seg.Node;
                    if (linkedNode != null)
                    {
                        linkedNode.AfterUpdate += LinkedNode_AfterUpdate;
                    }
                }
                else
                {
                    UpdateTarget();
                }
            }
        }

        private void LinkedNode_AfterUpdate(object sender, EventArgs e)
        {
            // This is a one-shot handler. It recomputes the target and then unsubscribes, so only
            // the first update after load is used.
            var node = sender as SceneNode;
            UpdateTarget();
            node.AfterUpdate -= LinkedNode_AfterUpdate;
        }

        #endregion

        #region editable properties

        [Editable(Name = "pgnText", Description = "pgdText", Category = "pgcGeneral")]
        public string Text
        {
            get => _geometry.Text;
            set => _geometry.Text = value;
        }

        /// <summary>
        /// Unlike Translation, setting this does not call UpdateTarget.
        /// </summary>
        public Point3 TextPosition
        {
            get => _SceneNode.Translation;
            set => _SceneNode.Translation = value;
        }

        public KeyPointLink TargetLink
        {
            get => _SceneNode.GetData<KeyPointLink>(SceneNodeDataType.KeypoinLink);
            set => _SceneNode.SetData(value, SceneNodeDataType.KeypoinLink);
        }

        /// <summary>
        /// Write-only. It wraps the key point in a new link and recomputes the target at once.
        /// </summary>
        public IKeyPoint Target
        {
            set
            {
                TargetLink = new KeyPointLink(value);
                UpdateTarget();
            }
        }

        /// <summary>
        /// Material and Color are fixed values and their setters ignore input. The appearance comes
        /// from the Style-based properties below instead.
        /// </summary>
        public override Guid Material
        {
            get => Guid.Empty;
            set { }
        }

        public override FlexColor Color
        {
            get => FlexColor.Invalid;
            set { }
        }

        public override RendColor ColorCMD => new RendColor(this);

        [Editable(Name = "pgnTextColor", Description = "pgdTextColor", Category = "pgcAppearance")]
        public FlexColor TextColor
        {
            get
            {
                // Text and line colors are always returned fully opaque. Only the background keeps
                // an alpha, taken from Style.Alpha.
                if (Style.FontColor.HasValue)
                {
                    return new FlexColor(Style.FontColor.Value, 1f);
                }
                return DEF_COLOR_TEXT;
            }
            set => Style = Style.ChangeFontColor(value, true);
        }

        [Editable(Name = "pgnBackgroundColor", Description = "pgdBackgroundColor", Category = "pgcAppearance")]
        public FlexColor BackgroundColor
        {
            get
            {
                if (Style.Diffuse.HasValue)
                {
                    return new FlexColor(Style.Diffuse.Value, Style.Alpha ?? 1f);
                }
                return DEF_COLOR_BACK;
            }
            set
            {
                // Diffuse and alpha are stored separately. For example, a value with A = 0.5 sets
                // the alpha to 0.5, and the getter then rebuilds the same color from both.
                Style = Style.ChangeDiffuse(value, true);
                Style = Style.ChangeAlpha(value.A, true);
            }
        }

        [Editable(Name = "pgnLineColor", Description = "pgdLineColor", Category = "pgcAppearance")]
        public FlexColor LineColor
        {
            get
            {
                if (Style.LineColor.HasValue)
                {
                    return new FlexColor(Style.LineColor.Value, 1f);
                }
                return DEF_COLOR_LINE;
            }
            set => Style = Style.ChangeOutlineColor(value, true);
        }

        [Editable(Name = "pgnFont", Description = "pgdFont", Category = "pgcAppearance", Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.FontEditor")]
        public FlexFont Font
        {
            get
            {
                return Style.Font ?? DEF_FONT;
            }
            set => Style = Style.ChangeFont(value, true);
        }

        #endregion

        /// <summary>
        /// The target is stored relative to the node, so each translation or transform change must
        /// recompute it from the node's new matrix.
        /// </summary>
        public override Vector3 Translation
        {
            get => base.Translation;
            set
            {
                base.Translation = value;
                UpdateTarget();
            }
        }

        public override void TranslateBy(Vector3 t)
        {
            base.TranslateBy(t);
            UpdateTarget();
        }

        public override Matrix4Transform Transform
        {
            get => base.Transform;
            set
            {
                base.Transform = value;
                UpdateTarget();
            }
        }

        /// <summary>
        /// Maps the linked key point's world position into the node's local space through the
        /// inverse of NetMatrix. For example, with a pure translation of (10,0,0) and a key point
        /// at (10,5,0), the stored target is (0,5,0). With no link, an existing valid target is
        /// cleared to Point3.Invalid.
        /// </summary>
        public void UpdateTarget()
        {
            if (TargetLink != null)
            {
                var position = TargetLink.GetKeyPointPosition(_SceneNode.LoadingContext);
                _geometry.Target = _SceneNode.NetMatrix.Inverse() * position;
            }
            else if (_geometry.Target.IsValid())
            {
                _geometry.Target = Point3.Invalid;
            }
        }

        /// <summary>
        /// Builds a fresh "annotation" style from the given values. The edge pattern (BallRound)
        /// and the dummy bump texture are fixed regardless of the inputs.
        /// </summary>
        private Style GetStyle(FlexColor textColor, FlexColor backgroundColor, FlexColor lineColor, FlexFont font, LPattern linePattern)
        {
            return new Style("annotation")
                .ChangeFontColor(textColor, false)
                .ChangeDiffuse(backgroundColor, false)
                .ChangeOutlineColor(lineColor, false)
                .ChangeLinePattern(linePattern, false)
                .ChangeEdgePattern(EPattern.BallRound, false)
                .ChangeFont(font, false)
                .ChangeBumpTexture(Texture.DummyBumpTexture, false);
        }

        public void Renumber(Dictionary<string, string> hash)
        {
            if (TargetLink != null)
            {
                // Replaces the link's id with its mapped value and keeps the link index and
                // vertex. Ids missing from hash are left unchanged. The target position is not
                // recomputed here.
                if (hash.TryGetValue(TargetLink.LinkId, out string result))
                {
                    TargetLink = new KeyPointLink(result, TargetLink.LinkIndex, TargetLink.Vertex);
                }
            }
        }

        /// <summary>
        /// Hides the Material property from the property list, since its value is fixed.
        /// </summary>
        public override bool ShowProperty(string name) => name != "Material" && base.ShowProperty(name);
    }
}
