/*
 * Provides plain containers of plane-keyed meta geometry lists, and a variant whose plane is
 * computed on demand by a caller-supplied function of the node transform, mouse position and
 * camera.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using System;
    using MathLib;

    public class CustomMetaGeometryData : IMetaGeometryData
    {
        public CustomMetaGeometryData()
        {
            Geometries = new System.Collections.Generic.Dictionary<Plane, System.Collections.Generic.List<IMetaGeometry>>();
        }

        public System.Collections.Generic.Dictionary<Plane, System.Collections.Generic.List<IMetaGeometry>> Geometries { get; set; }
    }

    public class CustomPlaneMetaGeometryData : CustomMetaGeometryData, IMetaCustomPlaneData
    {
        public CustomPlaneMetaGeometryData() 
        {
            Geometries = new System.Collections.Generic.Dictionary<Plane, System.Collections.Generic.List<IMetaGeometry>>();
        }

        public Func<Matrix4, Point3, Core.Graphicals.CameraBase, Plane> GetCustomPlaneFunc { get; set; }

        public Plane GetCustomPlane(Matrix4 nodeTransform, Point3 mouseWorldCoords, Core.Graphicals.CameraBase camera)
        {
            // The delegate is copied to a local before the null test, so a concurrent reset of the
            // property cannot null it between test and call; with no delegate, Plane.Invalid is
            // returned.
            var customPlaneFunc = GetCustomPlaneFunc;
            return customPlaneFunc != null ? customPlaneFunc(nodeTransform, mouseWorldCoords, camera) : Plane.Invalid;
        }
    }
}
