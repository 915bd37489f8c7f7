/*
 * Support-plane renderable drawn with edge-only geometry. Each constructor, and AfterDeserialize,
 * assigns a style built from the SupportObjects colour and alpha. The static GetStyleByColor
 * derives that style and takes it from the node's style cache. The property grid hides Material
 * and shows ColorCMD.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Drawing;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    [SerializedClass("r3_suppplane")]
    public class R3DSupportPlane : R3DBasePlane
    {
        protected R3DSupportPlane()
        {}

        public R3DSupportPlane(Point3 planeCenter, float width, float height, Vector3 rotation,
            IRenderableParams param) 
            : base(planeCenter, width, height, rotation, true, param)
        {
            // The colour comes from the SupportObjects defaults, not from any constructor
            // argument.
            _SceneNode.Style = GetStyleByColor(new FlexColor(Style.SupportObjects.Color.Value, Style.SupportObjects.Alpha.Value));
        }

        public R3DSupportPlane(Point3 p1, Point3 p2, Point3 p3, Point3 p4,
            IRenderableParams param)
            : base(p1, p2, p3, p4, true, param)
        {
            _SceneNode.Style = GetStyleByColor(new FlexColor(Style.SupportObjects.Color.Value, Style.SupportObjects.Alpha.Value));
        }

        [Editable(Name = "pgnColor", Description = "pgdColor", Category = "pgcGeneral")]
        public override RendColor ColorCMD { get { return base.ColorCMD; } }
        
        protected override Style GetStyleByColor(FlexColor color)
        {
            // Passes this plane's node and SupportObjects as the base style.
            return GetStyleByColor(_SceneNode, Style.SupportObjects, color);
        }
        public static Style GetStyleByColor(SceneNode node, Style basestyle, FlexColor color)
        {
            // The name joins SupportObjects, "_" and the colour string, so each distinct colour
            // gets its own style name for the cache to match.
            Style s = basestyle.ChangeName(Style.SupportObjects + "_" + color.ToString(true), true).
                                ChangeLineColor(color, false).
                                ChangeEdgeColor(color, false).
                                ChangeDiffuse(color, false);
            // Marks the derived style as neither saved nor predefined.
            s.IsSaved = false;
            s.IsPredefinedStyle = false;
            // Alpha is changed only when the colour is not opaque within epsilon; opaque colours
            // keep the base alpha.
            if (!color.A.EqualsWithEps(1))
            {
                s = s.ChangeAlpha(color.A, false);
            }
            // Looks up or creates the style through the node's loading context, so the node must
            // have one.
            return node.LoadingContext.StyleCache.FindOrCreateStyle(s);
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            // The style is rebuilt after loading instead of being read back.
            _SceneNode.Style = GetStyleByColor(new FlexColor(Style.SupportObjects.Color.Value, Style.SupportObjects.Alpha.Value));
        }

        protected override RENDERABLE_TYPE RenderableType { get { return RENDERABLE_TYPE.r3_suppplane; } }

        protected override Geometry CreatePlaneGeometry()
        {
            // A PlaneEdgeGeometry is used instead of the base plane geometry.
            return new PlaneEdgeGeometry();
        }

        public override bool ShowProperty(string name)
        {
            switch (name)
            {
                case "Material":
                    return false;
                case "ColorCMD":
                    return true;
                default:
                    return base.ShowProperty(name);
            }
        }
    }
}
