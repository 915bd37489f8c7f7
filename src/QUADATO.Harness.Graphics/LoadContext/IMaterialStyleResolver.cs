/*
 * Maps a material id to a Style: the registered resolver searches predefined materials, then the
 * library provider, and otherwise uses the default-color style from the context's cache.
 */
using System;
using System.Linq;
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Geometrics;

namespace QUADATO.Harness.Graphics.LoadContext
{
    public interface IMaterialStyleResolver
    {
        Style GetStyleFromMaterialId(LoadingContext context, Tuple<Guid, GUIDVer> materialId, Guid neededStyleId);
    }

    /// <summary>
    /// Registered as a singleton; the class has no fields, so one instance can serve every lookup.
    /// </summary>
    [IoCRegister(typeof(IMaterialStyleResolver), LifeDefinition.Singleton)]
    public class StdSystemMaterialStyleResolver : IMaterialStyleResolver
    {
        public Style GetStyleFromMaterialId(LoadingContext context, Tuple<Guid, GUIDVer> materialId, Guid neededStyleId)
        {
            Material material = Material.GetPredefinedMaterials().FirstOrDefault(m => m.Id == materialId.Item1);
            // The provider is asked only when no predefined material matched and
            // LibrarySystem.Provider is not null.
            if (material == null && LibrarySystem.Provider != null)
                material = LibrarySystem.Provider.GetMaterial(materialId.Item1);

            // When no material is found, neededStyleId is not used.
            if (material == null)
                return context.StyleCache.FindOrCreateStyle(Settings.Common.DefaultColor);

            return Style.CreateFromMaterial(material, neededStyleId, context);
        }
    }
}
