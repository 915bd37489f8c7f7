using System;
using System.Globalization;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// Identifies one version of a library item: its GUID and its version number.
    /// </summary>
    [SerializedClass("guidver")]
    [Serializable]
    public struct GUIDVer : IEquatable<GUIDVer>
    {
        /// <summary>Separator of the GUID and the version in the text form.</summary>
        private const char SEPARATOR = '_';

        /// <summary>No item.</summary>
        public static readonly GUIDVer Empty = new GUIDVer(Guid.Empty, 0);

        [Serialized("guid")]
        private Guid _guid;

        [Serialized("ver")]
        private int _version;

        /// <summary>Creates the identifier.</summary>
        public GUIDVer(Guid guid, int version)
        {
            _guid = guid;
            _version = version;
        }

        /// <summary>GUID of the item.</summary>
        public Guid GUID
        {
            get { return _guid; }
        }

        /// <summary>Version of the item.</summary>
        public int Version
        {
            get { return _version; }
        }

        /// <summary>Whether the identifier names an item (its GUID is not empty).</summary>
        public bool isValid()
        {
            return GUID != Guid.Empty;
        }

        /// <summary>
        /// Reads the text form written by <see cref="ToString"/> ("guid_version"); null or empty text gives <see cref="Empty"/>.
        /// </summary>
        public static GUIDVer Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Empty;
            }
            int sep = text.LastIndexOf(SEPARATOR);
            if (sep < 0)
            {
                return new GUIDVer(Guid.Parse(text), 0);
            }
            return new GUIDVer(Guid.Parse(text.Substring(0, sep)), int.Parse(text.Substring(sep + 1), CultureInfo.InvariantCulture));
        }

        /// <summary>The text form "guid_version".</summary>
        public override string ToString()
        {
            return GUID.ToString("D") + SEPARATOR + Version.ToString(CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />
        public bool Equals(GUIDVer other)
        {
            return GUID == other.GUID && Version == other.Version;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is GUIDVer other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return GUID.GetHashCode() * 397 ^ Version;
        }

        /// <summary>Whether both identify the same version of the same item.</summary>
        public static bool operator ==(GUIDVer a, GUIDVer b)
        {
            return a.Equals(b);
        }

        /// <summary>Whether the identifiers differ.</summary>
        public static bool operator !=(GUIDVer a, GUIDVer b)
        {
            return !a.Equals(b);
        }
    }
}
