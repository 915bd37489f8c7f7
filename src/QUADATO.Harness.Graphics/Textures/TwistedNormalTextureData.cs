using System;
using System.Collections.Generic;
using System.Drawing;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Textures
{
    /// <summary>
    /// Normal map (bump texture) of a twisted wire: every diagonal stripe of <see cref="TwistedTextureData"/>
    /// bulges like a round strand.
    /// </summary>
    public class TwistedNormalTextureData : ITextureData
    {
        /// <summary>Largest tilt of the normal at the edges of a strand.</summary>
        private const double MaxTilt = 0.7;

        private readonly int _count;

        /// <summary>Creates the normal map for the given stripes (only their number matters).</summary>
        public TwistedNormalTextureData(List<StripeParams> stripes)
        {
            _count = stripes.Count == 0 ? 1 : stripes.Count;
        }

        /// <summary>Name of the generated image (unique for the number of stripes).</summary>
        public string Name
        {
            get { return "twistednormaltex_" + _count; }
        }

        /// <summary>
        /// Draws the normal map: the normal tilts across each stripe (along the diagonal) from -<see cref="MaxTilt"/>
        /// to +<see cref="MaxTilt"/>; each normal is stored as RGB = (n + 1) / 2 * 255.
        /// </summary>
        public BitmapImage GetImage(BitmapImageManager bmpManager)
        {
            int stripeSize = TwistedTextureData.StripeSize;
            int size = _count * stripeSize;
            Bitmap bmp = new Bitmap(size, size);
            double diag = 1.0 / Math.Sqrt(2.0);
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    double t = (((x + y) % stripeSize) + 0.5) / stripeSize;
                    double tilt = (2.0 * t - 1.0) * MaxTilt;
                    double nx = tilt * diag;
                    double ny = tilt * diag;
                    double nz = Math.Sqrt(1.0 - tilt * tilt);
                    bmp.SetPixel(x, y, Color.FromArgb(ToByte(nx), ToByte(ny), ToByte(nz)));
                }
            }
            return bmpManager.CreateInternalImage(bmp, Name);
        }

        private static int ToByte(double n)
        {
            return (int)Math.Round((n + 1.0) * 0.5 * 255.0);
        }
    }
}
