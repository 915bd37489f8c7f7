using System;
using System.Globalization;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Settings;

namespace QUADATO.Harness.Core.Props
{
    /// <summary>
    /// A named property: a <see cref="Props.ValueHolder"/> of a unit class, which formats its value
    /// for display and parses typed text back into it.
    /// </summary>
    [SerializedClass("prop")]
    [Serializable]
    public class Property
    {
        [Serialized("name")]
        private string _name;

        [Serialized("uc")]
        private UNIT_CLASS _unitClass;

        [Serialized("vh")]
        private ValueHolder _valueHolder;

        [Serialized("user")]
        private bool _isUserDefined;

        /// <summary>
        /// Creates an empty property without unit class.
        /// </summary>
        public Property()
        {
            _valueHolder = new ValueHolder();
        }

        /// <summary>
        /// Creates a property of the unit class that holds the given value.
        /// </summary>
        public Property(UNIT_CLASS unitClass, ValueHolder valueHolder)
        {
            _unitClass = unitClass;
            _valueHolder = valueHolder ?? new ValueHolder();
        }

        /// <summary>
        /// Name of the property.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The value of the property.
        /// </summary>
        public ValueHolder ValueHolder
        {
            get { return _valueHolder; }
            set { _valueHolder = value ?? new ValueHolder(); }
        }

        /// <summary>
        /// True when the user defined the property (a custom property).
        /// </summary>
        public bool IsUserDefined
        {
            get { return _isUserDefined; }
            set { _isUserDefined = value; }
        }

        /// <summary>
        /// The value shown with its unit name, e.g. "12.5 mm".
        /// </summary>
        public string ValuesStringProperty
        {
            get
            {
                string unitName = UnitSettings.GetUnitName(_valueHolder.UNIT);
                string number = UnitSettings.Format(_valueHolder.NumVal, _valueHolder.UNIT);
                return unitName.Length == 0 ? number : number + " " + unitName;
            }
        }

        /// <summary>
        /// Sets the text of the value holder up from its value and unit.
        /// </summary>
        public void SetUpStrVal()
        {
            _valueHolder.StrVal = UnitSettings.Format(_valueHolder.NumVal, _valueHolder.UNIT);
        }

        /// <summary>
        /// The number shown for the current value, without the unit name.
        /// </summary>
        public string ValueString()
        {
            SetUpStrVal();
            return _valueHolder.StrVal;
        }

        /// <summary>
        /// The current value shown with its unit name.
        /// </summary>
        public string GetDisplayValue()
        {
            SetUpStrVal();
            return ValuesStringProperty;
        }

        /// <summary>
        /// Parses text such as "12.5", "12.5 mm" or "30°" into the value. A number without unit name is
        /// in the value's unit; a unit name sets the unit. On success <paramref name="result"/> is the
        /// value shown with its unit and the method returns true; otherwise the value is kept,
        /// <paramref name="result"/> is empty and it returns false.
        /// </summary>
        public bool Parse(string text, out string result)
        {
            result = string.Empty;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            string s = text.Trim();
            int end = s.Length;
            while (end > 0 && !char.IsDigit(s[end - 1]) && s[end - 1] != '.' && s[end - 1] != ',')
                end--;
            string numberPart = s.Substring(0, end).Trim();
            string unitPart = s.Substring(end).Trim();

            double number;
            if (!double.TryParse(numberPart, NumberStyles.Float, CultureInfo.CurrentCulture, out number)
                && !double.TryParse(numberPart, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;

            int unit = _valueHolder.UNIT;
            if (unitPart.Length > 0 && !UnitSettings.TryGetUnit(unitPart, out unit))
                return false;

            _valueHolder.UNIT = unit;
            _valueHolder.NumVal = UnitSettings.ToSI(number, unit);
            SetUpStrVal();
            result = ValuesStringProperty;
            return true;
        }

        /// <summary>
        /// The name and the shown value.
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(_name) ? ValuesStringProperty : _name + ": " + ValuesStringProperty;
        }
    }
}
