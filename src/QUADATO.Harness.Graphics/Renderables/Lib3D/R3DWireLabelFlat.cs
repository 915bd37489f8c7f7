/*
 * Flat wire-label renderable serialized as "r3_wlabelF". Both constructors call
 * InitializeRemovedFields, which passes "maxrad" with type float to AddRemovedField, as
 * R3DWireLabel does.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics;
using System;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Graphics.Renderables.Common;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    [SerializedClass("r3_wlabelF")]
    public class R3DWireLabelFlat : R3DFlexibleFlatPoint
    {
        protected R3DWireLabelFlat() : base()
        {
            InitializeRemovedFields();
        }
        /// <summary>
        /// Center, height, width, orientation and params are passed on to R3DFlexibleFlatPoint.
        /// </summary>
        public R3DWireLabelFlat(Point3 center, float height, float width, float labelWidth, Vector3Pair orientation, IRenderableParams param) : base(center, height, width, orientation, param)
        {
            InitializeRemovedFields();
        }
        void InitializeRemovedFields()
        {
            this.AddRemovedField("maxrad", typeof(float));
        }


        protected override RENDERABLE_TYPE RenderableType { get { return RENDERABLE_TYPE.r3_wlabelF; } }
    }
}
