/*
 * Registers, in the IoC container, one `IMetaGeometryData` factory for each geometry type.
 */
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries.Primitives
{

    public static class MetaGeometryDataRegistrator
    {

        /// <summary>
        /// Must run before any of these types is resolved. Each factory is a lambda that builds a
        /// new instance, registered with `LifeDefinition.PerResolve`. The name key is the
        /// `GeometryType` value's `ToString()`, so resolving needs that exact string, for example
        /// "Box" for `GeometryType.Box`.
        /// </summary>
        public static void Register()
        {
            SimpleIoCContainer.Register<IMetaGeometryData>(LifeDefinition.PerResolve, () => new SphereMetaGeometryData(), GeometryType.Sphere.ToString());
            SimpleIoCContainer.Register<IMetaGeometryData>(LifeDefinition.PerResolve, () => new HemiSphereMetaGeometryData(), GeometryType.HemiSphere.ToString());
            SimpleIoCContainer.Register<IMetaGeometryData>(LifeDefinition.PerResolve, () => new BoxMetaGeometryData(), GeometryType.Box.ToString());
            SimpleIoCContainer.Register<IMetaGeometryData>(LifeDefinition.PerResolve, () => new CylinderMetaGeometryData(), GeometryType.Cylinder.ToString());
            SimpleIoCContainer.Register<IMetaGeometryData>(LifeDefinition.PerResolve, () => new ConeMetaGeometryData(), GeometryType.Cone.ToString());
            SimpleIoCContainer.Register<IMetaGeometryData>(LifeDefinition.PerResolve, () => new PlaneMetaGeometryData(), GeometryType.Plane.ToString());
            SimpleIoCContainer.Register<IMetaGeometryData>(LifeDefinition.PerResolve, () => new BarrelMetaGeometryData(), GeometryType.Barrel.ToString());
            SimpleIoCContainer.Register<IMetaGeometryData>(LifeDefinition.PerResolve, () => new PointMetaGeometryData(), GeometryType.Point.ToString());
        }
    }



}
