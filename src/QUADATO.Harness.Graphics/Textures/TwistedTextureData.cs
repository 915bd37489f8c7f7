using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Textures
{
    /// <summary>
    /// Colour texture of a twisted wire: diagonal stripes of the given colours, one after the other, repeating.
    /// </summary>
    public class TwistedTextureData : ITextureData
    {
        /// <summary>Width of one stripe, in pixels.</summary>
        internal const int StripeSize = 16;

        private readonly List<StripeParams> _stripes;

        private readonly string _name;

        /// <summary>Creates the data of the given stripes.</summary>
        public TwistedTextureData(List<StripeParams> stripes)
        {
            _stripes = new List<StripeParams>(stripes);
            _name = "twistedtex_" + string.Join("_", _stripes.Select(s => ((Color)s.Color).ToArgb().ToString("X8")));
        }

        /// <summary>Name of the generated image (unique for the stripe colours).</summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>Draws the stripes at 45 degrees in a square that tiles seamlessly, and registers it.</summary>
        public BitmapImage GetImage(BitmapImageManager bmpManager)
        {
            int count = _stripes.Count == 0 ? 1 : _stripes.Count;
            int size = count * StripeSize;
            Bitmap bmp = new Bitmap(size, size);
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    int stripe = ((x + y) / StripeSize) % count;
                    bmp.SetPixel(x, y, _stripes.Count == 0 ? Color.White : (Color)_stripes[stripe].Color);
                }
            }
            return bmpManager.CreateInternalImage(bmp, Name);
        }
    }
}
