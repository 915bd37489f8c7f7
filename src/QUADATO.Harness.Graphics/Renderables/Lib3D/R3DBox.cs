/*
 * Represents a box whose origin corner is the node translation, whose three edge lengths are the
 * node scale and whose rotation is the node orientation. The two-point constructors turn the
 * opposite corner into a size by expressing b - a in the box's rotated axes, and EndPoint maps the
 * size back the same way. AfterDeserialize replaces the scale from the serialized size list when
 * present. The geometry is a single BoxGeometry, and the key points are the eight corners of the
 * unit cube.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Extensions;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	/// <summary>
	/// Uzivatelske ovladani boxu je pres dva body
	/// </summary>
	[Serializable]
	[SerializedClass("r3_box")]
	public class R3DBox : R3DOrientedShell
	{
		[Serialized("origin")]
		protected Point3 _origin;
		[Serialized("zrot")]
		protected float _Zrotation;
		[Serialized("size")]
		protected ValueHolderList _size;

		#region constructor

		protected R3DBox()
			: base()
		{
			this.AddRemovedField("flags", typeof(byte), null, null);
		}

		public R3DBox(Point3 a, Point3 b, IRenderableParams param)
				: this(a, b, Vector3.Zero, param)
		{
		}

		/// <summary>
		/// Konstruktor boxu
		/// </summary>
		public R3DBox(Point3 a, Point3 b, Vector3 rotation, IRenderableParams param)
				: this(a, CalculateSize(a, b, rotation), rotation, param)
		{
		}

		public R3DBox(Point3 origin, Vector3 size, Vector3 rotation, IRenderableParams param)
				: this(origin, size, rotation, true, param)
		{
		}

		/// <summary>
		/// Every public constructor ends here, and Quality is added to the disabled actions.
		/// </summary>
		public R3DBox(Point3 origin, Vector3 size, Vector3 rotation, bool register, IRenderableParams param)
				: base(rotation, register, param)
		{
			_SceneNode.Scale = size;
			_SceneNode.Translation = origin;
			_disabledActions |= RenderableActionType.Quality;
		}
		#endregion constructor

		/// <summary>
		/// Metoda zavolana po deserializaci.
		/// </summary>
		public override void AfterDeserialize()
		{
			base.AfterDeserialize();
			// A serialized size list, when present, overrides the node scale, units included.
			if (_size != null)
				_SceneNode.Scale_V3 = (ValueHolderLightVector)_size;
		}

		#region protected properties

		protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_box;

		protected override IEnumerable<Geometry> CreateGeometries()
		{
			yield return new BoxGeometry();
		}

		#endregion protected properties

		#region public properties

		/// <summary>
		/// Rozmery kvadru
		/// </summary>
		[Editable(Name = "pgnSize", Description = "pgdSize",
			 Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH)]
		public ValueHolderList SizeBox_VH
		{
			get => (ValueHolderList)(_SceneNode.Scale_V3);
			set => _SceneNode.Scale_V3 = (ValueHolderLightVector)value;
		}

		/// <summary>
		/// Pocatecni bod diagonaly
		/// </summary>
		public Point3 StartPoint => _SceneNode.Translation;

		/// <summary>
		/// Koncovy bod diagonaly
		/// </summary>
		public Point3 EndPoint
		{
			// Origin plus the size vector turned by the orientation; with no rotation, origin
			// (1,1,1) and size (2,3,4) give (3,4,5).
			get => _SceneNode.Translation + Matrix4.FromRotation(_SceneNode.Orientation) * Size;
			// Only the scale changes, while the start corner and orientation stay fixed. A target
			// lying behind the origin along an axis yields a negative size component.
			set
			{
				// Prepocet zmensuji ,rotaci a offesetu na puvodni hodnoty
				Vector3 newSize = CalculateSize(StartPoint, value, _SceneNode.Orientation);
				_SceneNode.Scale = newSize;
			}
		}

		public Vector3 Size
		{
			get => _SceneNode.Scale;
			set => _SceneNode.Scale = value;
		}

		/// <summary>
		/// Override <see cref="R3DRenderable.ExportMeAsShell" />
		/// </summary>
		public override bool ExportMeAsShell => true;

		#endregion public properties

		#region public methods

		/// <summary>
		/// Builds nothing; the box's only geometry is the BoxGeometry yielded by CreateGeometries.
		/// </summary>
		protected override void CreateShell(float quality)
		{
		}

		/// <summary>
		/// The base key points are cleared and replaced with the eight corners of the local unit
		/// cube from (0,0,0) to (1,1,1), so the origin corner is one of them.
		/// </summary>
		protected override void CreateKeyPoints()
		{
			base.CreateKeyPoints();
			_KeyPoints.Clear();
			_KeyPoints.AddRange(new[] {
				new Point3(0, 0, 0), new Point3(0, 1, 0), new Point3(1, 0, 0), new Point3(1, 1, 0),
				new Point3(0, 0, 1), new Point3(0, 1, 1), new Point3(1, 0, 1), new Point3(1, 1, 1)
			});
		}

		#endregion  public methods

		/// <summary>
		/// Applies the inverse rotation to b - a. For example, a (0,0,0), b (2,3,4) and zero
		/// orientation give size (2,3,4); with a rotation, the diagonal is first turned back into
		/// the box's own axes.
		/// </summary>
		private static Vector3 CalculateSize(Point3 a, Point3 b, Vector3 orientation)
		{
			return (Vector3)(Matrix4.FromRotation(orientation).Inverse() * (b - a));
		}
	}
}
