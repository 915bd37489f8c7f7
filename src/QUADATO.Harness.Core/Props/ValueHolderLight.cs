using System;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Props
{
    /// <summary>
    /// A light value holder (a struct): a value in SI units and the unit in which it is shown.
    /// </summary>
    [SerializedClass("vhl")]
    [Serializable]
    public struct ValueHolderLight
    {
        [Serialized("v")]
        private float _siValue;

        [Serialized("u")]
        private int _unit;

        /// <summary>
        /// Creates the value (SI units) shown in the given unit (a <see cref="Common.UNIT"/> value).
        /// </summary>
        public ValueHolderLight(float siValue, int unit)
        {
            _siValue = siValue;
            _unit = unit;
        }

        /// <summary>
        /// The value in SI units.
        /// </summary>
        public float SIValue
        {
            get { return _siValue; }
            set { _siValue = value; }
        }

        /// <summary>
        /// The unit in which the value is shown.
        /// </summary>
        public int Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        /// <summary>
        /// The value in SI units.
        /// </summary>
        public static implicit operator float(ValueHolderLight v)
        {
            return v._siValue;
        }

        /// <summary>
        /// A full value holder with the same value and unit.
        /// </summary>
        public static implicit operator ValueHolder(ValueHolderLight v)
        {
            return new ValueHolder(v._siValue, v._unit);
        }

        /// <summary>
        /// The value and unit of a full value holder (null gives zero without unit).
        /// </summary>
        public static implicit operator ValueHolderLight(ValueHolder v)
        {
            return v == null ? new ValueHolderLight() : new ValueHolderLight((float)v.NumVal, v.UNIT);
        }

        /// <summary>
        /// The value in SI units as text.
        /// </summary>
        public override string ToString()
        {
            return _siValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
