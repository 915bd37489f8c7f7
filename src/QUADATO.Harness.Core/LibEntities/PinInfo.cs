using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.LibEntities.Enums;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Core.LibEntities
{
    /// <summary>
    /// Data of one pin (connection point) of a library part: its designations, kind, color and wire limits.
    /// </summary>
    [SerializedClass("pininfo")]
    [Serializable]
    public class PinInfo
    {
        /// <summary>Separator of the parts of a composed pin name.</summary>
        public const string NAME_SEPARATOR = ":";

        /// <summary>Separator of the connection point designations in their string form.</summary>
        public const string DESIGNATION_SEPARATOR = ",";

        [Serialized("id")]
        private string _id;
        [Serialized("name")]
        private string _name;
        [Serialized("sealed")]
        private bool _isSealed;
        [Serialized("plugged")]
        private bool _isPlugged;
        [Serialized("spare")]
        private bool _isSpare;
        [Serialized("cs")]
        private float _crossSection;
        [Serialized("desc")]
        private string _description;
        [Serialized("color")]
        private FlexColor _color;
        [Serialized("mincs")]
        private float _minCrossSection;
        [Serialized("maxcs")]
        private float _maxCrossSection;
        [Serialized("type")]
        private PinType _pinType;
        [Serialized("enabled")]
        private bool _enabled = true;
        [Serialized("level")]
        private string _level;
        [Serialized("plug")]
        private string _plugDesignation;
        [Serialized("coil")]
        private string _contactCoilIndex;
        [Serialized("cpd")]
        private List<string> _connectionPointDesignations = new List<string>();

        /// <summary>Creates an empty pin (for deserialization).</summary>
        public PinInfo()
        {
        }

        /// <summary>Creates the pin information.</summary>
        public PinInfo(string id, string name, bool isSealed, bool isPlugged, bool isSpare, float crossSection, string description,
            FlexColor color, float minCrossSection, float maxCrossSection, PinType pinType)
        {
            _id = id;
            _name = name;
            _isSealed = isSealed;
            _isPlugged = isPlugged;
            _isSpare = isSpare;
            _crossSection = crossSection;
            _description = description;
            _color = color;
            _minCrossSection = minCrossSection;
            _maxCrossSection = maxCrossSection;
            _pinType = pinType;
        }

        /// <summary>Identifier of the pin.</summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>Pin designation.</summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>Color of the pin.</summary>
        public FlexColor Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>Kind of the pin.</summary>
        public PinType PinType
        {
            get { return _pinType; }
            set { _pinType = value; }
        }

        /// <summary>Whether the pin is in use (a disabled pin is hidden).</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>Level of a subject point.</summary>
        public string Level
        {
            get { return _level; }
            set { _level = value; }
        }

        /// <summary>Designation of the plug of the pin.</summary>
        public string PlugDesignation
        {
            get { return _plugDesignation; }
            set { _plugDesignation = value; }
        }

        /// <summary>Index of a contact coil pin.</summary>
        public string ContactCoilIndex
        {
            get { return _contactCoilIndex; }
            set { _contactCoilIndex = value; }
        }

        /// <summary>Designations of the connection points of the pin.</summary>
        public List<string> ConnectionPointDesignations
        {
            get { return _connectionPointDesignations; }
        }

        /// <summary>The connection point designations as one string, separated by <see cref="DESIGNATION_SEPARATOR"/>.</summary>
        public string ConnectionPointDesignationString
        {
            get { return string.Join(DESIGNATION_SEPARATOR, _connectionPointDesignations); }
            set
            {
                _connectionPointDesignations = string.IsNullOrEmpty(value)
                    ? new List<string>()
                    : value.Split(new[] { DESIGNATION_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            }
        }

        /// <summary>
        /// The full name of the pin as the given kind of pin, with or without its connection point designations.
        /// </summary>
        public string GetFullPinName(PinType pinType, bool withConnectionPoints)
        {
            return ComposePinName(pinType, _plugDesignation, _name, _level,
                withConnectionPoints ? ConnectionPointDesignationString : null, _contactCoilIndex);
        }

        /// <summary>
        /// Composes the name of a pin from its designations: a plug pin is named "plug:pin", a subject point "level:pin",
        /// a contact coil pin "pin:index", other pins by their designation; the connection point designations follow
        /// in parentheses, or name the pin alone when it has no other designation.
        /// </summary>
        public static string ComposePinName(PinType pinType, string plugDesignation, string pinDesignation, string level,
            string connectionPointDesignations, string contactCoilIndex)
        {
            var parts = new List<string>();
            switch (pinType)
            {
                case PinType.Plug:
                    parts.Add(plugDesignation);
                    parts.Add(pinDesignation);
                    break;
                case PinType.SubjectPoint:
                    parts.Add(level);
                    parts.Add(pinDesignation);
                    break;
                case PinType.ContactCoilPin:
                    parts.Add(pinDesignation);
                    parts.Add(contactCoilIndex);
                    break;
                default:
                    parts.Add(pinDesignation);
                    break;
            }
            string name = string.Join(NAME_SEPARATOR, parts.Where(p => !string.IsNullOrEmpty(p)));
            if (string.IsNullOrEmpty(connectionPointDesignations))
            {
                return name;
            }
            return name.Length == 0 ? connectionPointDesignations : name + " (" + connectionPointDesignations + ")";
        }
    }
}
