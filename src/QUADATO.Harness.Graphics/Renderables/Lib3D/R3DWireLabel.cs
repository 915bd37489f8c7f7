/*
 * Wire-label point renderable serialized as "r3_wlabel". Both constructors call
 * InitializeRemovedFields, which passes "maxrad" with type float to AddRemovedField.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System;
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    [SerializedClass("r3_wlabel")]
    public class R3DWireLabel : R3DFlexiblePoint
    {
        public R3DWireLabel(): base()
        {
            InitializeRemovedFields();
        }

        public R3DWireLabel(Point3 center, float radius, IRenderableParams param) : base(center, radius, param)
        {
            InitializeRemovedFields();
        }

        /// <summary>
        /// Runs in each constructor, so loaded and newly built labels register the same field.
        /// </summary>
        void InitializeRemovedFields()
        {
            this.AddRemovedField("maxrad", typeof(float));
        }
        protected override RENDERABLE_TYPE RenderableType { get { return RENDERABLE_TYPE.r3_wlabel; } }
    }
}
