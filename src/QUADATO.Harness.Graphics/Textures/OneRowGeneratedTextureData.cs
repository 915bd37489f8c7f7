using System.Drawing;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Textures
{
    /// <summary>
    /// Texture of one pixel row: the base colour with a stripe of the stripe colour in the middle of the row.
    /// </summary>
    [SerializedClass("onerowtexdata")]
    public class OneRowGeneratedTextureData : BicoloredTextureData
    {
        /// <summary>Width of the stripe, in pixels.</summary>
        [Serialized("stripeW")]
        private int _stripeWidth;

        /// <summary>Width of the row, in pixels.</summary>
        [Serialized("width")]
        private int _width;

        /// <summary>Creates empty data (deserialization).</summary>
        public OneRowGeneratedTextureData()
        {
        }

        /// <summary>Creates the data of a row <paramref name="width"/> pixels wide with a stripe <paramref name="stripeWidth"/> pixels wide.</summary>
        public OneRowGeneratedTextureData(FlexColor baseColor, FlexColor stripeColor, int stripeWidth, int width)
            : base(baseColor, stripeColor, string.Format("onerowtex_{0:X8}_{1:X8}_{2}_{3}",
                ((Color)baseColor).ToArgb(), ((Color)stripeColor).ToArgb(), stripeWidth, width))
        {
            _stripeWidth = stripeWidth;
            _width = width;
        }

        /// <summary>Width of the row, in pixels.</summary>
        public int Width
        {
            get { return _width; }
        }

        /// <summary>Draws the row and registers it under <see cref="BicoloredTextureData.Name"/>.</summary>
        public override BitmapImage GetImage(BitmapImageManager bmpManager)
        {
            int width = _width < 1 ? 1 : _width;
            int first = (width - _stripeWidth) / 2;
            Color major = _majorColor;
            Color minor = _minorColor;
            Bitmap bmp = new Bitmap(width, 1);
            for (int x = 0; x < width; x++)
                bmp.SetPixel(x, 0, x >= first && x < first + _stripeWidth ? minor : major);
            return bmpManager.CreateInternalImage(bmp, Name);
        }
    }
}
