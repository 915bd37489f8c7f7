/*
 * Imports 3D files into scene nodes and pairs each node with the writer that serialized it.
 * ImportFiles hands Import3D two factories. The first opens a new temporary data file, records its
 * name in lastFileName and returns a serializer writing "MainStruct". The second builds a
 * SceneLoaderFlex that reads that same file back. Because ImportFiles is an iterator, none of this
 * runs until the result is enumerated. Callers then use each ImportedSceneNode to register its
 * renderables, and Finish finalizes the writer stream and disposes the node's loader.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Serializers;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;


namespace QUADATO.Harness.Graphics.Importers
{
    public class ImportedSceneNode
    {
        private SceneNode _sceneNode;
        private IFlexWriter _flexWriter;

        public BaseRenderable_New Renderable => _sceneNode?.Renderable;
        public SceneNode SceneNode => _sceneNode;


        public ImportedSceneNode(SceneNode node, IFlexWriter writer)
        {
            _sceneNode = node;
            _flexWriter = writer;
        }



        /// <summary>
        /// Naming is off while nodes register. Afterwards only nodes whose Name is null or empty
        /// get a generated name, and then the static flag is turned back on.
        /// </summary>
        public void RegisterRenderables()
        {
            RenderableConfig.Generate_names = false;
            // Covers the node itself and all of its sub-nodes, making each one registered,
            // highlightable and selectable.
            _sceneNode.AllSubNodesWithThis().ForEach(n =>
                {
                    n.Renderable.Register();
                    n.Renderable.Highlightable = true;
                    n.Renderable.Selectable = true;
                });
            _sceneNode.AllSubNodesWithThis().Where(n => n.Name.IsNullOrEmpty()).ForEach(n => n.Renderable.GenerateName());
            RenderableConfig.Generate_names = true;
        }


        /// <summary>
        /// Finalizes the writer stream with true, then disposes the loader attached to this scene
        /// node.
        /// </summary>
        public void Finish()
        {
            FileManager.FinalizeWriterStream(_flexWriter, true);
            _sceneNode.Loader.Dispose();
        }
    }

    public class Importer3D
    {

        public static IEnumerable<ImportedSceneNode> ImportFiles(IEnumerable<string> fileNames, IImport3D import3D, LoadingContext loadingContext, Geometrics.Style defaultStyle)
        {
            string lastFileName = null;
            IFlexWriter writer = null;
            // The two lambdas share lastFileName, so the loader factory opens whichever temporary
            // file the serializer factory created most recently.
            var nodes = import3D.Import3D(fileNames.ToList(), loadingContext, defaultStyle, () => {
                lastFileName = TempFileManager.GenerateTempFileName("dat");
                writer = FileManager.OpenUpdate(lastFileName, FlexStreamFileType.UncompressedData4, false);
                return SceneNodeSerializerFactory.GetIFlexSerializer(writer, "MainStruct");
            }, (ser) => {
                    return new SceneLoaderFlex(ser, lastFileName, "MainStruct", true);
            });

            // Each wrapper gets the value writer holds at the time it is yielded, which is the
            // writer the factory opened most recently.
            foreach(var node in nodes)
            {
                yield return new ImportedSceneNode (node, writer);
            }
        }


    }
}
