/*
 * Kinds of meta geometry, numbered implicitly from Line = 0 up to CoordinateSystem = 4.
 */
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    public enum MetaGeometryType
    {
        Line = 0,
        Arc,
        Circle,
        Point,
        CoordinateSystem
    }
}
