/*
 * Keeps textures in two stores: per-context ones in the base dictionary, and shared ones in a
 * static dictionary common to all TextureManager instances and locked on every access. Add, TryAdd
 * and Remove route by IsSharedTexture, and the indexer reaches shared textures through
 * TryGetSpecialValue. The Create methods first scan the registered textures for one with the same
 * image and settings, and only then build and register a new one.
 */
namespace QUADATO.Harness.Graphics.LoadContext
{
    using Serializers;
    using Textures;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    public class TextureManager : Manager<Texture>
    {
        static readonly Dictionary<Guid, Texture> _sharedTextures;
        static TextureManager()
        {
            _sharedTextures = new Dictionary<Guid, Texture>();
            // The dummy bump texture answers to both its ID and its legacy ID.
            _sharedTextures[Texture.DummyBumpTexture.ID] = _sharedTextures[Texture.DummyBumpTextureLegacyID] = Texture.DummyBumpTexture;
        }

        public BitmapImageManager BitmapManager { get; private set; }
        internal TextureManager(LoadingContext ctx, Func<ISceneNodeDeSerializer, Func<Guid, Texture>> getSharedDeserMethod, BitmapImageManager bmpManager) : base(ctx, getSharedDeserMethod)
        {
            BitmapManager = bmpManager;
        }





        public Texture CreateGeneratedTexture(ITextureData data, Textures.TextureMagFilter magFilter = TextureMagFilter.Nearest, Textures.TextureWrap wrap = TextureWrap.Clamp,
            Textures.TextureMapping mapping = Textures.TextureMapping.UV, Textures.TextureMinFilter minFilter = TextureMinFilter.None, TextureModulation modulation = TextureModulation.None)
        {
            // An image already known by the data's name is reused; otherwise the data generates
            // one through the manager.
            var image = BitmapManager.GetImageByFilename(data.Name) ?? data.GetImage(BitmapManager);
            // Values covers only the base dictionary, so shared textures are never matched here.
            var tex = Values.FirstOrDefault(t => t._imageId == image.ID && t.MagFilter == magFilter && t.Wrap == wrap && t.Mapping == mapping && t.MinFilter == minFilter
                && t.Modulation == modulation && t.Data?.Name == data.Name);
            if (tex is null)
            {
                tex = new Texture() { Image = image, MagFilter = magFilter, Wrap = wrap, Mapping = mapping, MinFilter = minFilter };
                // Modulation and Data are assigned after Register, so OnAdd runs before they are
                // set.
                this.Register(tex);
                tex.Modulation = modulation;
                tex.Data = data;
            }
            return tex;
        }

        public Texture CreateTexture(Textures.BitmapImage image, Textures.TextureMagFilter magFilter = TextureMagFilter.Nearest, Textures.TextureWrap wrap = TextureWrap.Repeat,
            Textures.TextureMapping mapping = Textures.TextureMapping.UV, Textures.TextureMinFilter minFilter = Textures.TextureMinFilter.None)
        {
            // Matches on image, filters, wrap and mapping only, unlike CreateGeneratedTexture,
            // which also checks modulation and data name.
            var matchTex = Values.FirstOrDefault(t => t._imageId == image.ID && t.MagFilter == magFilter && t.Wrap == wrap && t.Mapping == mapping && t.MinFilter == minFilter);
            if (matchTex is null)
            {
                var res = new Texture() { Image = image, MagFilter = magFilter, Wrap = wrap, Mapping = mapping, MinFilter = minFilter };
                this.Register(res);
                return res;
            }
            else return matchTex;
        }

        public override Texture Add(Texture value)
        {
            // Shared textures bypass the base, so they get no OnAdd and no LoadingContext.
            if (!value.IsSharedTexture) return base.Add(value);
            lock (_sharedTextures)
            {
                if (_sharedTextures.ContainsKey(value.ID)) throw new ArgumentException($"Manager already contains shared item {value.ID}");
                _sharedTextures[value.ID] = value;
                return value;
            }
        }

        protected override void OnAdd(Texture value)
        {
            if (!value.IsSharedTexture) value.LoadingContext = LoadingContext;
            base.OnAdd(value);
        }

        public override Texture TryAdd(Guid key, Texture value)
        {
            if (!value.IsSharedTexture) return base.TryAdd(key, value);
            lock (_sharedTextures)
            {
                // Add takes the same lock again, which a Monitor allows on the same thread.
                return (_sharedTextures.TryGetValue(key, out var existing) ? existing : null) ?? Add(value);
            }
        }

        public override bool Remove(Guid key)
        {
            // The indexer also finds shared textures, which decides the store; removing a shared
            // one runs no OnRemove.
            var tex = this[key];
            if (tex != null && tex.IsSharedTexture)
            {
                lock (_sharedTextures)
                {
                    return _sharedTextures.Remove(key);
                }
            }
            else return base.Remove(key);
        }

        protected override void OnRemove(Guid key, Texture value)
        {
            if (value is null) value = this[key];
            if (value != null && value.LoadingContext == LoadingContext) value.LoadingContext = null;
            base.OnRemove(key, value);
        }

        protected override bool TryGetSpecialValue(Guid key, out Texture val)
        {
            lock (_sharedTextures)
            {
                // Lets the base indexer, and through it Find and TryAdd, see shared textures.
                return _sharedTextures.TryGetValue(key, out val);
            }
        }
    }

}
