/*
 * Represents a rectangular plane whose state lives entirely in the scene node: the translation is
 * the center, X and Y scale are width and height, and the orientation is the rotation. The
 * constructors and the ChangeParameters overloads all write those node values, either directly or
 * by deriving them from four corner points through FromPoints. Widths and heights are clamped to
 * at least 1e-05 on most paths. Derived classes supply the geometry through CreatePlaneGeometry.
 * AfterDeserialize rebuilds the node from the serialized size and center, and the corners come
 * from the unit square PointDefinition.
 */
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	/// <summary>
	/// Abstraktní implementace roviny
	/// </summary>
	public abstract class R3DBasePlane : R3DBaseTransformRenderable, IPlanar
	{
		[Serialized("normal")]
		protected Vector3 _planeNormal;
		/// <summary>
		/// Serialized center; AfterDeserialize copies it to the node translation only when
		/// _width_VH is present.
		/// </summary>
		[Serialized("center")]
		protected Point3 _planeCenter;
		/// <summary>
		/// Serialized width holder; together with _height_VH it becomes the node scale, with units
		/// kept, after deserialization.
		/// </summary>
		[Serialized("width_vh")]
		protected ValueHolder _width_VH;
		[Serialized("height_vh")]
		protected ValueHolder _height_VH;
		[Serialized("dorotace")]
		protected float _dorotace;

		/// <summary>
		/// Each concrete plane supplies this, and CreateGeometries yields its result as the plane's
		/// single geometry.
		/// </summary>
		protected abstract Geometry CreatePlaneGeometry();

		#region constructor

		/// <summary>
		/// Sets no geometry parameters; it only declares the removed fields.
		/// </summary>
		protected R3DBasePlane() : base()
		{
			InitializeRemovedFields();
		}

		protected R3DBasePlane(Point3 p1, Point3 p2, Point3 p3,
												Point3 p4, bool register, IRenderableParams param)
			: base(param)
		{
			// Registration runs before the corner points are converted, so the node values are
			// written after Register.
			if (register)
				Register();
			ChangeParameters(p1, p2, p3, p4);
			InitializeRemovedFields();
		}

		/// <summary>
		/// Unlike the ChangeParameters overloads, this sets the Z scale to 1 rather than 0.
		/// </summary>
		protected R3DBasePlane(Point3 planeCenter, float width, float height,
												Vector3 rotation, bool register, IRenderableParams param)
			: base(param)
		{
			// je to plane ne polygon
			if (width < 1e-05f)
				width = 1e-05f;
			// Both sizes are clamped so a zero or negative value still gives a non-degenerate
			// scale; for example, a width of -3 becomes 1e-05.
			if (height < 1e-05f)
				height = 1e-05f;

			_SceneNode.Scale = new Vector3(width, height, 1f);
			_SceneNode.Translation = planeCenter;
			_SceneNode.Orientation = rotation;
			if (register)
				Register();

			InitializeRemovedFields();
		}

		/// <summary>
		/// Declares nolod, redreatio and optimize with their types through AddRemovedField; every
		/// constructor here calls it last.
		/// </summary>
		void InitializeRemovedFields()
		{
			this.AddRemovedField("nolod", typeof(int), null, null);
			this.AddRemovedField("redreatio", typeof(float), null, null);
			this.AddRemovedField("optimize", typeof(bool), null, null);
		}

		#endregion constructor

		/// <summary>
		/// Metoda zavolana po deserializaci.
		/// </summary>
		public override void AfterDeserialize()
		{
			base.AfterDeserialize();
			// The base restores first, then the node is overwritten only when a width holder was
			// serialized. _height_VH is read without its own null check, so the two are expected
			// together. Each size is floored at 1e-05, and Z scale is 0.
			if (_width_VH != null)
			{
				float width = MathUtils.Max((float)_width_VH.NumVal, 1e-05f);
				float height = MathUtils.Max((float)_height_VH.NumVal, 1e-05f);
				_SceneNode.Scale_V3 = new ValueHolderLightVector(width, height, 0, _width_VH.UNIT, _height_VH.UNIT, 0);
				_SceneNode.Translation = _planeCenter;
			}
			// Runs the Color setter with the restored _Color after scale and translation are in
			// place.
			Color = _Color;
		}

		#region protected properties

		/// <summary>
		/// Override abstraktní properties fce <see cref="R3DRenderable.TypeOfRenderable" />
		/// </summary>
		protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_plane;

		/// <summary>
		/// Override metody <see cref="R3DRenderable.CreateGeometries" /> vracejici
		/// geometrii roviny
		/// </summary>
		protected override IEnumerable<Geometry> CreateGeometries()
		{
			yield return CreatePlaneGeometry();
		}

		#endregion protected properties

		#region public properties

		/// <summary>
		/// Sirka plosky
		/// </summary>
		[Editable(Name = "pgnWidth", Description = "pgdWidth",
			 Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH)]
		public ValueHolder Width_VH
		{
			get => _SceneNode.Scale_V3.X;
			set
			{
				// The incoming holder is changed in place, so values at or below 1e-05 become
				// 1e-05. Only the X component of the node scale is then replaced, and Y and Z are
				// kept.
				value.NumVal = value.NumVal > 1e-05f ? value.NumVal : 1e-05f;
				var vLight = (ValueHolderLight)value;
				_SceneNode.Scale_V3 = new ValueHolderLightVector(vLight, _SceneNode.Scale_V3.Y, _SceneNode.Scale_V3.Z);
			}
		}

		/// <summary>
		/// Vyska plosky
		/// </summary>
		[Editable(Name = "pgnHeight", Description = "pgdHeight",
			 Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH)]
		public ValueHolder Height_VH
		{
			get => _SceneNode.Scale_V3.Y;
			set
			{
				// Same clamping as Width_VH, replacing only the Y component.
				value.NumVal = value.NumVal > 1e-05f ? value.NumVal : 1e-05f;
				var vLight = (ValueHolderLight)value;
				_SceneNode.Scale_V3 = new ValueHolderLightVector(_SceneNode.Scale_V3.X, vLight, _SceneNode.Scale_V3.Z);
			}
		}

		/// <summary>
		/// Vektor strany roviny
		/// </summary>
		public Vector3 SideVectorY => Transform.Matrix * Vector3.UnitY;

		/// <summary>
		/// Vektor dalsi odvesny roviny
		/// </summary>
		public Vector3 SideVectorX => Transform.Matrix * Vector3.UnitX;

		/// <summary>
		/// Normala roviny
		/// </summary>
		public Vector3 PlaneNormal
		{
			get
			{
				// The normal is the local +Z axis turned by the node orientation alone, so scale
				// and translation do not affect it.
				var rot = _SceneNode.Orientation;
				return (Matrix4.FromRotation(rot)
								* Vector3.UnitZ);
			}
		}

		/// <summary>
		/// Stred roviny
		/// </summary>
		public Point3 PlaneCenter => _SceneNode.Translation;

		/// <summary>
		/// Appends the four corners of PointDefinition after the base key points, in local
		/// coordinates, unlike Points, which transforms them.
		/// </summary>
		protected override void CreateKeyPoints()
		{
			base.CreateKeyPoints();
			_KeyPoints.AddRange(PointDefinition);
		}
		#endregion public properties

		#region public methods

		/// <summary>
		/// Nastavi stred, rozmery a natoceni roviny
		/// </summary>
		public void ChangeParameters(Point3 center, float width, float height, Vector3 rotation)
		{
			// Sizes are clamped before the orientation, scale (Z set to 0) and translation are
			// written.
			if (width < 1e-05f)
				width = 1e-05f;
			if (height < 1e-05f)
				height = 1e-05f;

			_SceneNode.Orientation = rotation;
			_SceneNode.Scale = new Vector3(width, height, 0);
			_SceneNode.Translation = center;
		}

		/// <summary>
		/// Sets a square size with no clamping and a Z scale of 0; orientation and center are left
		/// as they are.
		/// </summary>
		public void ChangeParameters(float size)
		{
			_SceneNode.Scale = new Vector3(size, size, 0);
		}

		/// <summary>
		/// Prepocte parametry roviny na zaklade zmeny v listu bodu
		/// </summary>
		public void ChangeParameters(Point3List points)
		{
			// Fewer than four points leave the plane unchanged; with more than four, only the
			// first four are used.
			if (points.Count > 3)
				ChangeParameters(points[0], points[1], points[2], points[3]);
		}

		/// <summary>
		/// Vypocte center,vyrotovani a rozmery plochy pro zadane 4 body ordinovane
		/// </summary>
		public void ChangeParameters(Point3 p1, Point3 p2, Point3 p3, Point3 p4)
		{
			// FromPoints derives center, size and rotation, and the other overload then clamps the
			// sizes and writes them to the node.
			FromPoints(p1, p2, p3, p4, out Point3 center, out float width, out float height, out Vector3 rotation);
			ChangeParameters(center, width, height, rotation);
		}

		/// <summary>
		/// The points go in order around the rectangle with p2 as the shared corner. Width is the
		/// distance from p2 to p3, height is the distance from p2 to p1, and p4 only affects the
		/// center, which is the mean of all four. For p1 (0,2,0), p2 (0,0,0), p3 (4,0,0) and p4
		/// (4,2,0), this gives center (2,1,0), width 4 and height 2. The rotation is built from the
		/// X and Y unit axes and the two sides.
		/// </summary>
		internal static void FromPoints(Point3 p1, Point3 p2, Point3 p3, Point3 p4, out Point3 center, out float width, out float height, out Vector3 fullRotace)
		{
			center = 0.25f * (p1 + p2 + p3 + p4);
			var side1 = new Vector3(p2, p3);
			var side2 = new Vector3(p2, p1);
			width = side1.Length;
			height = side2.Length;
			fullRotace = Matrix4.FromRotation(Vector3.UnitX, Vector3.UnitY, side1, side2).Rotation;
		}

		/// <summary>
		/// Zjisti,zda je plocha definovana ctyrmi platnymy parametri
		/// </summary>
		public static bool ArePointsValid(Point3 p1, Point3 p2, Point3 p3, Point3 p4)
		{
			// All four points must pass IsValid, and all six pairs are compared with
			// Math3D.PointEqual. Coplanarity and right angles are not tested.
			return p1.IsValid() && p2.IsValid() && p3.IsValid()
				&& p4.IsValid()
				&& !Math3D.PointEqual(p1, p2) && !Math3D.PointEqual(p1, p3) && !Math3D.PointEqual(p1, p4)
				&& !Math3D.PointEqual(p2, p3) && !Math3D.PointEqual(p2, p4)
				&& !Math3D.PointEqual(p3, p4);
		}

		/// <summary>
		/// Corners of a unit square centered on the origin in the Z=0 plane, counter-clockwise seen
		/// from +Z, starting at (+0.5,+0.5).
		/// </summary>
		public static Point3[] PointDefinition = new[] { new Point3(0.5f, 0.5f, 0), new Point3(-0.5f, 0.5f, 0),
																										 new Point3(-0.5f, -0.5f, 0), new Point3(0.5f, -0.5f, 0) };

	public Point3[] Points
	{
		get
		{
			// Maps each corner through the full node matrix in PointDefinition order and returns a
			// new array on every call.
			return PointDefinition.Select(p => _SceneNode.Matrix * p).ToArray();
		}
	}
	#endregion public methods
}
}
