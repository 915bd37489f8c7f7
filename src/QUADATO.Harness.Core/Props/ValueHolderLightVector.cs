using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Props
{
    /// <summary>
    /// Three light value holders (x, y, z) of a vector, each value in SI units with its shown unit.
    /// </summary>
    [SerializedClass("vhlv")]
    [Serializable]
    public class ValueHolderLightVector
    {
        [Serialized("x")]
        private ValueHolderLight _x;

        [Serialized("y")]
        private ValueHolderLight _y;

        [Serialized("z")]
        private ValueHolderLight _z;

        /// <summary>
        /// Creates a zero vector without units.
        /// </summary>
        public ValueHolderLightVector()
        {
        }

        /// <summary>
        /// Creates the vector with one unit for all three values.
        /// </summary>
        public ValueHolderLightVector(float x, float y, float z, int unit)
            : this(x, y, z, unit, unit, unit)
        {
        }

        /// <summary>
        /// Creates the vector with a unit for each value.
        /// </summary>
        public ValueHolderLightVector(float x, float y, float z, int unitX, int unitY, int unitZ)
        {
            _x = new ValueHolderLight(x, unitX);
            _y = new ValueHolderLight(y, unitY);
            _z = new ValueHolderLight(z, unitZ);
        }

        /// <summary>
        /// Creates the vector from three values.
        /// </summary>
        public ValueHolderLightVector(ValueHolderLight x, ValueHolderLight y, ValueHolderLight z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        /// <summary>
        /// The x value.
        /// </summary>
        public ValueHolderLight X
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        /// The y value.
        /// </summary>
        public ValueHolderLight Y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// The z value.
        /// </summary>
        public ValueHolderLight Z
        {
            get { return _z; }
            set { _z = value; }
        }

        /// <summary>
        /// Sets the three values (SI units) and one unit for all of them.
        /// </summary>
        public void SetFrom(float x, float y, float z, int unit)
        {
            _x = new ValueHolderLight(x, unit);
            _y = new ValueHolderLight(y, unit);
            _z = new ValueHolderLight(z, unit);
        }

        /// <summary>
        /// The values as a vector (null gives the zero vector).
        /// </summary>
        public static implicit operator Vector3(ValueHolderLightVector v)
        {
            return v == null ? new Vector3() : new Vector3(v._x.SIValue, v._y.SIValue, v._z.SIValue);
        }

        /// <summary>
        /// The values as a point (null gives the origin).
        /// </summary>
        public static explicit operator Point3(ValueHolderLightVector v)
        {
            return v == null ? new Point3() : new Point3(v._x.SIValue, v._y.SIValue, v._z.SIValue);
        }

        /// <summary>
        /// The three values as a list of full value holders.
        /// </summary>
        public static implicit operator ValueHolderList(ValueHolderLightVector v)
        {
            if (v == null)
                return null;
            return new ValueHolderList { v._x, v._y, v._z };
        }

        /// <summary>
        /// The first three values of a list (missing ones are zero without unit).
        /// </summary>
        public static implicit operator ValueHolderLightVector(ValueHolderList list)
        {
            if (list == null)
                return null;
            var v = new ValueHolderLightVector();
            if (list.Count > 0)
                v._x = (ValueHolderLight)list[0];
            if (list.Count > 1)
                v._y = (ValueHolderLight)list[1];
            if (list.Count > 2)
                v._z = (ValueHolderLight)list[2];
            return v;
        }

        /// <summary>
        /// The three values as text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0}; {1}; {2})", _x, _y, _z);
        }
    }
}
