/*
 * Prism renderable built from a point list and a plane, drawn in the selection-prism style. It can
 * be neither selected nor highlighted. The factory builds the instance and sets its style. The
 * constructor writes the points and plane into a PrismGeometry, which CreateGeometries creates or
 * SetUpGeometries finds among the scene node's geometries.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// 3D prism. Draws style.SelectionPrism
    /// </summary>
    public class R3DPrism : R3DBaseTransformRenderable
    {
        private PrismGeometry _geometry;


        private R3DPrism(Point3List p, Plane pl, IRenderableParams param) : base(param) 
        {
            // This dereferences _geometry, so the geometry must already have been created or found
            // when the constructor body runs.
            _geometry.Points = p;
            _geometry.Plane = pl;

            _Selectable = false;
            _Highlightable = false;
            // int.MinValue puts the prism at the bottom of any ordering by SelectionPriority.
            SelectionPriority = int.MinValue;
        }


        /// <summary>
        /// Factory method for creation with a point list.
        /// </summary>
        public static R3DPrism CreatePlane(Point3List pl, Plane p, IRenderableParams param)
        {
            return new R3DPrism(pl, p, param) { Style = Geometrics.Style.SelectionPrism };
        }


        protected override void SetUpGeometries()
        {
            if (_geometry != null) return;

            _geometry = _SceneNode.Geometries.ExactType<PrismGeometry>().FirstOrDefault();
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geometry == null)
                _geometry = new PrismGeometry();
            yield return _geometry;
        }
    }
}
