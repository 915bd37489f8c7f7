/*
 * Loads a serialized scene package and its shared resources through streams that concrete
 * subclasses supply. Package entries (nodes, geometries, styles, textures, images, custom
 * settings) are read by name under a prefix, and single shared items are read by Guid through a
 * separate shared stream. Deserialize drives a full load in dependency order: images, then
 * textures bound to the image cache, then styles bound to textures and merged into the style
 * cache, then geometries, then nodes. Nodes are renumbered with the same Guid map as the
 * geometries and initialised with that map and the merged-style map. Every loader returns null
 * when its stream is missing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Textures;

namespace QUADATO.Harness.Graphics.Serializers
{
    public abstract class SceneNodeDeSerializer:ISceneNodeDeSerializer, IDisposable
    {
        /// <summary>
        /// Prepended to every package entry name passed to GetReadStream, including custom-settings
        /// ids, but never to shared resource names.
        /// </summary>
        protected string _prefix;
        internal const string NODES = "nodes.dat";//SceneNodeCollectionLight
        internal const string GEOMS = "geometries.dat";//GeometryCollection
        internal const string STYLES = "styles.dat";//StyleCollection
        internal const string IMAGES = "images.dat";
        internal const string TEXTURES = "textures.dat";

        /// <summary>
        /// Suffixes for raw binary geometry data, appended to "geometries\{id}_", giving for
        /// example "geometries\{id}_v.bin" for vertices.
        /// </summary>
        internal const string PRC = "prc.bin";
        internal const string VERTICES = "v.bin";
        internal const string INDICES = "i.bin";
        internal const string NORMALS = "n.bin";
        internal const string TEXTURECOORDS = "t.bin";

        /// <summary>
        /// Format used by every Serializer.Deserialize call in this class.
        /// </summary>
        protected SerializeFormat _serializeFormat = SerializeFormat.Json;

        public SceneNodeDeSerializer(string prefix)
        {
            this._prefix = prefix;
        }

        /// <summary>
        /// Nodes are read without renumbering and without a context, so nothing is registered in
        /// any cache; when nodes.dat is absent, null is passed to Create.
        /// </summary>
        public ID_flag_TreeNode GetID_flag_TreeNode()
        {
            return IDFlagTreeNodeCreator.Create(this.DeseralizeNodes(false, null));
        }


        /// <summary>
        /// Dispatches on the runtime type of the geometry; any other type returns false without
        /// opening a stream.
        /// </summary>
        public bool PrepareSharedGeometryReaders(SharedGeometryBase g)
        {
            if (g is ImportedShellGeometry)
                return this.PrepareImportedGeometry((ImportedShellGeometry)g);
            else if (g is BREPGeometry)
                return this.PrepareBREPGeometry((BREPGeometry)g);
            return false;
        }

        /// <summary>
        /// Order matters: textures resolve their images from context.ImageCache, styles resolve
        /// textures, and node initialisation needs renumberDict already filled by geometry
        /// renumbering. Because styles, textures and images are loaded with register=true, context
        /// must be non-null when loadStyles is true, and also when loadGeoms is true.
        /// </summary>
        public SceneNodeCollectionLight Deserialize(LoadingContext context, bool   renumber=false, Dictionary<Guid, Guid> renumberDict = null, bool loadGeoms=true, bool loadStyles=true)
        {
            Log.StartTaskGroup("Deserialize");
            // Geometry and node renumbering must share one old-to-new Guid map, so one is created
            // here when the caller asked for renumbering without supplying it; a supplied map is
            // filled in place.
            if (renumber && renumberDict == null)
            {
                renumberDict = new Dictionary<Guid, Guid>(50);
            }
            ImageCollection images = null;
            TextureCollection textures = null;
            StyleCollection styles = null;
            GeometryCollection geometries = null;
            Dictionary<Guid, Guid> mergedStyles = null;
            if (loadStyles)
            {
               images = this.DeserializeImages(true,context);
               textures = this.DeserializeTextures(true,context);
               if (textures != null)
                   textures.ForEach(t => t.InitializeImage(this,context.ImageCache));
               styles = this.DeseralizeStyles(true,out mergedStyles,context);
               if (styles != null)
                   styles.ForEach(t => t.InitializeTextures(this));
            }
            if (loadGeoms)
                geometries = this.DeseralizeGeometries(true, renumber, renumberDict, context);
            SceneNodeCollectionLight nodes = this.DeseralizeNodes(renumber, renumberDict, context);

            if (loadGeoms && nodes != null)//there's no need of geometry initialisation when geometries are not loaded
                nodes.ForEach(n => n.InitRecursive(renumber, renumberDict, mergedStyles));

            if (geometries != null)
                Log.Write("Geometries : " + geometries.Count);
            if (styles != null)
                Log.Write("Styles : " + styles.Count);
            if (images != null)
                Log.Write("Images : " + images.Count);
            if (textures != null)
                Log.Write("Textures : " + textures.Count);
            Log.EndTaskGroup();
            return nodes;
        }


        /// <summary>
        /// The shared name is "geometries\{id}"; null comes back when the shared stream is missing.
        /// </summary>
        public SharedGeometryBase DeseralizeGeometry(Guid id)
        {
                return this.Load<SharedGeometryBase>(id,GetSharedGeomId);
               
        }
        public Style DeserializeStyle(Guid id)
        {
                return this.Load<Style>(id, GetStyleId);
        }
        public Texture DeserializeTexture(Guid id)
        {
            return this.Load<Texture>(id,GetTextureId);
        }
        /// <summary>
        /// Metadata is read from "images\I{id}", then pixel data from "images\B{id}.png"; an image
        /// whose PNG is missing is still returned, with its Bitmap left unset.
        /// </summary>
        public BitmapImage DeserializeImage(Guid id)
        {
            BitmapImage img = this.Load<BitmapImage>(id, GetImageId);
            if (img != null)
                LoadBMPImage(img);
            return img;
        }

        /// <summary>
        /// When pairs repeat an ID, the later value overwrites the earlier one. Returns null for a
        /// missing stream, an empty or null list, or any exception, which is logged instead of
        /// rethrown.
        /// </summary>
        public Dictionary<string, object> DeserializeCustomSettings(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("id cannot be empty");
            try
            {
                ObjPairList settings = null;
                using (var stream = this.GetReadStream(this._prefix + id))
                {
                    if (stream != null)
                        settings = Serializer.Deserialize<ObjPairList>(stream, this._serializeFormat, true); ;
                }
                if (settings == null || settings.Count == 0)
                    return null;
                Dictionary<string, object> result = new Dictionary<string, object>();
                foreach (var kp in settings)
                    result[kp.ID] = kp.Value;
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, true);
                return null;
            }
        }

        public virtual void Dispose()
        {

        }

        /// <summary>
        /// Callers treat a null stream as an absent entry rather than an error.
        /// </summary>
        protected abstract Stream GetReadStream(string name);
        protected abstract Stream GetSharedReadStream(string name);
        protected abstract bool SharedResourceExists(string name);


        /// <summary>
        /// Shared resource names are built from a folder and the Guid; images use an "I" prefix for
        /// metadata and a "B" prefix plus ".png" for the bitmap, so both live in one folder.
        /// </summary>
        protected string GetSharedGeomId(Guid id)
        {
            return "geometries\\" + id.ToString();
        }
        protected string GetStyleId(Guid id)
        {
            return "styles\\" + id.ToString();
        }
        protected string GetTextureId(Guid id)
        {
            return "textures\\" + id.ToString();
        }
        protected string GetImageId(Guid id)
        {
            return "images\\I" + id.ToString();
        }
        protected string GetImageBinId(Guid id)
        {
            return "images\\B" + id.ToString()+".png";
        }
        protected void AssertStr(Stream s)
        {
        }
        /// <summary>
        /// A Bitmap built from a stream needs that stream to stay open, so its pixels are copied
        /// into a second Bitmap and the first is disposed with the stream; the copy has no tie to
        /// the stream.
        /// </summary>
        protected void LoadBMPImage(BitmapImage img)
        {
            using (var stream = this.GetSharedReadStream(this.GetImageBinId(img.ID)))
            {
                if (stream != null)
                {
                    using (var loaded = new Bitmap(stream))
                        img.Bitmap = new Bitmap(loaded);
                }
            }
        }

        /// <summary>
        /// deserializes scenenodecollections
        /// there's always collection of top nodes serialized
        /// </summary>
        private SceneNodeCollectionLight DeseralizeNodes(bool renumber,  Dictionary<Guid, Guid> renumberDict,LoadingContext  context=null)
        {
            // The collection holds only top-level nodes; descendants are reached through
            // AllSubNodesWithThis.
            using (var stream = GetReadStream(this._prefix + SceneNodeDeSerializer.NODES))
            {
                if (stream == null)
                    return null;
                SceneNodeCollectionLight data = (SceneNodeCollectionLight)Serializer.Deserialize(null, stream, this._serializeFormat, null, false, true);
                #region renumbering
                // Every node and descendant gets its ID remapped through renumberDict, which must
                // be non-null here.
                if (renumber)
                    data.SelectMany(c => c.AllSubNodesWithThis()).ForEach(n => n.Renumber(renumberDict));
                #endregion

                // Registers each node, including all descendants, in the context's node cache.
                if (context != null)
                    context.NodeCache.Register(data?.SelectMany(n => n.AllSubNodesWithThis()).EmptyIfNull());
                return data;
            }
        }
        /// <summary>
        /// mergedStyles stays null when the stream is missing or register is false.
        /// </summary>
        private StyleCollection DeseralizeStyles(bool register,out Dictionary<Guid, Guid> mergedStyles,LoadingContext context=null)
        {
            Dictionary<Guid, Guid> merged = null;
            mergedStyles = null;
            using (var stream = GetReadStream(this._prefix + STYLES))
            {
                if (stream == null)
                    return null;

                StyleCollection ret = Serializer.Deserialize<StyleCollection>(stream, this._serializeFormat, true);
                // Each style keeps the loading context so it can resolve resources later.
                ret.ForEach(st => st.LoadingContext = context);
                if (register)
                {
                    // context must be non-null when register is true. The returned map is keyed by
                    // IDs of loaded styles that the cache merged, and those styles are dropped
                    // from the returned collection so only unmerged styles remain.
                    merged = context.StyleCache.MergeStyles(ret);  //will merge styles into cache - returns list of merged styles
                    ret.RemoveAll(x => merged.ContainsKey(x.ID)); //don't keep the merged styles if there are any
                }
                mergedStyles = merged;
                    

                return ret;
            }
        }
        private GeometryCollection DeseralizeGeometries(bool register,bool renumber,  Dictionary<Guid, Guid> renumberDict, LoadingContext context=null)
        {
            using (var stream = GetReadStream(this._prefix + SceneNodeDeSerializer.GEOMS))
            {
                if (stream == null)
                    return null;

                GeometryCollection ret = Serializer.Deserialize<GeometryCollection>(stream, this._serializeFormat, true);

                // Renumbering runs before registration so the cache sees the new IDs, and it fills
                // renumberDict with old-to-new pairs that DeseralizeNodes and InitRecursive use
                // afterwards.
                if (renumber)
                    this.Renumber(ret, renumberDict);

                if (register)
                    context.GeometryCache.Register(ret);

                return ret;
            }
        }
        private TextureCollection DeserializeTextures(bool register, LoadingContext context=null)
        {
            using (var stream = GetReadStream(this._prefix + SceneNodeDeSerializer.TEXTURES))
            {
                if (stream == null)
                    return null;

                // Textures come back without images attached; Deserialize calls InitializeImage on
                // each one afterwards.
                TextureCollection ret = Serializer.Deserialize<TextureCollection>(stream, this._serializeFormat, true);

                if (register)
                    context.TextureCache.Register(ret);
                return ret;
            }
        }
        private ImageCollection DeserializeImages(bool register, LoadingContext context)
        {
            using (var stream = this.GetReadStream(this._prefix + SceneNodeDeSerializer.IMAGES))
            {
                if (stream == null)
                    return null;

                ImageCollection ret = Serializer.Deserialize<ImageCollection>(stream, this._serializeFormat, true);
                if (register)
                    context.ImageCache.Register(ret);
                // Bitmaps are loaded for every image whether or not it was registered.
                foreach (var r in ret)
                    this.LoadBMPImage(r);
                return ret;
            }
        }

        /// <summary>
        /// Each item gets a fresh Guid, and the map records old to new; if two items share an old
        /// ID, the map keeps only the later new one.
        /// </summary>
        private void Renumber(IEnumerable<BaseIdentifiable> data, Dictionary<Guid, Guid> renumberDict)
        {
            Guid newId;
            data.ForEach(d =>
            {
                newId = Guid.NewGuid();
                renumberDict[d.ID] = newId;
                d.ID = newId;
            });
        }
        /// <summary>
        /// Shared names come from idGetter and are not prefixed; the stream is disposed after
        /// deserialization.
        /// </summary>
        private T Load<T>(Guid id, Func<Guid, string> idGetter) where T : BaseIdentifiable
        {

            using (var stream = GetSharedReadStream(idGetter.Invoke(id)))
            {
                if (stream == null)
                    return null;
                T data = Serializer.Deserialize<T>(stream, this._serializeFormat, true);
                return data;
            }

        }

        /// <summary>
        /// Reads "geometries\{id}_prc.bin". The stream is not disposed here; it stays open inside
        /// the BinaryReader that the geometry keeps for later reads.
        /// </summary>
        private bool PrepareBREPGeometry(BREPGeometry geometry)
        {
            var prefix = this.GetSharedGeomId(geometry.ID) + "_";
            var stream = GetSharedReadStream(prefix + SceneNodeDeSerializer.PRC);
            this.AssertStr(stream);
            if (stream == null)
                return false;
            geometry.DataR = new BinaryReader(stream);
            return true;
        }

        /// <summary>
        /// Vertices and indices are required, while normals and texture coordinates are optional.
        /// If the index stream is missing, false is returned, but VerticeR has already been
        /// assigned.
        /// </summary>
        private bool PrepareImportedGeometry(ImportedShellGeometry g)
        {
            var prefix = this.GetSharedGeomId(g.ID) + "_";
            var stream = GetSharedReadStream(prefix + SceneNodeDeSerializer.VERTICES);
            this.AssertStr(stream);
            if (stream == null)
                return false;
            g.VerticeR = new BinaryReader(stream);


            stream = GetSharedReadStream(prefix + SceneNodeDeSerializer.INDICES);
            this.AssertStr(stream);
            if (stream == null)
                return false;
            g.IndicesR = new BinaryReader(stream);

            // A missing normals stream leaves NormalsR unchanged and does not fail the
            // preparation.
            stream = GetSharedReadStream(prefix + SceneNodeDeSerializer.NORMALS);
            if (stream != null)
                g.NormalsR = new BinaryReader(stream);

            stream = GetSharedReadStream(prefix + SceneNodeDeSerializer.TEXTURECOORDS);
            if (stream != null)
                g.TexCoordsR = new BinaryReader(stream);

            return true;
        }

        
    }
}
