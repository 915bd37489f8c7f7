using System;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Geometrics;

namespace QUADATO.Harness.Graphics.LoadContext
{
    public interface IMaterialStyleResolver
    {
        Style GetStyleFromMaterialId(LoadingContext context, Tuple<Guid, GUIDVer> materialId, Guid neededStyleId);
    }
}
