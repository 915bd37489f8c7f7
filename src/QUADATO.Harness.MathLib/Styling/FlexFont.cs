using System;
using System.Drawing;
using System.Globalization;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Font of texts: family name and size in points.
    /// </summary>
    [Serializable]
    public struct FlexFont : IEquatable<FlexFont>
    {
        /// <summary>Family name of the default font.</summary>
        public const string DefaultFamilyName = "Arial";

        /// <summary>Size of the default font, in points.</summary>
        public const float DefaultSize = 10f;

        /// <summary>The default font.</summary>
        public static readonly FlexFont Default = new FlexFont(DefaultFamilyName, DefaultSize);

        private string _familyName;
        private float _size;

        /// <summary>Creates a font of the given family and size (points).</summary>
        public FlexFont(string familyName, float size)
        {
            _familyName = familyName;
            _size = size;
        }

        /// <summary>Family name of the font.</summary>
        public string FamilyName
        {
            get { return _familyName; }
            set { _familyName = value; }
        }

        /// <summary>Size in points.</summary>
        public float Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>The same font with another size (points).</summary>
        public FlexFont ChangeSize(float size)
        {
            return new FlexFont(_familyName, size);
        }

        /// <summary>
        /// A system font of this family and size; an empty family or a size that is not positive
        /// is taken from the default font.
        /// </summary>
        public Font GetFont()
        {
            string family = string.IsNullOrEmpty(_familyName) ? DefaultFamilyName : _familyName;
            float size = _size > 0f && !float.IsInfinity(_size) ? _size : DefaultSize;
            return new Font(family, size, FontStyle.Regular, GraphicsUnit.Point);
        }

        /// <summary>Same family (ignoring case) and size.</summary>
        public bool Equals(FlexFont other)
        {
            return string.Equals(_familyName, other._familyName, StringComparison.OrdinalIgnoreCase) && _size.Equals(other._size);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is FlexFont f && Equals(f);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                return ((_familyName?.ToUpperInvariant().GetHashCode() ?? 0) * 397) ^ _size.GetHashCode();
            }
        }

        /// <summary>Same family and size.</summary>
        public static bool operator ==(FlexFont a, FlexFont b)
        {
            return a.Equals(b);
        }

        /// <summary>Different family or size.</summary>
        public static bool operator !=(FlexFont a, FlexFont b)
        {
            return !a.Equals(b);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1:0.##}pt", _familyName, _size);
        }
    }
}
