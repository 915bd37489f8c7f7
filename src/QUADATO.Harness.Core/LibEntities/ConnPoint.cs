using QUADATO.Harness.Core.Props.Collections;

namespace QUADATO.Harness.Core.LibEntities
{
    /// <summary>
    /// A connection point of a composition, with its custom properties.
    /// </summary>
    public class ConnPoint
    {
        /// <summary>Identifier of the connection point.</summary>
        public string ID { get; set; }

        /// <summary>Custom properties of the connection point.</summary>
        public PropertyList Properties { get; set; } = new PropertyList();
    }
}
