using System.Collections.Generic;
using QUADATO.Harness.MathLib;

using QUADATO.Harness.Common.Colors;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Common.Visitors;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    public interface IMetaGeometryData
    {
        Dictionary<Plane, List<IMetaGeometry>> Geometries { get; }
    }
}
