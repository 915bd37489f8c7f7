using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;

namespace QUADATO.Harness.Core.Library
{
    /// <summary>
    /// A part of the part library: its name, its properties by name and whether it is counted by a unit (length) in the bill of materials.
    /// </summary>
    [SerializedClass("genpart")]
    [Serializable]
    public class GenericPart
    {
        [Serialized("name")]
        private string _name;

        [Serialized("props")]
        private Dictionary<string, Property> _properties = new Dictionary<string, Property>();

        [Serialized("bomunit")]
        private bool _hasBomUnit;

        /// <summary>Name of the part.</summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>Properties of the part, by name.</summary>
        public Dictionary<string, Property> Properties
        {
            get { return _properties; }
        }

        /// <summary>Whether the part is counted by a unit (such as a length) in the bill of materials.</summary>
        public bool HasBomUnit
        {
            get { return _hasBomUnit; }
            set { _hasBomUnit = value; }
        }
    }
}
