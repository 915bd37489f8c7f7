using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// RGBA colour, components from 0 to 1. A colour may also stand for a texture (and its image).
    /// NaN components make an invalid colour ("no colour"); a colour with NaN RGB but a real alpha
    /// only carries a transparency.
    /// </summary>
    [Serializable]
    public struct FlexColor : IEquatable<FlexColor>
    {
        private readonly float _r;
        private readonly float _g;
        private readonly float _b;
        private readonly float _a;
        private readonly string _texture;
        private readonly string _image;

        #region ctors

        /// <summary>Creates a colour from its components (0..1).</summary>
        public FlexColor(float r, float g, float b, float a)
        {
            _r = r;
            _g = g;
            _b = b;
            _a = a;
            _texture = null;
            _image = null;
        }

        /// <summary>Creates an opaque colour from its components (0..1).</summary>
        public FlexColor(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        /// <summary>Creates a colour from its components (0..255).</summary>
        public FlexColor(int r, int g, int b, int a)
            : this(r / 255f, g / 255f, b / 255f, a / 255f)
        {
        }

        /// <summary>Copies a colour.</summary>
        public FlexColor(FlexColor c)
            : this(c, c._a, c._texture, c._image)
        {
        }

        /// <summary>Copies a colour with another alpha.</summary>
        public FlexColor(FlexColor c, float a)
            : this(c, a, c._texture, c._image)
        {
        }

        /// <summary>Copies the RGB of a colour with the given alpha, texture and image.</summary>
        public FlexColor(FlexColor c, float a, string texture, string image)
        {
            _r = c._r;
            _g = c._g;
            _b = c._b;
            _a = a;
            _texture = texture;
            _image = image;
        }

        /// <summary>Creates an opaque colour from an RGB colour.</summary>
        public FlexColor(Color3 c)
            : this(c.R, c.G, c.B, 1f)
        {
        }

        /// <summary>Creates a colour from an RGB colour and an alpha.</summary>
        public FlexColor(Color3 c, float a)
            : this(c.R, c.G, c.B, a)
        {
        }

        /// <summary>Creates a colour from a system colour; the empty system colour gives <see cref="Invalid"/>.</summary>
        public FlexColor(Color c)
            : this(c.IsEmpty ? float.NaN : c.R / 255f, c.IsEmpty ? float.NaN : c.G / 255f,
                  c.IsEmpty ? float.NaN : c.B / 255f, c.IsEmpty ? float.NaN : c.A / 255f)
        {
        }

        /// <summary>Creates an opaque colour from its components (0..255).</summary>
        public static FlexColor FromRGB255(int r, int g, int b)
        {
            return new FlexColor(r, g, b, 255);
        }

        #endregion ctors

        #region components

        /// <summary>Red (0..1).</summary>
        public float R => _r;

        /// <summary>Green (0..1).</summary>
        public float G => _g;

        /// <summary>Blue (0..1).</summary>
        public float B => _b;

        /// <summary>Alpha, 1 is opaque (0..1).</summary>
        public float A => _a;

        /// <summary>Name of the texture this colour stands for, or null.</summary>
        public string Texture => _texture;

        /// <summary>Name of the image of the texture, or null.</summary>
        public string Image => _image;

        /// <summary>Red (0..255).</summary>
        public int R255() => To255(_r);

        /// <summary>Green (0..255).</summary>
        public int G255() => To255(_g);

        /// <summary>Blue (0..255).</summary>
        public int B255() => To255(_b);

        /// <summary>Alpha (0..255).</summary>
        public int A255() => To255(_a);

        private static int To255(float v)
        {
            if (float.IsNaN(v)) return 0;
            return (int)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 255f);
        }

        /// <summary>True when the colour has real RGB components.</summary>
        public bool IsValid()
        {
            return !float.IsNaN(_r) && !float.IsNaN(_g) && !float.IsNaN(_b);
        }

        /// <summary>
        /// This colour, or its inverse (same alpha) when it is too close to the given background to be seen.
        /// </summary>
        public FlexColor CreateInvertedIfRequired(FlexColor background)
        {
            if (!IsValid() || !background.IsValid()) return this;
            int dr = R255() - background.R255();
            int dg = G255() - background.G255();
            int db = B255() - background.B255();
            if (dr * dr + dg * dg + db * db >= MinVisibleDistanceSquare) return this;
            return new FlexColor(new FlexColor(1f - _r, 1f - _g, 1f - _b), _a, _texture, _image);
        }

        /// <summary>Squared RGB distance (0..255 scale) below which a colour is hard to tell from its background.</summary>
        private const int MinVisibleDistanceSquare = 3 * 40 * 40;

        #endregion components

        #region conversions and equality

        /// <summary>The RGB part of the colour.</summary>
        public static implicit operator Color3(FlexColor c)
        {
            return new Color3(c._r, c._g, c._b);
        }

        /// <summary>The system colour; an invalid colour gives <see cref="Color.Empty"/>.</summary>
        public static implicit operator Color(FlexColor c)
        {
            return c.IsValid() ? Color.FromArgb(c.A255(), c.R255(), c.G255(), c.B255()) : Color.Empty;
        }

        /// <summary>The colour of a system colour.</summary>
        public static implicit operator FlexColor(Color c)
        {
            return new FlexColor(c);
        }

        /// <summary>Same components (NaN equals NaN), texture and image.</summary>
        public static bool operator ==(FlexColor a, FlexColor b)
        {
            return a.Equals(b);
        }

        /// <summary>Different components, texture or image.</summary>
        public static bool operator !=(FlexColor a, FlexColor b)
        {
            return !a.Equals(b);
        }

        /// <summary>Same components (NaN equals NaN), texture and image.</summary>
        public bool Equals(FlexColor other)
        {
            return _r.Equals(other._r) && _g.Equals(other._g) && _b.Equals(other._b) && _a.Equals(other._a)
                && _texture == other._texture && _image == other._image;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is FlexColor c && Equals(c);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                int h = _r.GetHashCode();
                h = (h * 397) ^ _g.GetHashCode();
                h = (h * 397) ^ _b.GetHashCode();
                h = (h * 397) ^ _a.GetHashCode();
                return (h * 397) ^ (_texture?.GetHashCode() ?? 0);
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            if (!IsValid())
                return float.IsNaN(_a) ? "Invalid" : string.Format(CultureInfo.InvariantCulture, "Invalid, A={0:0.###}", _a);
            string s = string.Format(CultureInfo.InvariantCulture, "{0}, A={1:0.###}", FlexColors.GetName(this), _a);
            return _texture == null ? s : s + ", Texture=" + _texture;
        }

        /// <summary>
        /// The colour as text; with <paramref name="hex"/> as the compact hexadecimal form RRGGBBAA
        /// (e.g. to build a name from the colour), otherwise as <see cref="ToString()"/>.
        /// </summary>
        public string ToString(bool hex)
        {
            if (!hex)
                return ToString();
            if (!IsValid())
                return "Invalid";
            string s = string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}{3:X2}", R255(), G255(), B255(), A255());
            return _texture == null ? s : s + "_" + _texture;
        }

        #endregion conversions and equality

        #region named colours

        /// <summary>No colour: all components NaN.</summary>
        public static readonly FlexColor Invalid = new FlexColor(float.NaN, float.NaN, float.NaN, float.NaN);

        /// <summary>Transparent black (all components 0).</summary>
        public static readonly FlexColor Zero = new FlexColor(0f, 0f, 0f, 0f);

        /// <summary>Palette colour Black (#000000).</summary>
        public static readonly FlexColor Black = FromRGB255(0x00, 0x00, 0x00);
        /// <summary>Palette colour Brown (#993300).</summary>
        public static readonly FlexColor Brown = FromRGB255(0x99, 0x33, 0x00);
        /// <summary>Palette colour OliveGreen (#333300).</summary>
        public static readonly FlexColor OliveGreen = FromRGB255(0x33, 0x33, 0x00);
        /// <summary>Palette colour DarkGreen (#003300).</summary>
        public static readonly FlexColor DarkGreen = FromRGB255(0x00, 0x33, 0x00);
        /// <summary>Palette colour DarkTeal (#003366).</summary>
        public static readonly FlexColor DarkTeal = FromRGB255(0x00, 0x33, 0x66);
        /// <summary>Palette colour DarkBlue (#000080).</summary>
        public static readonly FlexColor DarkBlue = FromRGB255(0x00, 0x00, 0x80);
        /// <summary>Palette colour Indigo (#333399).</summary>
        public static readonly FlexColor Indigo = FromRGB255(0x33, 0x33, 0x99);
        /// <summary>Palette colour Gray80 (#333333).</summary>
        public static readonly FlexColor Gray80 = FromRGB255(0x33, 0x33, 0x33);
        /// <summary>Palette colour DarkRed (#800000).</summary>
        public static readonly FlexColor DarkRed = FromRGB255(0x80, 0x00, 0x00);
        /// <summary>Palette colour Orange (#FF6600).</summary>
        public static readonly FlexColor Orange = FromRGB255(0xFF, 0x66, 0x00);
        /// <summary>Palette colour DarkYellow (#808000).</summary>
        public static readonly FlexColor DarkYellow = FromRGB255(0x80, 0x80, 0x00);
        /// <summary>Palette colour Green (#008000).</summary>
        public static readonly FlexColor Green = FromRGB255(0x00, 0x80, 0x00);
        /// <summary>Palette colour Teal (#008080).</summary>
        public static readonly FlexColor Teal = FromRGB255(0x00, 0x80, 0x80);
        /// <summary>Palette colour Blue (#0000FF).</summary>
        public static readonly FlexColor Blue = FromRGB255(0x00, 0x00, 0xFF);
        /// <summary>Palette colour BlueGray (#666699).</summary>
        public static readonly FlexColor BlueGray = FromRGB255(0x66, 0x66, 0x99);
        /// <summary>Palette colour Gray50 (#808080).</summary>
        public static readonly FlexColor Gray50 = FromRGB255(0x80, 0x80, 0x80);
        /// <summary>Palette colour Red (#FF0000).</summary>
        public static readonly FlexColor Red = FromRGB255(0xFF, 0x00, 0x00);
        /// <summary>Palette colour LightOrange (#FF9900).</summary>
        public static readonly FlexColor LightOrange = FromRGB255(0xFF, 0x99, 0x00);
        /// <summary>Palette colour Lime (#99CC00).</summary>
        public static readonly FlexColor Lime = FromRGB255(0x99, 0xCC, 0x00);
        /// <summary>Palette colour SeaGreen (#339966).</summary>
        public static readonly FlexColor SeaGreen = FromRGB255(0x33, 0x99, 0x66);
        /// <summary>Palette colour Aqua (#33CCCC).</summary>
        public static readonly FlexColor Aqua = FromRGB255(0x33, 0xCC, 0xCC);
        /// <summary>Palette colour LightBlue (#3366FF).</summary>
        public static readonly FlexColor LightBlue = FromRGB255(0x33, 0x66, 0xFF);
        /// <summary>Palette colour Violet (#800080).</summary>
        public static readonly FlexColor Violet = FromRGB255(0x80, 0x00, 0x80);
        /// <summary>Palette colour Gray40 (#969696).</summary>
        public static readonly FlexColor Gray40 = FromRGB255(0x96, 0x96, 0x96);
        /// <summary>Palette colour Pink (#FF00FF).</summary>
        public static readonly FlexColor Pink = FromRGB255(0xFF, 0x00, 0xFF);
        /// <summary>Palette colour Gold (#FFCC00).</summary>
        public static readonly FlexColor Gold = FromRGB255(0xFF, 0xCC, 0x00);
        /// <summary>Palette colour Yellow (#FFFF00).</summary>
        public static readonly FlexColor Yellow = FromRGB255(0xFF, 0xFF, 0x00);
        /// <summary>Palette colour BrightGreen (#00FF00).</summary>
        public static readonly FlexColor BrightGreen = FromRGB255(0x00, 0xFF, 0x00);
        /// <summary>Palette colour Turquoise (#00FFFF).</summary>
        public static readonly FlexColor Turquoise = FromRGB255(0x00, 0xFF, 0xFF);
        /// <summary>Palette colour SkyBlue (#00CCFF).</summary>
        public static readonly FlexColor SkyBlue = FromRGB255(0x00, 0xCC, 0xFF);
        /// <summary>Palette colour Plum (#993366).</summary>
        public static readonly FlexColor Plum = FromRGB255(0x99, 0x33, 0x66);
        /// <summary>Palette colour Gray25 (#C0C0C0).</summary>
        public static readonly FlexColor Gray25 = FromRGB255(0xC0, 0xC0, 0xC0);
        /// <summary>Palette colour Rose (#FF99CC).</summary>
        public static readonly FlexColor Rose = FromRGB255(0xFF, 0x99, 0xCC);
        /// <summary>Palette colour Tan (#FFCC99).</summary>
        public static readonly FlexColor Tan = FromRGB255(0xFF, 0xCC, 0x99);
        /// <summary>Palette colour LightYellow (#FFFF99).</summary>
        public static readonly FlexColor LightYellow = FromRGB255(0xFF, 0xFF, 0x99);
        /// <summary>Palette colour LightGreen (#CCFFCC).</summary>
        public static readonly FlexColor LightGreen = FromRGB255(0xCC, 0xFF, 0xCC);
        /// <summary>Palette colour LightTurquoise (#CCFFFF).</summary>
        public static readonly FlexColor LightTurquoise = FromRGB255(0xCC, 0xFF, 0xFF);
        /// <summary>Palette colour PaleBlue (#99CCFF).</summary>
        public static readonly FlexColor PaleBlue = FromRGB255(0x99, 0xCC, 0xFF);
        /// <summary>Palette colour Lavender (#CC99FF).</summary>
        public static readonly FlexColor Lavender = FromRGB255(0xCC, 0x99, 0xFF);
        /// <summary>Palette colour White (#FFFFFF).</summary>
        public static readonly FlexColor White = FromRGB255(0xFF, 0xFF, 0xFF);

        /// <summary>The named colours of the palette in palette order, <see cref="FlexNamedColor.Empty"/> first.</summary>
        public static IReadOnlyDictionary<FlexNamedColor, FlexColor> Colors => _colors;

        private static readonly Dictionary<FlexNamedColor, FlexColor> _colors = new Dictionary<FlexNamedColor, FlexColor>
        {
            { FlexNamedColor.Empty, Invalid },
            { FlexNamedColor.Black, Black }, { FlexNamedColor.Brown, Brown }, { FlexNamedColor.OliveGreen, OliveGreen },
            { FlexNamedColor.DarkGreen, DarkGreen }, { FlexNamedColor.DarkTeal, DarkTeal }, { FlexNamedColor.DarkBlue, DarkBlue },
            { FlexNamedColor.Indigo, Indigo }, { FlexNamedColor.Gray80, Gray80 }, { FlexNamedColor.DarkRed, DarkRed },
            { FlexNamedColor.Orange, Orange }, { FlexNamedColor.DarkYellow, DarkYellow }, { FlexNamedColor.Green, Green },
            { FlexNamedColor.Teal, Teal }, { FlexNamedColor.Blue, Blue }, { FlexNamedColor.BlueGray, BlueGray },
            { FlexNamedColor.Gray50, Gray50 }, { FlexNamedColor.Red, Red }, { FlexNamedColor.LightOrange, LightOrange },
            { FlexNamedColor.Lime, Lime }, { FlexNamedColor.SeaGreen, SeaGreen }, { FlexNamedColor.Aqua, Aqua },
            { FlexNamedColor.LightBlue, LightBlue }, { FlexNamedColor.Violet, Violet }, { FlexNamedColor.Gray40, Gray40 },
            { FlexNamedColor.Pink, Pink }, { FlexNamedColor.Gold, Gold }, { FlexNamedColor.Yellow, Yellow },
            { FlexNamedColor.BrightGreen, BrightGreen }, { FlexNamedColor.Turquoise, Turquoise }, { FlexNamedColor.SkyBlue, SkyBlue },
            { FlexNamedColor.Plum, Plum }, { FlexNamedColor.Gray25, Gray25 }, { FlexNamedColor.Rose, Rose },
            { FlexNamedColor.Tan, Tan }, { FlexNamedColor.LightYellow, LightYellow }, { FlexNamedColor.LightGreen, LightGreen },
            { FlexNamedColor.LightTurquoise, LightTurquoise }, { FlexNamedColor.PaleBlue, PaleBlue },
            { FlexNamedColor.Lavender, Lavender }, { FlexNamedColor.White, White }
        };

        #endregion named colours
    }
}
