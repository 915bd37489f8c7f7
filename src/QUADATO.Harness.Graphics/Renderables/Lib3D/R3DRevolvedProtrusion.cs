/*
 * Renderable that sweeps a profile of points around its local Z axis between a start and an end
 * angle, in radians, held by a RevProtrusionGeometry. The constructor puts the scene node at the
 * axis origin and stores the cross-section in local coordinates. After deserialization, the
 * translation and orientation are rebuilt from stored fields, and the angles are swapped first
 * when they were saved swapped. CreateKeyPoints rotates the profile to both bounding angles and to
 * every quarter turn between them. It also adds axis points at the profile's Z extremes.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	/// <summary>
	/// A profile (Line3DList) which gets revolved depending on the axis.
	/// </summary>
	/// <version>1.5.0</version>
	[Serializable]
	[SerializedClass("r3_revprotr")]
	public class R3DRevolvedProtrusion : R3DOrientedShell
    {
        #region ISerializable fields

        /// <summary>
        /// Serialized state read back in AfterDeserialize and CreateGeometries; _origin and _Zrot
        /// feed the scene node transform.
        /// </summary>
        [Serialized("orig")]
		protected Point3 _origin;
        [Serialized("sangle")]
		protected ValueHolder _startAngle_VH;
        [Serialized("eangle")]
		protected ValueHolder _endAngle_VH;
        [Serialized("zrot")]
		protected float _Zrot;
        [Serialized("prof")]
		protected Point3List _profile;
        [Serialized("invangl")]
		protected bool _invertedAngle; //if true -> endAngle and startAngle have been mistakenly swapped
        [Serialized("dvert")]
        protected bool _drawVertices;

        #endregion ISerializable fields

        private RevProtrusionGeometry _geometry;


        protected R3DRevolvedProtrusion() { }
        
        public R3DRevolvedProtrusion(Point3List crossSection, float startAngle, float endAngle, Ray axis, Vector3 rotation, IRenderableParams param)
            : base(rotation, true, param)
        {
            // The base constructor has already applied the rotation and registered the shell, so
            // only the translation is set here.
            _SceneNode.Translation = axis.Origin;


            // The cross-section is moved into local space with the inverse node matrix, so this
            // must come after the translation and rotation are set.
            _geometry.CrossSection = _SceneNode.Matrix.Inverse() * crossSection;
            _geometry.StartAngle = startAngle;
            _geometry.EndAngle = endAngle;
        }
        #region ISerializable implementation

        public override void AfterDeserialize()
        {
            // When both transforms exist, _origin is recomputed from the translation of their
            // product and replaces the serialized value.
            if (_pTransform != null && _cTransform != null)
                _origin = (_pTransform.Matrix * _cTransform.Matrix).Translation;

            // The swap happens before base.AfterDeserialize so that the base already sees the
            // corrected angles.
            if (_invertedAngle)
            {
                ValueHolder temp = this.StartAngle_VH;
                StartAngle_VH = EndAngle_VH;
                EndAngle_VH = temp;
            }

            base.AfterDeserialize();

            // The translation comes from _origin. The orientation combines the scene node's
            // current orientation with the stored Z rotation.
            _SceneNode.Translation = _origin;
            _SceneNode.Orientation = R3DBaseTransformRenderable.GetRotation(_orientation, _Zrot);
        }

        #endregion ISerializable implementation
        public override bool ExportMeAsShell { get { return true; } }

        protected override RENDERABLE_TYPE RenderableType
        {
            get
            {
                return RENDERABLE_TYPE.r3_revprotr;
            }
        }

        /// <summary>
        /// With a stored profile and both angles, the geometry is built from them; otherwise it
        /// starts with an empty profile and zero angles.
        /// </summary>
        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geometry == null)
            {
                if (_profile != null && _startAngle_VH != null && _endAngle_VH != null)
                    _geometry = new RevProtrusionGeometry(_profile, (float)_startAngle_VH.NumVal, (float)_endAngle_VH.NumVal);
                else
                    _geometry = new RevProtrusionGeometry(new Point3List(), 0, 0);
            }

            yield return _geometry;
        }

        /// <summary>
        /// Keeps an already set _geometry; otherwise it takes the first RevProtrusionGeometry on
        /// the scene node, or null.
        /// </summary>
        protected override void SetUpGeometries()
        {
            if (_geometry != null) return;

            _geometry = _SceneNode.Geometries.ExactType<RevProtrusionGeometry>().FirstOrDefault();
        }

        /// <summary>
        /// In Rad.
        /// </summary>
        [Editable(
            Name = "pgnStartAngle",
            Description = "pgdStartAngle",
            Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.ANGLE)]
        public ValueHolder StartAngle_VH
        {
            get { return _geometry.StartAngle_V; }
            set { _geometry.StartAngle_V = value; }
        }

        /// <summary>
        /// In Rad.
        /// </summary>
        [Editable(
            Name = "pgnEndAngle",
            Description = "pgdEndAngle",
            Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.ANGLE)]
        public ValueHolder EndAngle_VH
        {
            get { return _geometry.EndAngle_V; }
            set { _geometry.EndAngle_V = value; }
        }

        public float StartAngle
        {
            get { return _geometry.StartAngle; }
            set { _geometry.StartAngle = value; }
        }

        public float EndAngle
        {
            get { return _geometry.EndAngle; }
            set { _geometry.EndAngle = value; }
        }

        protected override void CreateShell(float quality)
        {

        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            float minAngle, maxAngle;
            // The angles are ordered so that the sweep runs from minAngle up to maxAngle,
            // whichever of start and end is larger.
            if (StartAngle < EndAngle)
            {
                minAngle = StartAngle;
                maxAngle = EndAngle;
            }
            else
            {
                minAngle = EndAngle;
                maxAngle = StartAngle;
            }

            // Both bounds move 1e-5 inward, so 0 to π becomes 1e-5 to π − 1e-5.
            minAngle += 1E-5f;
            maxAngle -= 1E-5f;
            //both rotations should be in range from 2Pi to 0
            if (minAngle < 0)
            {
                // A negative start shifts both bounds by 2π, so −π/2 to π/2 becomes 3π/2 to 5π/2.
                // The quarter-turn loop reaches 4π, so shifted ranges are still covered.
                minAngle += MathUtils2D.TwoPI;
                maxAngle += MathUtils2D.TwoPI;
            }

            List<float> relevantAngles = new List<float>(6);
            relevantAngles.Add(minAngle);

            // Quarter turns from 0 to 4π that lie strictly between the bounds are added, placing
            // the profile where it reaches furthest along ±X and ±Y.
            for (int i = 0; i < 9; i++)
            {
                float currentAngle = i * 0.5f * MathUtils2D.PI;

                if (currentAngle > minAngle && currentAngle < maxAngle)
                    relevantAngles.Add(currentAngle);
            }

            // Equal start and end angles give a span of −2e-5 after the inset, which is within
            // 30e-6 of zero, so only the min angle is used.
            if (!((maxAngle - minAngle) % MathUtils2D.TwoPI).EqualsWithEps(0, 30E-6f))
                relevantAngles.Add(maxAngle);


            // Each angle contributes a full copy of the rotated profile.
            foreach (float angle in relevantAngles)
            {
                _KeyPoints.AddRange(TransformProfile(_geometry.CrossSection, angle));
            }

            // Going by the comparisons, minPoint ends up with the largest Z and maxPoint with the
            // smallest, each starting from the opposite extreme.
            Point3 minPoint = new Point3(0, 0, float.MinValue), maxPoint = new Point3(0, 0, float.MaxValue);
            foreach (Point3 point in _geometry.CrossSection)
            {
                if (minPoint.Z < point.Z)
                    minPoint = point;
                if (maxPoint.Z > point.Z)
                    maxPoint = point;
            }

            // Axis points are added only when neither extreme profile point lies on the axis. An
            // empty profile leaves both at X = 0, so nothing is added.
            if (!minPoint.X.EqualsWithEps(0) && !maxPoint.X.EqualsWithEps(0))
            {
                _KeyPoints.Add(new Point3(0, 0, minPoint.Z));
                _KeyPoints.Add(new Point3(0, 0, maxPoint.Z));
            }
        }

        /// <summary>
        /// Rotates each point about Z using its X as the radius, keeps Z and ignores Y. For
        /// example, (2, y, 5) at π/2 becomes (0, 2, 5).
        /// </summary>
        private Point3List TransformProfile(Point3List prof, float angle)
        {
            Point3List pointLst = new Point3List(prof.Count);
            float sinAngle = MathUtils.Sin(angle);
            float cosAngle = MathUtils.Cos(angle);
            for (int i = 0; i < prof.Count; i++)
            {
                pointLst.Add(new Point3(
                    cosAngle * prof[i].X, sinAngle * prof[i].X, prof[i].Z));
            }

            return pointLst;
        }
    }
}
