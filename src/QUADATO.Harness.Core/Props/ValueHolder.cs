using System;
using System.ComponentModel;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Settings;

namespace QUADATO.Harness.Core.Props
{
    /// <summary>
    /// A value edited in the property grid: the number in SI units (metres, radians), the unit in
    /// which it is shown, an optional name and the text shown for it. Notifies its changes.
    /// </summary>
    [SerializedClass("vh")]
    [Serializable]
    public class ValueHolder : INotifyPropertyChanged
    {
        [Serialized("v")]
        private double _numVal;

        [Serialized("u")]
        private int _unit;

        [Serialized("n")]
        private string _name;

        [NonSerialized]
        private string _strVal;

        /// <summary>
        /// Raised when the value, the unit or the name changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Creates a zero value without unit.
        /// </summary>
        public ValueHolder()
        {
        }

        /// <summary>
        /// Creates a value (SI units) without unit.
        /// </summary>
        public ValueHolder(double numVal)
        {
            _numVal = numVal;
        }

        /// <summary>
        /// Creates a value (SI units) shown in the given unit (a <see cref="Common.UNIT"/> value).
        /// </summary>
        public ValueHolder(double numVal, int unit)
        {
            _numVal = numVal;
            _unit = unit;
        }

        /// <summary>
        /// Creates a value (SI units) shown in the given unit.
        /// </summary>
        public ValueHolder(double numVal, UNIT unit)
            : this(numVal, (int)unit)
        {
        }

        /// <summary>
        /// A value that is not valid (not a number).
        /// </summary>
        public static ValueHolder Invalid
        {
            get { return new ValueHolder(double.NaN); }
        }

        /// <summary>
        /// The value in SI units.
        /// </summary>
        public double NumVal
        {
            get { return _numVal; }
            set
            {
                if (_numVal.Equals(value))
                    return;
                _numVal = value;
                _strVal = null;
                OnPropertyChanged(nameof(NumVal));
            }
        }

        /// <summary>
        /// The unit in which the value is shown (a <see cref="Common.UNIT"/> value).
        /// </summary>
        public int UNIT
        {
            get { return _unit; }
            set
            {
                if (_unit == value)
                    return;
                _unit = value;
                _strVal = null;
                OnPropertyChanged(nameof(UNIT));
            }
        }

        /// <summary>
        /// Name of the value.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The number shown for the value in its unit (without the unit name).
        /// </summary>
        public string StrVal
        {
            get { return _strVal ?? (_strVal = UnitSettings.Format(_numVal, _unit)); }
            set { _strVal = value; }
        }

        /// <summary>
        /// True when the value is a finite number.
        /// </summary>
        public bool IsValid
        {
            get { return !double.IsNaN(_numVal) && !double.IsInfinity(_numVal); }
        }

        /// <summary>
        /// Sets the shown text up again from the value and unit (after loading).
        /// </summary>
        public void Initialize()
        {
            _strVal = UnitSettings.Format(_numVal, _unit);
        }

        /// <summary>
        /// Creates a copy with the same value, unit and name.
        /// </summary>
        public ValueHolder Clone()
        {
            return new ValueHolder(_numVal, _unit) { _name = _name, _strVal = _strVal };
        }

        /// <summary>
        /// The shown number followed by the unit name.
        /// </summary>
        public override string ToString()
        {
            string unitName = UnitSettings.GetUnitName(_unit);
            return unitName.Length == 0 ? StrVal : StrVal + " " + unitName;
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/>.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
