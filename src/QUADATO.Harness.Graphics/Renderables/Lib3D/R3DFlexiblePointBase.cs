/*
 * Base for flexible points that registers the removed orientation field on both construction
 * paths. It passes a fixed radius of 1 to the control-point base and leaves the real radius to
 * derived classes.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    public abstract class R3DFlexiblePointBase : R3DControlPoint
    {
        [Serialized("w")]
        public ValueHolder _width;

        protected R3DFlexiblePointBase()
        {
            InitializeRemovedFields();
        }

        protected R3DFlexiblePointBase(Point3 center, float radius, IRenderableParams param)
            : base(center, 1, param)
        {
            InitializeRemovedFields();

        }

        private void InitializeRemovedFields()
        {
            this.AddRemovedField("orientation", typeof(Vector3));
        }

        public override float Radius {
            get {
                return base.Radius;
            }
            // The setter ignores the value; R3DFlexiblePoint overrides Radius and stores it on its
            // geometry.
            set {
            }
        }
    }
}
