/*
 * A sphere renderable that yields one SphereGeometry and expresses center and radius as the scene
 * node's translation and uniform scale. The serialized center and radius fields are read only in
 * AfterDeserialize, where they restore that transform.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Controls;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Serialization;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Graphics.Interfaces;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[Serializable]
	[SerializedClass("r3_sphere")]
	public class R3DSphere : R3DBaseShell, IRSphere
	{
		[SerializedAttribute("center")]
		protected Point3 _center;
		[SerializedAttribute("rad")]
		protected ValueHolder _Radius_VH;

        protected R3DSphere()
        {
            InitializeRemovedFields();
        }

		public R3DSphere(Point3 center, float radius, bool register, IRenderableParams param)
			: base(param)
		{
			if (register)
				Register();
            _SceneNode.Translation = center;
            var r = radius;
            _SceneNode.Scale = new Vector3(r, r, r);
            InitializeRemovedFields();
		}

        /// <summary>
        /// Both constructors call this, so every instance declares "ori" as a removed Vector3
        /// field.
        /// </summary>
        private void InitializeRemovedFields()
        {
            this.AddRemovedField("ori", typeof (Vector3));
        }

        public override void AfterDeserialize()
		{
			base.AfterDeserialize();
			// Only when a radius was stored do the serialized center and radius override the node
			// transform, and the radius keeps its stored unit.
			if (_Radius_VH != null)
			{
				_SceneNode.Translation = _center;
				var r = (float)_Radius_VH.NumVal;
				_SceneNode.Scale_V3 = new ValueHolderLightVector(r, r, r, _Radius_VH.UNIT);
			}
		}

		protected override QUADATO.Harness.Graphics.Geometrics.RENDERABLE_TYPE RenderableType
		{
		    get
		    {
                return QUADATO.Harness.Graphics.Geometrics.RENDERABLE_TYPE.r3_sphere; 
            }
		}

		protected override IEnumerable<Geometry> CreateGeometries()
		{
			// Takes no arguments; size and position are carried by the node's scale and
			// translation.
			yield return new SphereGeometry();
		}

		[Editable(Name = "pgnRadius",
			Description = "pgdRadius",
			Category = "pgcAdvanced",
			UnitClass = QUADATO.Harness.Common.UNIT_CLASS.LENGTH)]
		[ForceRefresh]
		public ValueHolder Radius_VH
		{
			// The radius is the X component of the uniform scale.
			get { return _SceneNode.Scale_V3.X; }
			set
			{
                // The sign is dropped and zero is raised to 0.00001, so -2 becomes 2 and 0 becomes
                // 0.00001. The passed holder itself is modified.
                value.NumVal = Math.Abs(value.NumVal);
                if (value.NumVal <= 0)
                {
                    value.NumVal = 0.00001f;
                }
                var r = (ValueHolderLight)value;
				_SceneNode.Scale_V3 = new ValueHolderLightVector(r, r, r, value.UNIT);
			}
        }

        public Point3 Center
        {
            get { return _SceneNode.Translation; }
            set { _SceneNode.Translation = value; }
        }

        public float Radius
        {
            // Returns the scale's X in SI units, whatever unit Radius_VH set.
            get { return _SceneNode.Scale_V3.X.SIValue; }
            set
            {
                var r = value;
                // Unlike Radius_VH, no absolute value is taken here, so -3 becomes 0.00001, not 3.
                if (r <= 0)
                {
                    r = 0.00001f;
                }
                _SceneNode.Scale = new Vector3(r, r, r);
            }
        }

		protected override void CreateKeyPoints()
		{
			base.CreateKeyPoints();
			// Adds the local origin, which is the sphere's center before the node transform.
			_KeyPoints.Add(Point3.Zero);
		}
	}
}
