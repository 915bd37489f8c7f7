/*
 * Builds a 3D axis gizmo out of three coloured arrows and three translucent quarter-disc wedges,
 * which the sized constructor adds as children. Each arrow is a thin cylinder shaft with a cone on
 * top. All arrows share that one unrotated shape and differ only in rotation and colour. Every
 * child part is hidden from the tree, hands selection to its parent and opts out of metageometry.
 * The system itself installs a custom-plane metageometry whose plane passes through its own
 * translation, with the normal taken from the camera vector.
 */
using System.Collections.Generic;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [System.Serializable]
    [SerializedClass("r3_coordpt")]
    public class R3DCoordinateSystem:R3DCoordinateSystemBase
    {
        /// <summary>
        /// Shaft radius of every arrow; the shaft length is fixed at 1 in CreateArrowPair.
        /// </summary>
        private const float CylRad = .01f;
        private const float ConeRad = .07f;
        /// <summary>
        /// Cone height is ConeRad times this factor: 0.07 × 3 = 0.21.
        /// </summary>
        private const float ConeHeightFac = 3;
        /// <summary>
        /// Opacity given to the wedge colours, so the wedges stay see-through next to the opaque
        /// arrows.
        /// </summary>
        const float WedgeAlpha = .2f;
        /// <summary>
        /// Radius of every wedge; the wedge angle is always a quarter turn (HalfPI).
        /// </summary>
        const float WedgeRad = .75f;
        /// <summary>
        /// XYColor goes to the arrow rotated by (0, π/2, 0) and to the unrotated wedge; see
        /// GenerateChildrenGeometry for how the three colours pair with rotations.
        /// </summary>
        private static FlexColor XYColor = FlexColor.Red;
        private static FlexColor YZColor = FlexColor.Green;
        private static FlexColor XZColor = FlexColor.Blue;
        /// <summary>
        /// Empty container that holds one shaft and one cone, so the two parts rotate and recolour
        /// as a single arrow.
        /// </summary>
        [SerializedClass("r3_coordpt_arr")]
        public class CSArrow : R3DEmpty
        {
            public CSArrow(IRenderableParams param)
                : base(false, param)
            {
                TreeNodeVisible = false;
                TransferSelection = true;
                _SceneNode.Flags |= SceneNodeFlags.NoMetageometry;
            }

            protected override void OnStyleChanged()
            {
                base.OnStyleChanged();
                // Copies the arrow's own style onto every descendant node, so the cylinder and
                // cone always match the colour set in CreateArrow.
                Node.AllSubNodes().ForEach(n => n.Style = Style);
            }
        }

        /// <summary>
        /// Arrow shaft, built with register false; it is hidden from the tree and passes selection
        /// on to its parent.
        /// </summary>
        [SerializedClass("r3_coordpt_cyl")]
        public class CSCylinder : R3DCylinder
        {
            public CSCylinder(Point3 center, float radius, float height, IRenderableParams param)
                : base(center, radius, height, false, param)
            {
                TreeNodeVisible = false;
                TransferSelection = true;
                _SceneNode.Flags |= SceneNodeFlags.NoMetageometry;
            }
        }

        /// <summary>
        /// Arrowhead, configured the same way as CSCylinder.
        /// </summary>
        [SerializedClass("r3_coordpt_cone")]
        public class CSCone : R3DCone
        {
            public CSCone(Point3 center, float radius, float height, IRenderableParams param)
                : base(center, radius, height, false, param)
            {
                TreeNodeVisible = false;
                TransferSelection = true;
                _SceneNode.Flags |= SceneNodeFlags.NoMetageometry;
            }
        }
        /// <summary>
        /// Wedge with the fixed WedgeRad radius and a quarter-turn angle; only its rotation differs
        /// between instances.
        /// </summary>
        [SerializedClass("r3_coordpt_wdg")]
        public class CSWedge : R3DWedge
        {
            public CSWedge(Vector3 rotation, IRenderableParams param)
                : base(WedgeRad, MathUtils.HalfPI, rotation, false, param)
            {
                TreeNodeVisible = false;
                TransferSelection = true;
                _SceneNode.Flags |= SceneNodeFlags.NoMetageometry;
            }
        }
        /// <summary>
        /// Builds no children; GenerateChildrenGeometry is not called on this path.
        /// </summary>
        public R3DCoordinateSystem()
        {
        }

        public R3DCoordinateSystem(float size, Point3 centerPoint, IRenderableParams param, bool register = true) :
            base(size, centerPoint, param, register)
        {
            // Children are generated only after the base constructor has finished, so
            // RenderableParams and _SceneNode are available to GenerateChildrenGeometry.
            AddRange(GenerateChildrenGeometry());
        }

        public R3DCoordinateSystem(string id, float size, Point3 centerPoint, IRenderableParams param, bool register = true) :
            this(size, centerPoint, param, register)
        {
            // The ID is set after all children exist.
            SetID(id);
        }

        public override bool ShowProperty(string name)
        {
            // Colour and material are fixed per part, so both entries are hidden from the property
            // display; every other name defers to the base class.
            if (name == "ColorCMD") return false;
            if (name == "Material") return false;
            return base.ShowProperty(name);
        }
        
        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_coordpt; }
        }

        /// <summary>
        /// Besides returning the six children (arrows first, then wedges), this replaces
        /// _SceneNode.MetaGeometry on every call.
        /// </summary>
        protected override IEnumerable<IRenderable> GenerateChildrenGeometry()
        {
            // Quarter-turn rotation vectors; summing them gives the wedge orientations, e.g. xZEnd
            // + zPlus = (0, π/2, π/2).
            var xZEnd = new Vector3(0, MathUtils.HalfPI, 0);
            var yZEnd = new Vector3(-MathUtils.HalfPI, 0, 0);
            var zPlus = new Vector3(0, 0, MathUtils.HalfPI);
            // Metageometry registered for the XY plane, with a custom plane through the node's
            // translation whose normal comes from the camera.
            _SceneNode.MetaGeometry = new CustomPlaneMetaGeometryData()
                                      {
                                          Geometries = { { Plane.PlaneXY, new List<IMetaGeometry>() { new MetaCoordSystem() } } },
                                          GetCustomPlaneFunc = (trans, pt, cam) => new Plane(trans.Translation.ToPoint3(), cam.AsVector()),
                                      };
            var par = RenderableParams;
            return new IRenderable[]
                   {
                       CreateArrow(xZEnd, XYColor, par),
                       CreateArrow(yZEnd, YZColor, par),
                       CreateArrow(Vector3.Zero, XZColor, par),
                       CreateWedge(xZEnd + zPlus, new FlexColor(YZColor, WedgeAlpha), par),
                       CreateWedge(yZEnd - zPlus, new FlexColor(XZColor, WedgeAlpha), par),
                       CreateWedge(Vector3.Zero, new FlexColor(XYColor, WedgeAlpha), par)
                   };
        }

        IRenderable CreateArrow(Vector3 rotation, FlexColor col, IRenderableParams p)
        {
            var res = new CSArrow(p);

            // The parts are added before Color is set; CSArrow.OnStyleChanged copies the style
            // onto whatever subnodes exist when the style changes.
            res.AddRange(CreateArrowPair(p));
            res.Color = col;
            res.Rotation = rotation;

            return res;
        }

        IEnumerable<IRenderable> CreateArrowPair(IRenderableParams p)
        {
            // Shaft of length 1 at the origin; the cone is placed at (0,0,1) with radius 0.07 and
            // height 0.21.
            yield return new CSCylinder(Point3.Zero, CylRad, 1, p);
            yield return new CSCone(Point3.UnitZ, ConeRad, ConeRad * ConeHeightFac, p);
        }

        IRenderable CreateWedge(Vector3 rotation, FlexColor col, IRenderableParams p)
        {
            var wdg = new CSWedge(rotation, p);
            wdg.Color = col;
            return wdg;
        }
    }
}
