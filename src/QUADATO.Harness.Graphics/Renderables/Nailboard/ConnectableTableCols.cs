/*
 * Defines string constants that name the columns of a connectable table, grouped by source pin,
 * wire, terminal, seal, plug, applicator, destination and ERP number. Both constructors pass
 * straight through to TableColumns. Code can compare a column's Name against these constants
 * instead of repeating the literals.
 */
using System;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Common;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    public class ConnectableTableCols : TableColumns
    {
        /// <summary>
        /// This is the column for the pin the connection starts from, and DestinationPinName is its
        /// counterpart for the other end.
        /// </summary>
        public const string PinName = "PinFrom";

        /// <summary>
        /// In the wire group several constant names differ from their string values: WireMaterial
        /// is "MaterialCode" and WireLength is "Length".
        /// </summary>
        public const string WireName = "WireName";
        public const string WireLength = "Length";
		public const string WireStripLength = "StripLength";
		public const string WireCoatLength = "CoatingLength";
		public const string WireCoatMaterial = "CoatingMaterial";
		public const string WireColorCode = "ColorCode";
		public const string WireMaterial = "MaterialCode";
        public const string WireImprint = "Imprint";
        public const string WireCableName = "CableName";
        public const string WireElOption = "WireElOption";
        public const string WireTerminal = "Terminal";
        /// <summary>
        /// The terminal, seal and plug groups share the InternalNr, Variant, Supplier and
        /// Manufacturer suffixes, and only the terminal group adds a Material column.
        /// </summary>
        public const string WireTerminalPartNumber = "TerminatorInternalNr";
        public const string WireTerminalVariant = "TerminatorVariant";
        public const string WireTerminalSupplier = "TerminatorSupplier";
        public const string WireTerminalManufacturer = "TerminatorManufacturer";
        public const string WireTerminalMaterial = "TerminatorMaterial";
        public const string Seal = "Seal";
        public const string SealPartNumber = "SealInternalNr";
        public const string SealVariant = "SealVariant";
        public const string SealSupplier = "SealSupplier";
        public const string SealManufacturer = "SealManufacturer";
        public const string Plug = "Plug";
        public const string PlugPartNumber = "PlugInternalNr";
        public const string PlugVariant = "PlugVariant";
        public const string PlugSupplier = "PlugSupplier";
        public const string PlugManufacturer = "PlugManufacturer";
        public const string ApplicatorName = "Applicator";
        public const string ApplicatorVariant = "ApplicatorVariant";
        public const string ApplicatorId = "ApplicatorID";
        public const string ApplicatorCrimpForce = "ApplicatorCrimpForce";
        public const string ApplicatorToolsOptions = "ApplicatorToolOptions";

        public const string DestinationPinName = "PinTo";
        public const string DestinationPartName = "ConnectorTo";

        public const string ERPNumber = "ERPNr";
        
        public ConnectableTableCols() : 
                base()
        {
        }
        
        /// <summary>
        /// The init flag is handed unchanged to TableColumns.
        /// </summary>
        public ConnectableTableCols(bool init) : 
                base(init)
        {
        }
    }
}
