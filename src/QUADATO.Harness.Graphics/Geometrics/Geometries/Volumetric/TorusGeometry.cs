/*
 * Models a torus by a major radius and a minor radius, each held in a ValueHolderLight and exposed
 * both as a float and as the holder. Every constructor registers handlers for the removed keys
 * "ir" and "or", which capture an inner and an outer radius along with flags marking that they
 * were read. Once both are present, AfterDeserialize turns them into major and minor radii. As
 * meta-geometry, the torus reports two circles in the XY plane at the inner and outer extent. Its
 * custom plane is the local XY plane mapped by the node transform.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    [SerializedClass("g_torus")]
    [Serializable]
    public class TorusGeometry : Geometry, IMetaCustomPlaneData, IMetaGeometryData
    {
        /// <summary>
        /// Leaves both radius holders unassigned while still registering the removed-field
        /// handlers.
        /// </summary>
        protected TorusGeometry()
        {
            InitializeRemovedFields();
        }

        public TorusGeometry(float majorRadius, float minorRadius) : base(true)
        {
            // The second ValueHolderLight argument is the length of the array GetUnits returns,
            // and both radii get that same value.
            int unitLength = GetUnits().Length;
            _majorRadius = new ValueHolderLight(majorRadius, unitLength);
            _minorRadius = new ValueHolderLight(minorRadius, unitLength);
            
            InitializeRemovedFields();
        }

        public TorusGeometry(ValueHolderLight majorRadius, ValueHolderLight minorRadius) : base(true)
        {
            _majorRadius = majorRadius;
            _minorRadius = minorRadius;

            InitializeRemovedFields();
        }

        #region Removed fields

        private ValueHolderLight _innerRadius;
        private bool _innerRadiusGotValue;
        private ValueHolderLight _outerRadius;
        private bool _outerRadiusGotValue;

        private void InitializeRemovedFields()
        {
            // Each handler stores the value it reads and sets its flag. AfterDeserialize needs
            // both flags before it converts.
            this.AddRemovedField("ir", typeof(ValueHolderLight), value => { _innerRadius = (ValueHolderLight) value; _innerRadiusGotValue = true; }, null);
            this.AddRemovedField("or", typeof(ValueHolderLight), value => { _outerRadius = (ValueHolderLight) value; _outerRadiusGotValue = true; }, null);
        }

        #endregion


        #region Fields and Properties

        [SerializedAttribute("majorR")]
        protected ValueHolderLight _majorRadius;
        public float MajorRadius
        {
            get => _majorRadius;
            set
            {
                // Updates SIValue on the existing holder rather than replacing it, as MajorRadiusV
                // does.
                _majorRadius.SIValue = value;
                OnPropertyChanged(nameof(MajorRadius));
            }
        }
        public ValueHolderLight MajorRadiusV
        {
            get => _majorRadius;
            set
            {
                _majorRadius = value;
                OnPropertyChanged(nameof(MajorRadiusV));
            }
        }

        [SerializedAttribute("minorR")]
        protected ValueHolderLight _minorRadius;
        public float MinorRadius
        {
            get => _minorRadius;
            set
            {
                _minorRadius.SIValue = value;
                OnPropertyChanged(nameof(MinorRadius));
            }
        }
        public ValueHolderLight MinorRadiusV
        {
            get => _minorRadius;
            set
            {
                _minorRadius = value;
                OnPropertyChanged(nameof(MinorRadiusV));
            }
        }
        #endregion

        #region IMetaGeometryData
        public override void AfterDeserialize()
        {
            // Conversion runs only when both removed radii were read. With just one, or neither,
            // the current major and minor radii are kept.
            if (!_innerRadiusGotValue || !_outerRadiusGotValue)
                return;

            // With inner 2 and outer 6, major is (6 + 2) * 0.5 = 4 and minor is (6 - 2) * 0.5 = 2.
            // The major radius takes the inner holder's unit, and the minor radius takes the outer
            // holder's unit.
            _majorRadius = new ValueHolderLight(((float) _outerRadius + (float) _innerRadius) * 0.5f, _innerRadius.Unit);
            _minorRadius = new ValueHolderLight(((float) _outerRadius - (float) _innerRadius) * 0.5f, _outerRadius.Unit);
        }

        /// <summary>
        /// A new dictionary is built on each read. With major 4 and minor 1, the circles have radii
        /// 3 and 5: the inner and outer edge of the torus seen along Z.
        /// </summary>
        public Dictionary<Plane, List<IMetaGeometry>> Geometries => new Dictionary<Plane, List<IMetaGeometry>>(1)
        {
            { new Plane(new Point3(), Vector3.UnitZ), new List<IMetaGeometry>
                {
                    new MetaCircle(Point3.Zero, Vector3.UnitZ, MajorRadius - MinorRadius),
                    new MetaCircle(Point3.Zero, Vector3.UnitZ, MajorRadius + MinorRadius)
                }
            }
        };
        #endregion

        #region IMetaCustomPlaneData
        public Plane GetCustomPlane(Matrix4 nodeTransform, Point3 mouseWorldCoords, CameraBase camera)
        {
            // Ignores the mouse position and the camera. The result is the XY plane through the
            // local origin, transformed by nodeTransform.
            return nodeTransform * new Plane(Point3.Zero, Vector3.UnitZ);
        }
        #endregion

        /// <summary>
        /// Gives the diameter of the tube's center circle, not the outer extent: major 4 and minor
        /// 1 give 8, not 10.
        /// </summary>
        public float GetDiameter() => 2 * MajorRadius;
    }

    [SerializedClass("g_torus_MQ")]
    [Serializable]
    public class TorusGeometryMaxQuality : TorusGeometry
    {
        /// <summary>
        /// Adds no members and differs from TorusGeometry only by its serialized class name.
        /// </summary>
        public TorusGeometryMaxQuality()
        {
        }

        public TorusGeometryMaxQuality(float majorRadius, float minorRadius) : 
            base(majorRadius, minorRadius)
        {
        }
    }
}
