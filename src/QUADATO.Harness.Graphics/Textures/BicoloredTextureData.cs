/*
 * Base for generated textures described by a major color, a minor color and a name, each persisted
 * under a short serialized key; subclasses render the bitmap in GetImage through the given image
 * manager.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Textures
{
    public abstract class BicoloredTextureData : ITextureData
    {
        [Serialized("majC")]
        protected FlexColor _majorColor;
        [Serialized("minC")]
        protected FlexColor _minorColor;
        [Serialized("name")]
        protected string _name;

        protected BicoloredTextureData() { }

        protected BicoloredTextureData(FlexColor major, FlexColor minor, string name)
        {
            _majorColor = major;
            _minorColor = minor;
            _name = name;
        }

        /// <summary>
        /// TextureManager.CreateGeneratedTexture uses Name to reuse an existing image and to match
        /// textures.
        /// </summary>
        public string Name { get => _name; set => _name = value; }

        public FlexColor MajorColor { get => _majorColor; set => _majorColor = value; }
        public FlexColor MinorColor { get => _minorColor; set => _minorColor = value; }
        public abstract BitmapImage GetImage(LoadContext.BitmapImageManager bmpManager);
    }
}
