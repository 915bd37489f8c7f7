/*
 * Rewrites a scene that is already stored in a library and records which materials it uses.
 * Save3DScene reads the scene for the given fid from provider.StorageRead and deserializes it
 * under a LoadingContext that uses the standard material resolver. It attaches one SceneLoaderStd
 * for the same fid to every node, serializes the collection back, and then disposes the loader.
 * Finally it collects the material Guid of each node that carries material data and passes that
 * list to entity.SaveUsedMaterials.
 */
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.Core.LibEntities;
using System;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Core.Library.Managers;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Managers;
using QUADATO.Harness.Core.Extensions;
using System.Runtime.CompilerServices;


namespace QUADATO.Harness.Graphics.Importers
{
    public static class QuadatoImportedGraphicsSaver
    {
        public static void Save3DScene(ILibEntityWithQuadatoImport entity, ILibraryProvider provider, int fid)
        {
            var serializer = SceneNodeSerializerFactory.GetSTDSerializer(provider.StorageRead, fid, "MainStruct");
            using (var ctx = new LoadingContext("ForceSaveLibEntity"))
            {
                ctx.InstanceMaterialResolver = new StdSystemMaterialStyleResolver();
                var sceneCollection = serializer.Deserialize(ctx);
                var sceneLoader = new SceneLoaderStd(provider.StorageRead, "MainStruct", false) { FID = fid };
                // Every node shares the one loader, which points at the same fid, before the
                // collection is written back.
                sceneCollection.ForEach(n => n.Loader = sceneLoader);

                // The loader is disposed only after serialization, and everything runs inside the
                // using block, so the context outlives both steps.
                serializer.Serialize(sceneCollection, true);
                sceneLoader.Dispose();

                // Only nodes that report material data contribute an entry. Repeated Guids are not
                // merged here, and every entry is marked as a material.
                var appList = new AppearanceList(sceneCollection
                        .Where(n => n.HasData(SceneNodeDataType.Material))
                        .Select(n => new AppearanceUsage
                        {
                            Id = n.GetData<Guid>(SceneNodeDataType.Material),
                            IsMaterial = true
                        }));
                entity.SaveUsedMaterials(appList, fid, provider);
            }
        }
    }
}
