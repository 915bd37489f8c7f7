using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    /// <summary>
    /// Metageometries that have custom plane transformation.
    /// </summary>
    public interface IMetaCustomPlaneData : IMetaGeometryData
    {
        /// <summary>
        /// Returns plane to which custom metageometry is aligned.
        /// </summary>
        /// <param name="nodeTransform">Current node transformation.</param>
        /// <param name="mouseWorldCoords">World coordinates of the mouse cursor.</param>
        /// <param name="camera">Current rendering camera.</param>
        Plane GetCustomPlane(Matrix4 nodeTransform, Point3 mouseWorldCoords, CameraBase camera);
    }
}
