/*
 * Represents a pin whose displayed name is composed from several designation parts, held in an
 * attached PinInfo when one is set. Without PinInfo, only two parts hold values: the pin
 * designation, kept in the base Name, and the connection point designations, kept in a local
 * field. Level, PlugDT and ContactCoilIndex then read null and ignore writes. Changes to name
 * parts raise property-change and name-change notifications. The pin type decides which parts the
 * property grid shows; it comes from PinInfo when known and otherwise from the constructor.
 * ToPinInfo copies the parts back out.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.LibEntities;
using QUADATO.Harness.Core.LibEntities.Enums;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    [SerializedClass("r3_pin")]
    public class R3DPin : R3DPinBase
    {
        protected PinInfo _pinInfo = null;
        private string _connectionPointDesignations = null;

        protected R3DPin()
        {
            this.AddRemovedField("flags", typeof(Byte));
        }

        public R3DPin(Point3 center, float radius, Vector3 rotation, IRenderableParams param, PinType pinType)
            : base(center, radius, rotation, param, pinType)
        {
            // For anything but a plain pin, the name rests on the generated connection point
            // designations and the pin designation is blanked. A plain pin is named by
            // GenerateName.
            if (_pinType != PinType.Pin)
            {
                ConnectionPointDesignations = GetGeneratedName(null);
                PinDesignation = string.Empty;
            }
            else
                GenerateName();
        }

        /// <summary>
        /// Only the getter is overridden: reading Name gives the composed full name. The base Name,
        /// reached through PinDesignation, holds the designation alone.
        /// </summary>
        public override string Name
        {
            get
            {
                return FullPinName;
            }
        }

        [Editable(Name = "pgnFullPinName", Description = "pgdFullPinName", Category = "pgcGeneral", ReadOnly = true)]
        public string FullPinName
        {
            get
            {
                // Without PinInfo, Level and PlugDT come back null here, so only the designation
                // and connection point parts contribute values.
                if (_pinInfo == null)
                    return Core.LibEntities.PinInfo.ComposePinName(_pinType, PlugDT, PinDesignation, Level, ConnectionPointDesignations, null);

                return _pinInfo.GetFullPinName(_pinType, true);
            }
        }

        [Editable(Name = "pgnLevel", Description = "pgdLevel", Category = "pgcGeneral")]
        [ForceRefresh]
        public string Level
        {
            get { return _pinInfo?.Level; }
            set
            {
                if (_pinInfo != null)
                {
                    _pinInfo.Level = value;
                    OnNamePartChanged("Level");
                }
            }
        }

        [Editable(Name = "pgnPlugDT", Description = "pgdPlugDT", Category = "pgcGeneral")]
        [ForceRefresh]
        public string PlugDT
        {
            get { return _pinInfo?.PlugDesignation; }
            set
            {
                if (_pinInfo != null)
                {
                    _pinInfo.PlugDesignation = value;
                    OnNamePartChanged("PlugDT");
                }
            }
        }

        [Editable(Name = "pgnContactCoilIndex", Description = "pgdContactCoilIndex", Category = "pgcGeneral")]
        [ForceRefresh]
        public string ContactCoilIndex
        {
            get { return _pinInfo?.ContactCoilIndex; }
            set
            {
                if (_pinInfo != null)
                {
                    _pinInfo.ContactCoilIndex = value;
                    OnNamePartChanged("ContactCoilIndex");
                }
            }
        }

        [Editable(Name = "pgnPD", Description = "pgdPD", Category = "pgcGeneral")]
        [ForceRefresh]
        public string PinDesignation
        {
            // The designation is stored in the base Name and mirrored into PinInfo.Name when
            // PinInfo is set.
            get { return base.Name; }
            set
            {
                if (_pinInfo != null)
                    _pinInfo.Name = value;
                base.Name = value;
            }
        }

        [Editable(Name = "pgnTerminalDesignation", Description = "pgdTerminalDesignation", Category = "pgcGeneral")]
        [ForceRefresh]
        public string TerminalDesignation
        {
            // An alias of PinDesignation, shown under its own label for subject points; both edit
            // the same value.
            get
            {
                return PinDesignation;
            }
            set
            {
                PinDesignation = value;
            }
        }

        [Editable(Name = "pgnCPD", Description = "pgdCPD", Category = "pgcGeneral")]
        [ForceRefresh]
        public string ConnectionPointDesignations
        {
            get
            {
                // Once PinInfo is set, the local field is no longer read, so a value stored before
                // that is superseded by PinInfo's string.
                if (_pinInfo == null)
                    return _connectionPointDesignations;

                return _pinInfo.ConnectionPointDesignationString;
            }
            set
            {
                if (_pinInfo != null)
                {
                    _pinInfo.ConnectionPointDesignationString = value;
                    OnNamePartChanged("ConnPointDesig");
                }
                else
                    _connectionPointDesignations = value;
            }
        }

        public PinInfo PinInfo
        {
            get { return _pinInfo; }
            set
            {
                _pinInfo = value;

                // Keeps the base Name in step with the new PinInfo; the PinDesignation setter then
                // writes the same value back into PinInfo.Name. Assigning null detaches PinInfo
                // but leaves the current designation.
                if (null != value && PinDesignation != value.Name)
                    PinDesignation = value.Name;
            }
        }


        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_pin;

        public override bool ShowProperty(string name)
        {
            switch(name)
            {
                case "Level":
                    // Each case takes the type from PinInfo when it is known, otherwise the
                    // constructor's type. Level and TerminalDesignation appear for subject points,
                    // PlugDT for plugs, PinDesignation for plain pins and ContactCoilIndex for
                    // contact coil pins.
                    return PinInfo != null && PinInfo.PinType != PinType.Unknown
                        ? PinInfo.PinType == PinType.SubjectPoint
                        : _pinType == PinType.SubjectPoint;

                case "PlugDT":
                    return PinInfo != null && PinInfo.PinType != PinType.Unknown
                        ? PinInfo.PinType == PinType.Plug
                        : _pinType == PinType.Plug;

                case "TerminalDesignation":
                    return PinInfo != null && PinInfo.PinType != PinType.Unknown
                        ? PinInfo.PinType == PinType.SubjectPoint
                        : _pinType == PinType.SubjectPoint;

                case "PinDesignation":
                    return PinInfo != null && PinInfo.PinType != PinType.Unknown
                        ? PinInfo.PinType == PinType.Pin
                        : _pinType == PinType.Pin;

                case "ContactCoilIndex":
                    return PinInfo != null && PinInfo.PinType != PinType.Unknown
                        ? PinInfo.PinType == PinType.ContactCoilPin
                        : _pinType == PinType.ContactCoilPin;

                default:
                    return base.ShowProperty(name);
            }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // if its turned off in the pin info, we also turn it off here
                if (PinInfo != null && !PinInfo.Enabled)
                {
                    // A disabled PinInfo overrides the requested value, so setting Visible to true
                    // still hides the pin.
                    base.Visible = false;
                    return;
                }
                base.Visible = value;
            }
        }

        public override PinInfo ToPinInfo()
        {
            var pinInfo = base.ToPinInfo();
            // This pin's parts are laid over the base result, and a null designation is stored as
            // an empty string.
            pinInfo.Name = PinDesignation ?? string.Empty;
            pinInfo.PlugDesignation = PlugDT;
            pinInfo.ContactCoilIndex = ContactCoilIndex;
            pinInfo.ConnectionPointDesignationString = ConnectionPointDesignations;
            pinInfo.Level = Level;

            return pinInfo;
        }

        public override void GenerateName()
        {
            // A pin of Unknown type keeps whatever name it has, because the base name generation
            // is skipped.
            if (_pinType != PinType.Unknown)
                base.GenerateName();
        }

        private void OnNamePartChanged(string propName)
        {
            // Every PinInfo-backed name part setter routes here, so the part's own property and
            // both name-change events fire together.
            _SceneNode.RaisePropertyChanged(propName);
            OnPinNameChanged();
            OnAfterNameChanged();
        }
    }
}
