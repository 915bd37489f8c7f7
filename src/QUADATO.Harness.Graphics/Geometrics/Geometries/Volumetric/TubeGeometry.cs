/*
 * Models a hollow cylinder by an inner radius, an outer radius and a height, each in a
 * ValueHolderLight and exposed both as a float and as the holder. Every radius setter runs
 * FixRadii. FixRadii swaps reversed radii, keeps the inner radius above 0.0001, and keeps the wall
 * at least 0.0001 thick. The meta-geometry reports inner and outer circles on a bottom plane at z
 * = 0 facing -Z, and on a top plane at z = height facing +Z.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;

using QUADATO.Harness.MathLib;

using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    [SerializedClass("g_tube")]
    [System.Serializable]
    public class TubeGeometry : Geometry, IMetaGeometryData
    {
        /// <summary>
        /// Leaves all three holders unassigned.
        /// </summary>
        protected TubeGeometry()
        {
        }
        /// <summary>
        /// Constructor values are stored without FixRadii, so an inner radius larger than the outer
        /// one is kept until a radius property is set.
        /// </summary>
        public TubeGeometry(float innerRadius, float outerRadius, float height) : base(true)
        {
            int unitLength = GetUnits().Length;
            _innerRadius = new ValueHolderLight(innerRadius, unitLength);
            _outerRadius = new ValueHolderLight(outerRadius, unitLength);
            _height = new ValueHolderLight(height, unitLength);
        }
        public TubeGeometry(ValueHolderLight innerRadius_V, ValueHolderLight outerRadius_V, ValueHolderLight height_V) : base(true)
        {
            _innerRadius = innerRadius_V;
            _outerRadius = outerRadius_V;
            _height = height_V;
        }

        #region Fields & Properties

        [SerializedAttribute("ir")] protected ValueHolderLight _innerRadius;
        public float InnerRadius
        {
            get => _innerRadius;
            set
            {
                // Writes into the existing holder, and FixRadii may then change both radii. With
                // outer 5, setting inner to 8 leaves inner 5 and outer 8.
                _innerRadius.SIValue = value;
                FixRadii();
                OnPropertyChanged(nameof(InnerRadius));
            }
        }
        public ValueHolderLight InnerRadius_V
        {
            get => _innerRadius;
            set
            {
                _innerRadius = value;
                FixRadii();
                // Replaces the holder but notifies under InnerRadius, the same name as the float
                // property. The other _V setters do the same.
                OnPropertyChanged(nameof(InnerRadius));
            }
        }

        [SerializedAttribute("or")] protected ValueHolderLight _outerRadius;
        public float OuterRadius
        {
            get => _outerRadius;
            set
            {
                _outerRadius.SIValue = value;
                FixRadii();
                OnPropertyChanged(nameof(OuterRadius));
            }
        }
        public ValueHolderLight OuterRadius_V
        {
            get => _outerRadius;
            set
            {
                _outerRadius = value;
                FixRadii();
                OnPropertyChanged(nameof(OuterRadius));
            }
        }

        [SerializedAttribute("h")] protected ValueHolderLight _height;
        public float Height
        {
            get => _height;
            set
            {
                _height.SIValue = value;
                OnPropertyChanged(nameof(Height));
            }
        }
        public ValueHolderLight Height_V
        {
            get => _height;
            set
            {
                _height = value;
                OnPropertyChanged(nameof(Height));
            }
        }
        #endregion

        #region IMetaGeometryData

        /// <summary>
        /// A new dictionary is built on each read from the current holders, which are read as
        /// floats for the radii and for the top z.
        /// </summary>
        public Dictionary<Plane, List<IMetaGeometry>> Geometries => new Dictionary<Plane, List<IMetaGeometry>>(2)
        {
            { new Plane(new Point3(), -Vector3.UnitZ), new List<IMetaGeometry>
                {
                    new MetaCircle(Point3.Zero, -Vector3.UnitZ, _innerRadius),
                    new MetaCircle(Point3.Zero, -Vector3.UnitZ, _outerRadius)
                }
            },
            { new Plane(new Point3(0, 0, _height), Vector3.UnitZ), new List<IMetaGeometry>
                {
                    new MetaCircle(new Point3(0, 0, _height), Vector3.UnitZ, _innerRadius),
                    new MetaCircle(new Point3(0, 0, _height), Vector3.UnitZ, _outerRadius)
                }
            }
        };
        #endregion

        #region Private functions 

        /// <summary>
        /// Prevent corrupt models from DO files that have innerRadius > outerRadius.
        /// </summary>
        private void FixRadii()
        {
            // Swaps by adding and subtracting instead of using a temporary. Inner 8 and outer 5
            // become inner 13, then outer 13 - 5 = 8, then inner 13 - 8 = 5.
            if (_innerRadius > _outerRadius)
            {
                _innerRadius.SIValue += _outerRadius.SIValue; //add the values
                _outerRadius.SIValue = _innerRadius.SIValue - _outerRadius.SIValue; //find outerRadius
                _innerRadius.SIValue -= _outerRadius.SIValue; //find innerRadius
            }

            // A zero or negative inner radius, or one equal to 0.0001, is set to 0.0001.
            if (_innerRadius <= 0.0001F)
                _innerRadius.SIValue = 0.0001F;


            // Catches a thin wall and also an inner radius lifted above the outer one by the clamp
            // above. Inner -1 and outer 0 become inner 0.0001 and outer 0.0002. Inner 2 and outer
            // 2 give outer 2.0001.
            if (_innerRadius > _outerRadius || _outerRadius.SIValue - _innerRadius.SIValue < 0.0001F)
                _outerRadius.SIValue = _innerRadius.SIValue + 0.0001F;
        }
        #endregion
    }
}
