/*
 * Groups renderables under one scene node. Color, disabled actions, keypoints and nearest-child
 * lookup are delegated to a GroupSupport_New helper. The setters for Color and DisabledActions
 * ignore writes, because those values are derived from the children. The node acts as a pivot:
 * after loading and in ActualizeCenter the node's translation is moved while its subnodes are
 * moved the opposite way, so they keep their world placement.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;


namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [System.Serializable]
    [SerializedClass("r3_group")]
    public class R3DGroup : R3DBaseTransformRenderable, IRenderableGroup
    {
        #region fields
        [Serialized("r")]
        protected Vector3 _r;
        [Serialized("s")]
        protected Vector3 _s;
        /// <summary>
        /// Only its translation is read, in AfterFullLoad, to place the group node.
        /// </summary>
        [Serialized("m")]
        protected Matrix4 _m;

        /// <summary>
        /// Not serialised, so both constructors must create it again.
        /// </summary>
        [NonSerialized] private GroupSupport_New _grpsup;
        #endregion
        #region constructor and serialisation
        R3DGroup()
            : base()
        {
            OwnCalculateKeyPoints = true;
            _grpsup = new GroupSupport_New();
        }
        public R3DGroup(IGraphicsControl owner, IRenderableParams param)
            : base(param)
        {
            OwnCalculateKeyPoints = true;
            _grpsup = new GroupSupport_New();
            Owner = owner;
            Register();
        }

        public override void AfterFullLoad()
        {
            base.AfterFullLoad();
            var n = Node;
            // Example: with a stored translation of (2,0,0), the node moves there and every
            // subnode is shifted by (-2,0,0). The orientation is reset to zero.
            n.Translation = _m.Translation;
            n.Orientation = Vector3.Zero;
            var nt = -n.Translation;
            n.SubNodes.ForEach(sn => sn.TranslateBy(nt));
        }
        #endregion

        public override FlexColor Color
        {
            // Derived from the children on every read; writes are dropped.
            get { return _grpsup.Color(Children); }
            set {}
        }

        public IGraphicsControl Owner
        {
            get { return _grpsup.Owner; }
            set { _grpsup.Owner = value; }
        }

        public override RenderableActionType DisabledActions
        {
            get { return _grpsup.GetDisabledActions(Children); }
            set {}
        }
        
        protected override Matrix4 KeyPointsTransform
        {
            get { return _grpsup.KeyPointsTransform; }
        }

        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            return _grpsup.PrepareKeyPoints(e, this);
        }
        
        public ITransformRenderable GetNearestRenderable()
        {
            return _grpsup.GetNearestRenderable(this);
        }

        ///Moves the group center and rotates the sub nodes back around it
        public void ActualizeCenter(Point3 center)
        {
            // Each subnode is first rotated by the negated node orientation around the new centre
            // and then translated back by the centre. The node's own orientation is left
            // unchanged.
            var n = Node;
            var centerVector = (Vector3)center;
            n.Translation = centerVector;
            var translation = -centerVector;
            var nodeRotation = -n.Orientation;
            n.SubNodes.ForEach(sn =>
                                     {
                                         sn.RotateBy(nodeRotation, center);
                                         sn.TranslateBy(translation);
                                     });
        }

        public void ActualizeCenter()
        {
            var n = Node;
            // Inverse rotation composed with inverse translation of the node matrix and applied to
            // each subnode; the node's own transform is not changed here.
            var m = n.Matrix.ToRotationMatrix().Inverse()*n.Matrix.ToTranslationMatrix().Inverse();
            n.SubNodes.ForEach(sn => sn.ApplyParentTransform(m));
        }
        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_group; }
        }
    }
}
