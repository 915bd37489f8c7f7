using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// 3D selection plane. It is a plane that is draw in selection mode only and helps detecting the clicking point in 3D.
    /// </summary>
    public class R3DSelectionPlane : R3DBasePlane
    {
        /// <summary>
        /// The last argument passed to the base constructor is fixed to true for every selection
        /// plane.
        /// </summary>
        protected R3DSelectionPlane(Point3 planeCenter, float width, float height, Vector3 rotation, IRenderableParams param) 
            : base(planeCenter, width, height, rotation, true, param) 
        { 
            Init(); 
        }


        private void Init()
        {
            // The plane is not selectable or highlightable itself, so it only supplies the 3D
            // click point.
            _Selectable = false;
            _Highlightable = false;
            _ContentType = GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE;
        }

        /// <summary>
        /// Factory method for creation with a point list.
        /// </summary>
        public static R3DSelectionPlane CreatePlane(Point3List pl, Plane p, IRenderableParams param)
        {
            // Fewer than three points cannot span a plane, so null is returned instead.
            if (pl.Count >= 3)
            {
                // pl[1] is the shared corner. Width is the edge to pl[2] and height is the edge to
                // pl[0].
                Vector3 v1 = new Vector3(pl[1], pl[2]);
                Vector3 v2 = new Vector3(pl[1], pl[0]);
                // The rotation comes from mapping the unit X and Y axes onto the two edges.
                Vector3 normal = Matrix4.FromRotation(Vector3.UnitX, Vector3.UnitY, v1, v2).Rotation;
                return new R3DSelectionPlane(pl.Average(), v1.Length, v2.Length, normal, param); 
            }
            return null;
        }

        protected override Geometry CreatePlaneGeometry()
        {
            return new Geometrics.Geometries.Base.PlaneEdgeGeometry();
        } 
    }
}
