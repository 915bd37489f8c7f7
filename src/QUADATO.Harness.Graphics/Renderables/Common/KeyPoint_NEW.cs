/*
 * A marker placed at a point and tied to another renderable by a link plus an index, which callers
 * can reassign. The full constructor moves the scene node to the given center, hides it from the
 * tree, marks it as marker content and gives it a fixed high selection priority. The shorter
 * constructor adds a default colour and makes it not selectable. It draws one marker geometry,
 * always names itself KP, and uses a third of the base manipulator scale ratio.
 */
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    [SerializedClass("r_keypoint")]
    public class KeyPoint_NEW : R3DBaseTransformRenderable, IKeyPoint
    {
        protected Point3 _Center;
        protected IRenderable _link;
        protected int _linkIndex;

        protected KeyPoint_NEW() { }

        public KeyPoint_NEW(Point3 center, IRenderable lnk, int lnkIndex, IRenderableParams param)
            : this(center, lnk, lnkIndex, new FlexColor(1f,0f,0f,1f), false, param) {}

        public KeyPoint_NEW(Point3 center, IRenderable lnk, int lnkIndex, FlexColor color, bool selectable, IRenderableParams param)
            : base(param)
        {
            _Selectable = selectable;
            _link = lnk;
            _linkIndex = lnkIndex;
            _SelectionPriority = 2147473647;
            _ContentType = GRAPH_TYPE.MARKER;
            _TreeNodeVisible = false;
            _SceneNode.Translation = center;
            Color = color;
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get
            {
                return RENDERABLE_TYPE.r_keypoint;
            }
        }

        /// <summary>
        /// The key point draws exactly one marker geometry, whatever its link.
        /// </summary>
        protected override IEnumerable<Geometry> CreateGeometries()
        {
            yield return new MarkerGeometry();
        }

        public Point3 Center
        {
            get
            {
                return Origin;
            }
        }

        public IRenderable Link
        {
            get { return _link; }
            set { _link = value; }
        }

        public int LinkIndex
        {
            get { return _linkIndex; }
            set { _linkIndex = value; }
        }
        protected override string GetGeneratedName(string defaultName = null)
        {
            return "KP";
        }
        /// <summary>
        /// Example: a base ratio of 1.5 gives 0.5 here.
        /// </summary>
        protected override float ToManScaleRatio(CommonSettings.ManipSize manSize)
        {
            return base.ToManScaleRatio(manSize) / 3f;            
        }
    }
}
