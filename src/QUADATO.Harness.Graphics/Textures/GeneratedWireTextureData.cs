using System.Drawing;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Textures
{
    /// <summary>
    /// Texture of a two-coloured wire: the base colour with one stripe of the stripe colour running along the wire.
    /// </summary>
    [SerializedClass("wiretexdata")]
    public class GeneratedWireTextureData : BicoloredTextureData
    {
        /// <summary>Side of the generated square bitmap, in pixels.</summary>
        private const int Size = 32;

        /// <summary>Width of the stripe, in pixels.</summary>
        private const int StripeSize = 8;

        /// <summary>Creates empty data (deserialization).</summary>
        public GeneratedWireTextureData()
        {
        }

        /// <summary>Creates the data of a wire with the given base and stripe colours.</summary>
        public GeneratedWireTextureData(FlexColor baseColor, FlexColor stripeColor)
            : base(baseColor, stripeColor, string.Format("wiretex_{0:X8}_{1:X8}",
                ((Color)baseColor).ToArgb(), ((Color)stripeColor).ToArgb()))
        {
        }

        /// <summary>Draws the bitmap (stripe across U, in the middle) and registers it under <see cref="BicoloredTextureData.Name"/>.</summary>
        public override BitmapImage GetImage(BitmapImageManager bmpManager)
        {
            Color major = _majorColor;
            Color minor = _minorColor;
            Bitmap bmp = new Bitmap(Size, Size);
            int first = (Size - StripeSize) / 2;
            for (int x = 0; x < Size; x++)
            {
                Color c = x >= first && x < first + StripeSize ? minor : major;
                for (int y = 0; y < Size; y++)
                    bmp.SetPixel(x, y, c);
            }
            return bmpManager.CreateInternalImage(bmp, Name);
        }
    }
}
