using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    public abstract class BaseTransform2DTextRenderable : BaseTransform2DVHSyncRenderable
    {
        [Serialized("trot")]
        protected float _trot;

        public BaseTransform2DTextRenderable()
        {
            _trot = 0.0f;
        }

        public BaseTransform2DTextRenderable(long refkey)
            : base(refkey)
        {
            _trot = 0.0f;
        }

        public override Core.Props.ValueHolder Rotation_VH
        {
            get => base.Rotation_VH;
            set => base.Rotation_VH = value;
        }


        /// <summary>
        /// The angle goes through Cos/Sin and is wrapped to 2π, so it is in radians. Setting it
        /// queues a geometry update, but RecomputeText writes _trot directly without one.
        /// </summary>
        public float TextRotation
        {
            get => _trot;
            set { _trot = value; _TryUpdate(RenderableUpdateType.Geometry); }
        }

        /// <summary>
        /// Simple text transform
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="pos">Position of the text</param>
        /// <param name="font">Font</param>
        /// <param name="setPath">Sets the text path along the text rotation</param>
        protected void TransformText(string text, Point3 pos, FlexFont font, bool setPath)
        {
            List<string> texts = new List<string>();
            List<Point3> poss = new List<Point3>();
            texts.Add(text);
            poss.Add(pos);
            TransformText(texts, poss, font, setPath);
        }

        /// <summary>
        /// Simple text transform without setting the text path
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="pos">Position of the text</param>
        /// <param name="font">Font</param>
        protected void TransformText(string text, Point3 pos, FlexFont font)
        {
            TransformText(text, pos, font, false);
        }

        /// <summary>
        /// Simple text transform with list of strings
        /// </summary>
        /// <param name="texts">List of Strings</param>
        /// <param name="poss">List of positions</param>
        /// <param name="font">Font</param>
        /// <param name="setPath">Sets the text path along the text rotation</param>
        protected void TransformText(List<string> texts, List<Point3> poss, FlexFont font, bool setPath)
        {
            // Null or empty input inserts nothing and leaves the text path unset. This overload
            // always aligns left/bottom, turns null entries into empty strings and CRLF into LF.
            if (texts == null || texts.Count == 0)
                return;
            GraphicsLibrary.Instance.SetTextAlignment(TxtHLocation.Left, TxtVLocation.Bottom);
            GraphicsLibrary.Instance.InsertText(poss, texts.Select(str => str != null ? str.Replace("\r\n", "\n") : string.Empty), font, true, true);
            // The path is the unit vector of _trot, so π/2 gives (0, 1, 0).
            if (setPath)
                GraphicsLibrary.Instance.SetTextPath(this, new Vector3(MathUtils.Cos(_trot), MathUtils.Sin(_trot), 0));
        }

        /// <summary>
        /// Text transform method with horizontal and vertical aligment set
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="pos">Position of the text</param>
        /// <param name="font">Font</param>
        /// <param name="halign">Horizontal aligment</param>
        /// <param name="valign">Vertical aligment</param>
        /// <param name="setPath">Sets the text path along the text rotation</param>
        protected void TransformText(string text, Point3 pos, FlexFont font, TxtHLocation halign, TxtVLocation valign, bool setPath)
        {
            TransformText(text, pos, font, FlexSpacing.Default, halign, valign, TxtAlignment.Left, setPath);
        }

        /// <summary>
        /// Text transform method with flex spacing and basic aligment
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="pos">Position of the text</param>
        /// <param name="font">Font</param>
        /// <param name="spacing">Line spacing</param>
        /// <param name="halign">Horizontal aligment</param>
        /// <param name="valign">Vertical aligment</param>
        /// <param name="balign">Basic aligment</param>
        /// <param name="setPath">Sets the text path along the text rotation</param>
        protected void TransformText(string text, Point3 pos, FlexFont font, FlexSpacing spacing, TxtHLocation halign, TxtVLocation valign, TxtAlignment balign, bool setPath)
        {
            List<string> texts = new List<string>();
            List<Point3> poss = new List<Point3>();
            texts.Add(text);
            poss.Add(pos);
            TransformText(texts, poss, font, spacing, halign, valign, balign, setPath);
        }

        /// <summary>
        /// Simple text transform with list of strings and horizontal and vertical aligment set
        /// </summary>
        /// <param name="texts">List of Strings</param>
        /// <param name="poss">List of positions</param>
        /// <param name="font">Font</param>
        /// <param name="halign">Horizontal aligment</param>
        /// <param name="valign">Vertical aligment</param>
        /// <param name="setPath">Sets the text path along the text rotation</param>
        protected void TransformText(List<string> texts, List<Point3> poss, FlexFont font, TxtHLocation halign, TxtVLocation valign, bool setPath)
        {
            TransformText(texts, poss, font, FlexSpacing.Default, halign, valign, TxtAlignment.Left, setPath);
        }

        /// <summary>
        /// Simple text transform with list of strings and horizontal and vertical aligment set (internally using TextRotation)
        /// </summary>
        /// <param name="texts">List of Strings</param>
        /// <param name="poss">List of positions</param>
        /// <param name="font">Font</param>
        /// <param name="spacing">Line spacing</param>
        /// <param name="halign">Horizontal aligment</param>
        /// <param name="valign">Vertical aligment</param>
        /// <param name="balign">Basic aligment</param>
        /// <param name="setPath">Sets the text path along the text rotation</param>
        protected void TransformText(List<string> texts, List<Point3> poss, FlexFont font, FlexSpacing spacing, TxtHLocation halign, TxtVLocation valign, TxtAlignment balign, bool setPath)
        {
            // Null or empty input inserts nothing and leaves the text path unset.
            if (texts == null || texts.Count == 0)
                return;
            // With a nonzero rotation the alignment stays left/bottom, and halign/valign go with
            // the angle to InsertAdjustedText. Only at zero rotation are they applied as the
            // alignment directly.
            if (!MathUtils.IsZero(_trot))
            {
                GraphicsLibrary.Instance.SetTextAlignment(TxtHLocation.Left, TxtVLocation.Bottom, balign);
                // ConvertAll builds a new list, so the caller's texts keep their CRLF and null
                // entries.
                GraphicsLibrary.Instance.InsertAdjustedText(poss, texts.ConvertAll(new System.Converter<string, string>(str => { string st = str != null ? str.Replace("\r\n", "\n") : string.Empty; str = st; return st; })), font, spacing, _trot, halign, valign, true, true);
            }
            else
            {
                GraphicsLibrary.Instance.SetTextAlignment(halign, valign, balign);
                GraphicsLibrary.Instance.InsertText(poss, texts.ConvertAll(new System.Converter<string, string>(str => { string st = str != null ? str.Replace("\r\n", "\n") : string.Empty; str = st; return st; })), font, spacing, true, true);
            }
            if (setPath)
                GraphicsLibrary.Instance.SetTextPath(this, new Vector3(MathUtils.Cos(_trot), MathUtils.Sin(_trot), 0));
        }

        /// <summary>
        /// Folds the net matrix rotation into _trot and wraps it to one turn. It scales the font by
        /// the X scale only, so Y scale has no effect on size. Each call adds the rotation again,
        /// so call it once per transform. For example, 0.3 rad with a net rotation of 6.1 rad
        /// becomes about 0.117 rad, and size 10 with X scale 2 becomes 20.
        /// </summary>
        protected void RecomputeText(ref FlexFont tfont)
        {
            _trot = AngleUtils.AngleWrapTo2Pi(_trot + _pTransform.NetMatrix.Rotation.Z);
            tfont.Size *= _pTransform.NetMatrix.Scale.X;
        }
    }
}
