/*
 * A grouping renderable that has no geometry of its own. When it is tied to a graphics control, it
 * stands in for whichever renderable that control currently highlights. Key-point queries go
 * through GetNearestRenderable, which reads the owner's highlight set. KeyPointsTransform and
 * PrepareKeyPoints then use that renderable's transform and key points, or fall back to the
 * children. Static serialize events let outside code act on any Empty after its base
 * BeforeSerialize or AfterSerialize step has run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;


namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [SerializedClass("r3_empty")]
    [System.Serializable]
    public class R3DEmpty : R3DBaseTransformRenderable, IRenderableGroup
    {
        public delegate void BeforeSerializeHandler(IRenderable br);
      
        public delegate void AfterSerializeHandler(IRenderable br);

        /// <summary>
        /// Static, so one subscription receives every R3DEmpty that serializes, passed as the
        /// argument.
        /// </summary>
        public static event BeforeSerializeHandler OnBeforeSerialize;

        public static event AfterSerializeHandler OnAfterSerialize;

        private ITransformRenderable _nearest = null;
        private IGraphicsControl _owner = null;

        /// <summary>
        /// Sets the same key-point flags as the public constructor but does not register. _owner
        /// stays null until Owner is set.
        /// </summary>
        protected R3DEmpty() : base()
        {
            VertexKeyPoints = true;
            DelayedKeyPoints = false;
            OwnCalculateKeyPoints = true;
        }

        /// <summary>
        /// Creates an Empty.
        /// </summary>
        /// <param name="register"></param>
        /// <param name="param"></param>
        public R3DEmpty(bool register, IRenderableParams param) : base(param)
        {
            if (register) Register();
            VertexKeyPoints = true;
            DelayedKeyPoints = false;
            OwnCalculateKeyPoints = true;
        }

        /// <summary>
        /// Creates an Empty in conjunction with a graphics control. This Empty will highlight the currently selected Renderable
        /// within the graphics control.
        /// </summary>
        /// <param name="register"></param>
        /// <param name="owner"></param>
        /// <param name="param"></param>
        public R3DEmpty(bool register, IGraphicsControl owner, IRenderableParams param) : this(register, param)
        {
            // Chains to the two-argument constructor first, so registration and the key-point
            // flags are done before the owner is stored.
            _owner = owner;
        }

        /// <summary>
        /// This constructor sets none of the key-point flags, so they keep the base defaults.
        /// </summary>
        protected R3DEmpty(long refKey, IRenderableParams param) : base(refKey, param)
        {
        }

        protected override Geometrics.RENDERABLE_TYPE RenderableType
        {
            get { return Geometrics.RENDERABLE_TYPE.r3_empty; }
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
        }

        public override bool VertexKeyPoints
        {
            // Returns the stored flag only when at least one child also uses vertex key points.
            // With no children, or none that do, it is false whatever was set, so
            // KeyPointsTransform then follows the nearest renderable.
            get
            {
                foreach (var child in Children)
                {
                    if (child.VertexKeyPoints) return base.VertexKeyPoints;
                }
                return false;
            }
            set
            {
                base.VertexKeyPoints = value;
            }
        }

        protected override Matrix4 KeyPointsTransform
        {
            get
            {
                // Identity when vertex key points are active. Otherwise it is the nearest
                // highlighted renderable's net transform, or the base transform when nothing is
                // highlighted.
                if (VertexKeyPoints)
                    return Matrix4.Identity;
                var nearest = GetNearestRenderable();
                if (nearest == null)
                    return base.KeyPointsTransform;
                return nearest.GetNetTransform(true);
            }
        }

        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            var ren = (BaseRenderable_New)GetNearestRenderable();
            // When the nearest renderable is this Empty, the key points of all BaseRenderable_New
            // children are merged into one list. With nothing highlighted the list is empty.
            // Otherwise the highlighted renderable supplies its own key points.
            if (ren == this)
                return Children.OfType<BaseRenderable_New>().SelectMany(ch => ch.PrepareKeyPoints(e)).ToList();
            if (ren == null) return new List<Point3>();
            return ren.PrepareKeyPoints(e);
        }

        public override void BeforeSerialize()
        {
            base.BeforeSerialize();
            if(OnBeforeSerialize!=null)
                OnBeforeSerialize(this);
        }

        public override void AfterSerialize()
        {
            base.AfterSerialize();
            if(OnAfterSerialize!=null)
                OnAfterSerialize(this);
        }
        #region Structure

        /// <summary>
        /// Gets the structure control that currently owns this Empty
        /// </summary>
        public IGraphicsControl Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Gets the Renderable that has been hit by the last ray cast by the owner control
        /// </summary>
        /// <returns>Renderable that was hit</returns>
        public ITransformRenderable GetNearestRenderable()
        {
            // Cleared first, so a call that finds nothing leaves no stale result from an earlier
            // call.
            _nearest = null;
            if (Owner == null || Owner.HighLightSet.RawSelection == null || Owner.HighLightSet.RawSelection.Count == 0)
                return null;

            IRenderable cur = null;
            // Takes the first entry, in raw-selection order, that the highlight set allows to be
            // selected; rejected entries are skipped.
            foreach (IRenderable ren in Owner.HighLightSet.RawSelection)
            {
                if (!Owner.HighLightSet.CanSelect(ren))
                    continue;
                cur = ren;
                break;
            }
            // A selectable entry that is not an ITransformRenderable still yields null here.
            _nearest = cur as ITransformRenderable;
            return _nearest;
        }
        #endregion
    }
}
