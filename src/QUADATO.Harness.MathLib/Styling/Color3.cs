using System;
using System.Globalization;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// RGB colour without alpha, components from 0 to 1.
    /// </summary>
    [Serializable]
    public struct Color3 : IEquatable<Color3>
    {
        private readonly float _r;
        private readonly float _g;
        private readonly float _b;

        /// <summary>Creates a colour from its components (0..1).</summary>
        public Color3(float r, float g, float b)
        {
            _r = r;
            _g = g;
            _b = b;
        }

        /// <summary>Creates a colour from its components (0..1).</summary>
        public Color3(double r, double g, double b)
            : this((float)r, (float)g, (float)b)
        {
        }

        /// <summary>Red (0..1).</summary>
        public float R => _r;

        /// <summary>Green (0..1).</summary>
        public float G => _g;

        /// <summary>Blue (0..1).</summary>
        public float B => _b;

        /// <summary>Opaque colour of the same components.</summary>
        public static implicit operator FlexColor(Color3 c)
        {
            return new FlexColor(c._r, c._g, c._b, 1f);
        }

        /// <summary>Equal components.</summary>
        public static bool operator ==(Color3 a, Color3 b)
        {
            return a.Equals(b);
        }

        /// <summary>Different components.</summary>
        public static bool operator !=(Color3 a, Color3 b)
        {
            return !a.Equals(b);
        }

        /// <summary>Equal components.</summary>
        public bool Equals(Color3 other)
        {
            return _r.Equals(other._r) && _g.Equals(other._g) && _b.Equals(other._b);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is Color3 c && Equals(c);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                int h = _r.GetHashCode();
                h = (h * 397) ^ _g.GetHashCode();
                return (h * 397) ^ _b.GetHashCode();
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", _r, _g, _b);
        }
    }
}
