/*
 * A geometry with no data of its own; one constructor stores an internal ID and passes true to
 * Geometry.
 */
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    public class TesselatedGeometry : Geometry
    {
        public TesselatedGeometry() : base()
        {

        }

        public TesselatedGeometry(long internalID) : base(true)
        {
            _internalId = internalID;
        }
    }
}
