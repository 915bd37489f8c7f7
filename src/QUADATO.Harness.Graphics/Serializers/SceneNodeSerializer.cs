using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.Textures;
using QUADATO.Harness.IO;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QUADATO.Harness.Graphics.Serializers
{
    /// <summary>
    /// Serialization of SceneNode stac, geometries, styles (textures, images), shared geometries
    /// </summary>
    public abstract class SceneNodeSerializer : SceneNodeDeSerializer, ISceneNodeSerializer
    {
        #region Fields
        /// <summary>
        /// Used in ToLookupByGuid to strip the prefix that GetSharedGeomId adds. The two must stay
        /// in step.
        /// </summary>
        private readonly int _geometriesChunkNameLength = "geometries\\".Length;
        #endregion

        #region Abstract
        /// <summary>
        /// Gets write stream for the given shared resource.
        /// </summary>
        protected abstract Stream GetSharedWriteStream(string name);

        /// <summary>
        /// Gets names of all stored resources.
        /// </summary>
        protected abstract IEnumerable<string> GetAllResourceNames();

        /// <summary>
        /// Releases the given resource.
        /// </summary>
        protected abstract void FreeResource(string name);

        /// <summary>
        /// Gets write stream for the given resource.
        /// </summary>
        protected abstract Stream GetWriteStream(string name);
        #endregion

        #region Protected
        /// <summary>
        /// Creates new Serializer with given naming prefix.
        /// </summary>
        /// <param name="prefix">Is a chunk name if this serializer is used for local storage. Or it is the filename prefix if this serializer is used for disk storage.</param>
        public SceneNodeSerializer(string prefix) : base(prefix)
        {
        }
        #endregion

        #region Interface Implementation
        /// <summary>
        /// Prepares the serialization writers for a shared geometry. This method must be called before serializing the geometry itself.
        /// </summary>
        /// <param name="sharedGeometry">The shared geometry.</param>
        public void PrepareSharedGeometryWriters(SharedGeometryBase sharedGeometry)
        {
            if(sharedGeometry is ImportedShellGeometry)
            {
                PrepareShellSave((ImportedShellGeometry)sharedGeometry);
            }
            else if(sharedGeometry is BREPGeometry)
            {
                PrepareBREPSave((BREPGeometry)sharedGeometry);
            }
        }

        /// <summary>
        /// Serializes scene node tree from given root.
        /// Geometry is optionaly serialized.
        /// (It is not serialized only if the geometry was deserialized from the shared geometry.)
        /// Optionaly the used Scene Styles are serialized too. 
        /// (They are used when these scene node tree parts are joined together.)
        /// </summary>
        /// <param name="root">Top level node.</param>
        /// <param name="fullSave">Read/writes also shared resources.</param>
        /// <param name="changeGeomSaveState">Marks the serialized geometries as already saved.</param>
        /// <param name="disposeLoaders">Releases loaders from the geometries</param>
        /// <returns>Always true</returns>
        public bool Serialize(SceneNode root, bool fullSave, bool changeGeomSaveState, bool disposeLoaders)
        {
            // Only the root's sub-nodes are written, not the root itself. Nodes, geometries and
            // shared geometries are written, and in a partial save only unsaved styles, textures
            // and images are written.
            return Serialize(new SceneNodeCollectionLight(root.SubNodes), true, true, fullSave, true, changeGeomSaveState, true, disposeLoaders);
        }

        /// <summary>
        /// Serializes scene node tree from given root nodes.
        /// Geometry is optionaly serialized.
        /// (It is not serialized only if the geometry was deserialized from the shared geometry.)
        /// Optionaly the used Scene Styles are serialized too. 
        /// (They are used when these scene node tree parts are joined together.)
        /// </summary>
        /// <param name="rootNodes">Top level node collection.</param>
        /// <param name="fullSave">Read/writes also shared resources.</param>
        /// <param name="changeGeomSaveState">Marks the serialized geometries as already saved.</param>
        /// <param name="disposeLoaders">Releases loaders from the geometries</param>
        /// <returns>Always true</returns>
        public bool Serialize(IEnumerable<SceneNode> rootNodes, bool fullSave, bool changeGeomSaveState, bool disposeLoaders)
        {
            return Serialize(new SceneNodeCollectionLight(rootNodes), true, true, fullSave, true, changeGeomSaveState, true, disposeLoaders);
        }
        /// <summary>
        /// Serializes shared geometries from given nodes
        /// </summary>
        /// <param name="nodes">Nodes from which extract shared geometries</param>
        /// <param name="fullsave">Performs full save, also shared geometries already marked as saved are written.</param>
        /// <param name="changeSaveFlag">Shared geometry is marked as saved.</param>
        /// <param name="disposeLoaders">Releases loaders from the geometries</param>
        public void SerializeSharedGeometries(IEnumerable<SceneNode> nodes, bool fullsave, bool changeSaveFlag, bool disposeLoaders)
        {
            SaveSharedGeometriesInternal(new List<SceneNode>(nodes), fullsave, changeSaveFlag, disposeLoaders);
        }
        /// <summary>
        /// Just for the backward compatibility.
        /// </summary>
        public bool SerializeWithStyles(SceneNode root, bool serializeSharedGeoms = false, bool disposeLoaders = true)
        {
            // Writes full style, texture and image collections under the prefix. Geometry save
            // state is never changed here.
            return Serialize(new SceneNodeCollectionLight(root.SubNodes), true, true, true, false, false, serializeSharedGeoms, disposeLoaders);
        }

        /// <summary>
        /// Serializes the custom data
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="id">The id.</param>
        /// <exception cref="ArgumentException">id cannot be empty</exception>
        /// <exception cref="System.ArgumentException">id cannot be empty</exception>
        public void SerializeCustomData(Dictionary<string, object> data, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id cannot be empty");
            }
            if(data == null)
            {
                return;
            }

            ObjPairList customAttributes = new ObjPairList();
            foreach (KeyValuePair<string, object> kvp in data)
            {
                ObjPair customAttribute = new ObjPair();
                customAttribute.ID = kvp.Key;
                customAttribute.Value = kvp.Value;
                customAttributes.Add(customAttribute);
            }

            using (Stream stream = this.GetWriteStream(_prefix + id))
            {
                Serializer.Serialize(stream, customAttributes, this._serializeFormat);
            }
        }

        public ImportedShellGeometry CreateImportedShellGeometry()
        {
            return new ImportedShellGeometry(true);
        }

        public BREPGeometry CreateBREPGeometry()
        {
            return new BREPGeometry(true);
        }

        /// <summary>
        /// Groups every "geometries\\" resource by its geometry Guid. For example,
        /// "geometries\\&lt;id&gt;" and "geometries\\&lt;id&gt;_v.bin" share one key. Every group
        /// whose id is not in keepIDs is freed.
        /// </summary>
        public void CleanUnusedSharedGeometries(IEnumerable<Guid> keepIDs)
        {
            //Dictionary <ID, resouces>
            Dictionary<Guid, string[]> resToFree = GetAllResourceNames().Where(n => n.StartsWith("geometries\\")).ToArray().ToLookup(ToLookupByGuid).ToDictionary(g => g.Key, g => g.ToArray());
            //Because of shared geometry release after param computation wee need to remove empty geom id for all geoms without shared geom
            if (resToFree.ContainsKey(Guid.Empty)) resToFree.Remove(Guid.Empty);
            foreach (Guid id in keepIDs)
            {
                if (resToFree.ContainsKey(id))
                    resToFree.Remove(id);
            }
            foreach (var value in resToFree)
            {
                Log.WriteVerbose("Cleaning mess after geometry {0}".FormatMe(value.Key));
                value.Value.ForEach(FreeResource);
            }
        }

        #endregion

        #region Utils
        /// <summary>
        /// Gets write stream for given file name in given director
        /// </summary>
        /// <param name="dir">Given directory (without separator at the end)</param>
        /// <param name="name">File name (without preceding separator)</param>
        /// <returns>Write stream</returns>
        protected Stream GetFileWriteStream(string dir, string name)
        {
            // The parent directory is created on demand. FileMode.Create truncates an existing
            // file.
            string path = IOTools.Build(dir, name);
            var pdir = IOTools.GetDir(path);
            if (!IOTools.DirExists(pdir))
            {
                IOTools.CreateDirectory(pdir);
            }
            return File.Open(path, FileMode.Create);
        }


        /// <summary>
        /// Gets read stream for given file name in given director
        /// </summary>
        /// <param name="dir">Given directory (without separator at the end)</param>
        /// <param name="name">File name (without preceding separator)</param>
        /// <returns>Read stream</returns>
        protected Stream GetFileReadStream(string dir, string name)
        {
            string path = IOTools.Build(dir, name);
            // A missing file gives null, which the readers treat as an absent resource.
            if (!IOTools.Exists(path))
            {
                return null;
            }
            return File.OpenRead(path);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Saves shared geometries from given nodes
        /// </summary>
        /// <param name="nodes">Nodes from which extract shared geometries</param>
        /// <param name="fullsave">Performs full save, also shared geometries already marked as saved are written.</param>
        /// <param name="changeSaveState">Shared geometry is marked as saved.</param>
        /// <param name="disposeLoaders">Releases loaders from the geometries</param>
        private void SaveSharedGeometriesInternal(IEnumerable<SceneNode> nodes, bool fullsave, bool changeSaveState, bool disposeLoaders)
        {
            // Each shared geometry id is handled at most once per call. Each loader is activated
            // once and is disposed only at the end, and only when disposeLoaders is set.
            SharedGeometryBase sg;
            ISceneLoader loader;
            HashSet<Guid> savedGeoms = new HashSet<Guid>();
            //loaders to dispose
            HashSet<ISceneLoader> loadersToDispose = new HashSet<ISceneLoader>();
            foreach (SceneNode node in nodes)
            {
                // The loader is reset for each node, so a geometry is always read through its own
                // node's loader.
                loader = null;
                IGeometryReference[] geomRefs = node.Geometries.OfType<IGeometryReference>().ToArray();
                foreach (IGeometryReference gr in geomRefs)
                {
                    if (savedGeoms.Contains(gr.SharedGeometryId)) continue;
                    // The id is marked as handled before the geometry is fetched, so a null
                    // geometry is not retried for later references.
                    savedGeoms.Add(gr.SharedGeometryId);

                    if (loader == null) loader = node.Loader;
                    if (loader != null && !loadersToDispose.Contains(loader))
                    {
                        loader.Activate(node.LoadingContext);
                        loadersToDispose.Add(loader);
                    }
                    sg = gr.GetSharedGeometry(node);
                    if (sg == null) continue;
                    var id = GetSharedGeomId(sg.ID);
                    // An existing shared resource is never overwritten, even in a full save.
                    // fullsave only bypasses the IsSaved check.
                    if (!SharedResourceExists(id) && (!sg.IsSaved || fullsave))
                    {
                        // Binary writers must exist before the geometry is serialized. Geometries
                        // created in the importer skip this step.
                        if (!sg.CreatedInImporter) this.PrepareSharedGeometryWriters(sg);
                        using (Stream sgstream = this.GetSharedWriteStream(id))
                        {
                            Serializer.Serialize(sgstream, sg, this._serializeFormat);
                        }
                        //switch to serialized
                        if (loader != null && loader.PrepareSharedGeometryReaders(sg))
                            sg.Save();
                        if (changeSaveState) sg.IsSaved = true;
                    }
                }
            }
            //release loaders
            if (disposeLoaders) loadersToDispose.ForEach(l => l.Dispose());
            loadersToDispose.Clear();
        }

        private bool Serialize(SceneNodeCollectionLight nodes, bool serNodes, bool serGeoms, bool fullSave, bool saveOnlyNonsaved, bool changeGeomSaveState, bool serializeSharedGeoms, bool disposeLoaders)
        {
            if (serNodes)
            {
                using (Stream model_stream = this.GetWriteStream(_prefix + NODES))
                {
                    Serializer.Serialize(model_stream, nodes, this._serializeFormat);
                }
            }
            //Create geometries collection
            var toSerialize = new LinkedList<SceneNode>();
            // The predicate is always false for the root itself, so only descendants are tested
            // against their parent's IsBreakingSerialization.
            foreach (var rootNode in nodes)
                rootNode.FillAllSubNodes(toSerialize, n => n != rootNode && n.Parent.IsBreakingSerialization);
            // Collected before shared geometries are saved, so it reflects the nodes as they were
            // gathered.
            GeometryCollection geoms = new GeometryCollection(toSerialize.SelectMany(n => n.Geometries));
            if (serializeSharedGeoms)
                SaveSharedGeometriesInternal(toSerialize, fullSave, changeGeomSaveState, disposeLoaders);
            if (serGeoms)
            {
                using (Stream geom_stream = this.GetWriteStream(_prefix + GEOMS))
                {
                    Serializer.Serialize(geom_stream, geoms, this._serializeFormat);
                }
            }
            //Create style, texture and image collection
            StyleCollection styles = new StyleCollection(toSerialize.Select(n => n.Style).WhereNotNull().Where(s => !s.IsPredefinedStyle && !s.IsInternalStyle).Distinct(StyleGuidComparer.Comparer));
            TextureCollection textures = new TextureCollection(styles.SelectMany(s => s.Textures).WhereNotNull().Where(t => !t.IsInternalTexture).Distinct(TextureGuidComparer.Comparer));
            ImageCollection images = new ImageCollection(textures.Select(t => t.Image).WhereNotNull().Where(i => !i.IsInternalImage));

            // A full save writes whole collections under the prefix, plus each bitmap as a shared
            // PNG. Otherwise each item is written as its own shared resource.
            if (fullSave)
            {
                using (Stream styles_stream = this.GetWriteStream(_prefix + STYLES))
                {
                    Serializer.Serialize(styles_stream, styles, this._serializeFormat);
                }
                using (Stream textures_stream = this.GetWriteStream(_prefix + TEXTURES))
                {
                    Serializer.Serialize(textures_stream, textures, this._serializeFormat);
                }
                using (Stream images_stream = this.GetWriteStream(_prefix + IMAGES))
                {
                    Serializer.Serialize(images_stream, images, this._serializeFormat);
                }
                foreach (var img in images)
                {
                    using (Stream imgstream = this.GetSharedWriteStream(GetImageBinId(img.ID)))
                    {
                        img.Bitmap.Save(imgstream, ImageFormat.Png);
                    }
                }
            }
            else
            {
                IEnumerable<Style> exStyles = styles;
                IEnumerable<Texture> exTextures = textures;
                IEnumerable<BitmapImage> exImages = images;
                // ToArray takes a snapshot first, so setting IsSaved inside the loops does not
                // change what is enumerated.
                if (saveOnlyNonsaved)
                {
                    exStyles = styles.Where(s => !s.IsSaved).ToArray();
                    exTextures = textures.Where(s => !s.IsSaved).ToArray();
                    exImages = images.Where(s => !s.IsSaved).ToArray();
                }
                string id;
                foreach (var st in exStyles)
                {
                    id = GetStyleId(st.ID);
                    // Existing shared resources are kept as they are. In that case the item is not
                    // marked saved.
                    if (!SharedResourceExists(id))
                    {
                        using (Stream stylestream = this.GetSharedWriteStream(id))
                        {
                            Serializer.Serialize(stylestream, st, this._serializeFormat);
                        }
                        if (saveOnlyNonsaved) st.IsSaved = true;
                    }
                }
                foreach (var te in exTextures)
                {
                    id = GetTextureId(te.ID);
                    if (!SharedResourceExists(id))
                    {
                        using (Stream textstream = this.GetSharedWriteStream(id))
                        {
                            Serializer.Serialize(textstream, te, this._serializeFormat);
                        }
                        if (saveOnlyNonsaved) te.IsSaved = true;
                    }
                }
                foreach (var im in exImages)
                {
                    id = GetImageId(im.ID);
                    if (!SharedResourceExists(id))
                    {
                        using (Stream imstream = this.GetSharedWriteStream(id))
                        {
                            Serializer.Serialize(imstream, im, this._serializeFormat);
                        }
                        using (Stream imgstream = this.GetSharedWriteStream(GetImageBinId(im.ID)))
                        {
                            im.Bitmap.Save(imgstream, ImageFormat.Png);
                        }
                        if (saveOnlyNonsaved) im.IsSaved = true;
                    }
                }
            }
            toSerialize.Clear();
            // Written without the prefix, and after all other data. SceneLoaderStd.IsOldVersion
            // checks this exact name.
            using (Stream newser = this.GetWriteStream("NEW_SER_FLAG"))
            {
                newser.Write(ControlSceneManager.NEW_SER_FLAG_BIN, 0, ControlSceneManager.NEW_SER_FLAG_BIN.Length);
            }
            return true;
        }

        private void PrepareShellSave(SharedGeometryBase sharedGeometry)
        {
            ImportedShellGeometry sg = (ImportedShellGeometry)sharedGeometry;

            var prefix = GetSharedGeomId(sg.ID) + "_";

            // Writers are created only once, and existing writers are kept. The four names match
            // the readers in PrepareImportedGeometry.
            if (sg.VerticeW == null)
            {
                sg.VerticeW = new BinaryWriter(GetSharedWriteStream(prefix + VERTICES));
                sg.IndicesW = new BinaryWriter(GetSharedWriteStream(prefix + INDICES));
                sg.NormalsW = new BinaryWriter(GetSharedWriteStream(prefix + NORMALS));
                sg.TexCoordsW = new BinaryWriter(GetSharedWriteStream(prefix + TEXTURECOORDS));
            }
        }

        private void PrepareBREPSave(SharedGeometryBase sharedGeometry)
        {
            BREPGeometry sg = (BREPGeometry)sharedGeometry;
            
            var prefix = GetSharedGeomId(sg.ID) + "_";           

            // The writer is created once and reused on later calls.
            if (sg.DataW == null)
            {
                sg.DataW = new BinaryWriter(GetWriteStream(prefix + PRC));
            }
        }

        /// <summary>
        /// Example: "geometries\\&lt;guid&gt;_v.bin" loses its first 11 characters and is cut at
        /// the first '_', leaving the Guid text. With no '_', the first 36 characters are used, the
        /// length of a Guid in default format. Text that does not parse maps to Guid.Empty.
        /// </summary>
        private Guid ToLookupByGuid(string resname)
        {
            if (resname.IsNullOrWhiteSpace()) return Guid.Empty;
            //remove "geometries/" from name
            resname = resname.Substring(_geometriesChunkNameLength);
            //findd first "_" after "geom_id"
            var end = resname.IndexOf('_');
            if (end < 0) end = Guid.Empty.ToString().Length;
            Guid ret;
            if (!Guid.TryParse(resname.Substring(0, end), out ret))
                return Guid.Empty;
            return ret;
        }
        #endregion
    }
}
