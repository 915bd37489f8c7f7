using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.MathLib;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Base
{
    /// <summary>
    /// Geometric sphere definition
    /// </summary>
    [SerializedClass("g_sphere")]
    public class SphereGeometry : Geometry, IMetaCustomPlaneData, IMetaGeometryData
    {
        /// <summary>
        /// Resolved from the IoC container by the GeometryType name on every access; nothing is
        /// cached per instance.
        /// </summary>
        public virtual Dictionary<Plane, List<IMetaGeometry>> Geometries => SimpleIoCContainer.GetInstance<IMetaGeometryData>(Graphics.Geometrics.GeometryType.Sphere.ToString()).Geometries;

        /// Gets the custom plane
        public virtual Plane GetCustomPlane(Matrix4 nodeTransform, Point3 mouseWorldCoords, CameraBase camera)
        {
            // A plane through the node's translation whose normal is the negated camera vector;
            // mouseWorldCoords is not used.
            return new Plane(nodeTransform.Translation.ToPoint3(), -camera.AsVector());
        }
    }

    /// <summary>
    /// Hemispheric extrusion pattern
    /// </summary>
    [SerializedClass("g_pin")]
    public class HemisphereGeometry : SphereGeometry
    {
        /// <summary>
        /// Uses the HemiSphere entry in place of the Sphere one.
        /// </summary>
        public override Dictionary<Plane, List<IMetaGeometry>> Geometries => SimpleIoCContainer.GetInstance<IMetaGeometryData>(Graphics.Geometrics.GeometryType.HemiSphere.ToString()).Geometries;

        /// Override to get the custom plane
        public override Plane GetCustomPlane(Matrix4 nodeTransform, Point3 mouseWorldCoords, CameraBase camera)
        {
            // Always returns the XY plane; the node transform, mouse position and camera are all
            // ignored.
            return Plane.PlaneXY;
        }
    }

    


    /// <summary>
    /// Geometric flat pin definition
    /// </summary>
    [SerializedClass("g_fpin")]
    public class FlatPinGeometry : Geometry
    {

    }

    /// <summary>
    /// Geometric box definition
    /// </summary>
    [SerializedClass("g_box")]
    public class BoxGeometry : Geometry, IMetaGeometryData
    {
        /// <summary>
        /// Gets the meta geometries of the box
        /// </summary>
        public virtual Dictionary<Plane, List<IMetaGeometry>> Geometries => SimpleIoCContainer.GetInstance<IMetaGeometryData>(Graphics.Geometrics.GeometryType.Box.ToString()).Geometries;
    }

    /// <summary>
    /// Geometric centered box definition
    /// </summary>
    [SerializedClass("g_boxC")]
    public class BoxCenteredGeometry : BoxGeometry
    {
    }

    /// <summary>
    /// Geometric cone definition
    /// </summary>
    [SerializedClass("g_cone")]
    public class ConeGeometry : Geometry, IMetaGeometryData
    {
        /// <summary>
        /// Virtual so that CylinderGeometry can substitute its own entry.
        /// </summary>
        public virtual Dictionary<Plane, List<IMetaGeometry>> Geometries => SimpleIoCContainer.GetInstance<IMetaGeometryData>(Graphics.Geometrics.GeometryType.Cone.ToString()).Geometries;
    }

    /// <summary>
    /// Geometric Cylinder Definition
    /// </summary>
    [SerializedClass("g_cylinder")]
    public class CylinderGeometry : ConeGeometry
    {
        /// <summary>
        /// Replaces the Cone entry with the Cylinder one.
        /// </summary>
        public override Dictionary<Plane, List<IMetaGeometry>> Geometries => SimpleIoCContainer.GetInstance<IMetaGeometryData>(Graphics.Geometrics.GeometryType.Cylinder.ToString()).Geometries;
    }

    /// <summary>
    /// Geometric plane definition
    /// </summary>
    [SerializedClass("g_plane")]
    public class PlaneGeometry : Geometry, IMetaGeometryData
    {
        /// <summary>
        /// Gets the meta geometries of the plane
        /// </summary>
        public Dictionary<Plane, List<IMetaGeometry>> Geometries => SimpleIoCContainer.GetInstance<IMetaGeometryData>(Graphics.Geometrics.GeometryType.Plane.ToString()).Geometries;
    }

    /// <summary>
    /// PlaneGeometry.Geometries is not virtual, so this type shares the Plane meta geometries.
    /// </summary>
    [SerializedClass("g_planeEdge")]
    public class PlaneEdgeGeometry : PlaneGeometry
    {

    }

    /// <summary>
    /// Geometric Marker Definition
    /// </summary>
    [SerializedClass("g_marker")]
    public class MarkerGeometry : Geometry, IMetaGeometryData
    {
        /// <summary>
        /// Markers are looked up under the Point entry.
        /// </summary>
        public Dictionary<Plane, List<IMetaGeometry>> Geometries => SimpleIoCContainer.GetInstance<IMetaGeometryData>(Graphics.Geometrics.GeometryType.Point.ToString()).Geometries;
    }
    
    /// <summary>
    /// Geometric Barrel Definition
    /// </summary>
    [SerializedClass("g_barrel")]
    public class BarrelGeometry : Geometry, IMetaGeometryData
    {
        public Dictionary<Plane, List<IMetaGeometry>> Geometries => SimpleIoCContainer.GetInstance<IMetaGeometryData>(Graphics.Geometrics.GeometryType.Barrel.ToString()).Geometries;
    }
}
