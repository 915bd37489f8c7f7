/*
 * Creates scene node serializers. There is one for an import directory, one for a flex writer and
 * one for a scene in chunk storage.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Serializers.Implementation;

namespace QUADATO.Harness.Graphics.Serializers
{  
    public static class SceneNodeSerializerFactory
    {
        /// <summary>
        /// The directory is passed unchanged to the import serializer.
        /// </summary>
        public static ISceneNodeSerializer GetImportSerializer(string directory)
        {
            return new ImportSerializer(directory);
        }
        
        /// <summary>
        /// Writes go through the given flex writer; prefix names the chunks.
        /// </summary>
        public static ISceneNodeSerializer GetIFlexSerializer(IFlexWriter w, string prefix)
        {
            return new WriterSceneNodeSerializer(w, prefix);
        }
        
        /// <summary>
        /// fid selects the scene's chunks in storage; prefix becomes the serializer's naming
        /// prefix.
        /// </summary>
        public static ISceneNodeSerializer GetSTDSerializer(Core.Interfaces.IStorageRead storage, int fid, string prefix)
        {
            return new STDSceneNodeSerializer(storage, fid, prefix);
        }
    }
}
