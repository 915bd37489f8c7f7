/*
 * Holds meta geometries as lists keyed by Plane in a dictionary.
 */
using System.Collections.Generic;
using QUADATO.Harness.MathLib;

using QUADATO.Harness.Core.Graphicals;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    public interface IMetaGeometryData
    {
        Dictionary<Plane, List<IMetaGeometry>> Geometries { get; }
    }
}
