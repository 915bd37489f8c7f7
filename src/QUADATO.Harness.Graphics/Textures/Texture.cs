using System;
using System.Drawing;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Serializers;

namespace QUADATO.Harness.Graphics.Textures
{
    /// <summary>
    /// A texture of a <see cref="Style"/>: a <see cref="BitmapImage"/> with the way it is filtered,
    /// wrapped and mapped onto the geometry.
    /// </summary>
    [SerializedClass("texture")]
    public class Texture : AutoDisposableIdentifiable
    {
        /// <summary>ID the dummy bump texture had in older files.</summary>
        public static readonly Guid DummyBumpTextureLegacyID = new Guid("{0F6A4D0B-1C64-4B8B-9A4E-2C7D2D6B2C11}");

        /// <summary>A flat normal map (all normals along +Z), shared by all loading contexts.</summary>
        public static readonly Texture DummyBumpTexture = CreateDummyBumpTexture();

        /// <summary>ID of <see cref="Image"/>.</summary>
        [Serialized("image")]
        internal Guid? _imageId;

        [Serialized("mag")]
        private TextureMagFilter _magFilter = TextureMagFilter.Nearest;

        [Serialized("min")]
        private TextureMinFilter _minFilter = TextureMinFilter.None;

        [Serialized("wrap")]
        private TextureWrap _wrap = TextureWrap.Repeat;

        [Serialized("map")]
        private TextureMapping _mapping = TextureMapping.UV;

        [Serialized("mod")]
        private TextureModulation _modulation = TextureModulation.None;

        [NonSerialized]
        private BitmapImage _image;

        /// <summary>Generator of the image, for generated textures (saved: their image is not).</summary>
        [Serialized("data")]
        public ITextureData Data;

        /// <summary>Whether the texture is shared by all loading contexts.</summary>
        [NonSerialized]
        public bool IsSharedTexture;

        /// <summary>Whether the texture belongs to the program (not written with the scene).</summary>
        [NonSerialized]
        public bool IsInternalTexture;

        /// <summary>Whether the texture is already written.</summary>
        [NonSerialized]
        public bool IsSaved;

        /// <summary>Loading context the texture is registered in.</summary>
        [NonSerialized]
        public LoadingContext LoadingContext;

        /// <summary>Creates a texture with a new ID.</summary>
        public Texture()
        {
            ID = Guid.NewGuid();
        }

        /// <summary>The image; a loaded texture fetches it from the image cache of its loading context.</summary>
        public BitmapImage Image
        {
            get
            {
                if (_image == null && (_imageId.HasValue || Data != null) && LoadingContext != null)
                    InitializeImage(null, LoadingContext.ImageCache);
                return _image;
            }
            set
            {
                _image = value;
                _imageId = value?.ID;
            }
        }

        /// <summary>Filter used when the texture is magnified.</summary>
        public TextureMagFilter MagFilter
        {
            get { return _magFilter; }
            set { _magFilter = value; }
        }

        /// <summary>Filter used when the texture is minified.</summary>
        public TextureMinFilter MinFilter
        {
            get { return _minFilter; }
            set { _minFilter = value; }
        }

        /// <summary>Behaviour outside the 0..1 texture coordinates.</summary>
        public TextureWrap Wrap
        {
            get { return _wrap; }
            set { _wrap = value; }
        }

        /// <summary>How texture coordinates are obtained.</summary>
        public TextureMapping Mapping
        {
            get { return _mapping; }
            set { _mapping = value; }
        }

        /// <summary>How the texture combines with the material colour.</summary>
        public TextureModulation Modulation
        {
            get { return _modulation; }
            set { _modulation = value; }
        }

        /// <summary>
        /// Finds the image of a loaded texture in the image cache, reading it with the serializer if needed;
        /// a generated texture whose image is not there generates it again.
        /// </summary>
        internal void InitializeImage(ISceneNodeDeSerializer ser, BitmapImageManager imageCache)
        {
            if (_image == null && _imageId.HasValue && imageCache != null)
                _image = imageCache.Find(_imageId, () => ser);
            if (_image == null && Data != null && imageCache != null)
                Image = imageCache.GetImageByFilename(Data.Name) ?? Data.GetImage(imageCache);
        }

        private static Texture CreateDummyBumpTexture()
        {
            var bmp = new Bitmap(1, 1);
            bmp.SetPixel(0, 0, System.Drawing.Color.FromArgb(255, 128, 128, 255));
            return new Texture
            {
                ID = new Guid("{7B0E3C5A-52E4-4E0F-8C1D-3A9E6F2B4D70}"),
                Image = new BitmapImage(bmp) { IsInternalImage = true, IsSaved = true },
                IsSharedTexture = true,
                IsInternalTexture = true,
                IsSaved = true,
                Wrap = TextureWrap.Repeat,
                MagFilter = TextureMagFilter.Nearest
            };
        }
    }
}
