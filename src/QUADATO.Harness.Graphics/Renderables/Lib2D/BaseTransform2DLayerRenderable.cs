/*
 * Keeps a 2D renderable's layer and a list of grip points (relative positions plus options), and
 * mirrors those grips into a group of grip renderables that follows this object's transform. Every
 * transform setter and TransformX override runs the base logic first and then calls
 * MoveGripPoints, which copies Transform onto the grip group once that group is attached to a
 * parent. AfterCreate resets the grip list through CreateGripPoints, and ShowGripPoints later
 * builds or refreshes the grip renderables and attaches the group. Undo support works in pairs:
 * the AddTo methods record the current values under FullPath plus a suffix letter, and the
 * matching Fill methods later set the new values on those entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
	/// <summary>
	/// Basisklasse für alle renderbaren Objekte im 2D, die eine Ebene besitzen.
	/// </summary>
	public abstract class BaseTransform2DLayerRenderable : BaseTransformRenderable_NI, IGrippable, IStorePositionInfo
	{
		/// <summary>
		/// Not persisted; set to false only by the parameterless constructor, and read through
		/// ManageChildrenZOrder.
		/// </summary>
		[NonSerialized]
		protected bool _childrenZOrder;

		/// <summary>
		/// Persisted under the key "layer", unlike the grip data below.
		/// </summary>
		[Serialized("layer")]
		protected int _layer;
		public bool ManageChildrenZOrder { get { return _childrenZOrder; } }

		/// <summary>
		/// Ebene dieses Renderables.
		/// </summary>
		public int Layer
		{
			get { return _layer; }
			// Also pushes the value to direct children that are BaseTransform2DVHSyncRenderable;
			// other children and deeper descendants keep their own layer.
			set
			{
				_layer = value;
				foreach (IRenderable r in Children)
					if (r is BaseTransform2DVHSyncRenderable)
						((BaseTransform2DVHSyncRenderable)r).Layer = value;
			}
		}

		/// <summary>
		/// Not persisted, so grips are rebuilt through CreateGripPoints from AfterCreate instead of
		/// being restored.
		/// </summary>
		[NonSerialized]
		protected GripsInfo _GripPoints = new GripsInfo();

		/// <summary>
		/// stellt alle Kontrollpunkte in Form einer Point3List zur Verfügung um das persistieren über persistence.saveToString() zu ermöglichen
		/// </summary>
		/// <returns></returns>
		public virtual Point3List ControlPoints
		{
			// Index 0 holds the translation, index 1 the rotation and index 2 the scale, which is
			// the layout the setter reads back.
			get
			{
				Point3List pPTList = new Point3List();
				pPTList.Add(_pTransform.Translation.ToPoint3());
				pPTList.Add(_pTransform.Rotation.ToPoint3());
				pPTList.Add(_pTransform.Scale.ToPoint3());
				return pPTList;
			}
			// Expects at least three points and combines them as translation times rotation times
			// scale.
			set
			{
				// die Reihenfolge muss natürlich der aus dem Getter gleichen, deswegen ist das unabhängig von der konkreten Instanzierung
				MathLib.Matrix4 mat = MathLib.Matrix4.FromTranslation(value[0].ToVector3()) * MathLib.Matrix4.FromRotation(value[1].ToVector3()) * MathLib.Matrix4.FromScale(value[2].ToVector3());
				// in unserem Fall ist aber nur die Matrix4 erforderlich und der rest wird automatisch versorgt
				_pTransform.Matrix = mat;
			}
		}

		/// <summary>
		/// Konstruktor; kann einer Liste übergeben werden.
		/// </summary>
		protected BaseTransform2DLayerRenderable()
		{
			_childrenZOrder = false;
		}

		/// <summary>
		/// Konstruktor; kann einer Liste übergeben werden.
		/// </summary>
		protected BaseTransform2DLayerRenderable(long refkey) : base(refkey)
		{
		}


		/// <summary>
		/// The grip group is updated after the base setter so it receives the new Transform rather
		/// than the old one.
		/// </summary>
		public override MathLib.Matrix4Transform Transform
		{
			get
			{
				return base.Transform;
			}
			set
			{
				base.Transform = value;
				MoveGripPoints();
			}
		}

		#region Transforme auf den direkten Kindern, deren Transform Einfluss auf die eigene Geometrie hat

		#region Getter und Setter

		/// <summary>
		/// Each setter and TransformX override in these regions follows the same pattern: base
		/// first, then MoveGripPoints, so the grips stay aligned with the geometry.
		/// </summary>
		public override MathLib.Vector3 Translation
		{
			get
			{
				return base.Translation;
			}
			set
			{
				base.Translation = value;
				MoveGripPoints();
			}
		}

		public override MathLib.Vector3 Rotation
		{
			get
			{
				return base.Rotation;
			}
			set
			{
				base.Rotation = value;
				MoveGripPoints();
			}
		}

		public override MathLib.Vector3 Scale
		{
			get
			{
				return base.Scale;
			}
			set
			{
				base.Scale = value;
				MoveGripPoints();
			}
		}

		#endregion Getter und Setter

		#region Setter

		public override RotationAroundCenter RotationAroundCenter
		{
			set
			{
				base.RotationAroundCenter = value;
				MoveGripPoints();
			}
		}

		public override ScaleAroundCenter ScaleAroundCenter
		{
			set
			{
				base.ScaleAroundCenter = value;
				MoveGripPoints();
			}
		}

		#endregion Setter

		#region bestehende TransformX Methoden überschrieben

		public override void TranslateBy(MathLib.Vector3 t)
		{
			base.TranslateBy(t);
			MoveGripPoints();
		}

		public override void RotateBy(MathLib.Vector3 r, MathLib.Point3 c)
		{
			base.RotateBy(r, c);
			MoveGripPoints();
		}

		public override void ScaleBy(MathLib.Vector3 s, MathLib.Point3 c)
		{
			base.ScaleBy(s, c);
			MoveGripPoints();
		}

		public override void TransformBy(MathLib.Matrix4 m)
		{
			base.TransformBy(m);
			MoveGripPoints();
		}

		#endregion bestehende TransformX Methoden überschrieben

		#endregion Transforme auf den direkten Kindern, deren Transform Einfluss auf die eigene Geometrie hat

		[UvcProperty("uvcVisible"), Editable(Name = "pgnVisible", Description = "pgnVisible", Category = "pgcAppearance")]
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			// The grip group and each of its grip renderables take the same visibility as this
			// object.
			set
			{
				base.Visible = value;
				if (_GripPoints.GripGroup != null)
				{
					_GripPoints.GripGroup.Visible = value;
					foreach (IRenderable gr2D in _GripPoints.GripGroup.Children)
					{
						gr2D.Visible = value;
					}
				}
			}
		}

		/// <summary>
		/// Read-only view of _RenderPriority; ShowProperty only lists it while RedPillMod.IsActive.
		/// </summary>
		[Editable(Name = "pgnZOrder", Description = "pgdZOrder", Category = "pgcSystem")]
		public int ZOrder
		{
			get { return _RenderPriority; }
		}

		public override bool ShowProperty(string name)
		{
			if (name == "ZOrder")
				return RedPillMod.IsActive;

			return base.ShowProperty(name);
		}

		protected override void AfterCreate()
		{
			base.AfterCreate();
			CreateGripPoints();
		}
		#region 2D

		/// <summary>
		/// Unlike the Layer setter, this does not pass the layer on to children; the priority goes
		/// through the RenderPriority property.
		/// </summary>
		public void SetLayer(int newLayer, int newRenderPriority)
		{
			_layer = newLayer;
			RenderPriority = newRenderPriority;
		}

		#endregion 2D

		/// <summary>
		/// If the stored grip count differs from the group's child count, every grip renderable is
		/// rebuilt and named by its index; for example, 4 stored grips and 3 children give a
		/// rebuild named "0" to "3". Otherwise the existing grips are updated in place with
		/// position and option by index. The group is added to parentNode only while it has no
		/// parent, so repeated calls do not attach it twice.
		/// </summary>
		public void ShowGripPoints(IRenderable parentNode)
		{
			if (_GripPoints != null && _GripPoints.Count > 0)
			{
				if (_GripPoints.Count != _GripPoints.GripGroup.ChildCount)
				{
					// Wenn die Anzahl unterschiedlich zum bisherigen ist, dann neu aufbauen wegen Overhead beim Hinzufügen von Child
					_GripPoints.GripGroup.ClearChildren();
					for (int i = 0; i < _GripPoints.Count; i++)
					{
						R2DGripPoint newGrip = new R2DGripPoint(this, _GripPoints.GripsPositions[i], _GripPoints.GripsOptions[i], i);
						newGrip.Name = i.ToString();
						_GripPoints.GripGroup.Visible = newGrip.Visible = Visible;
						_GripPoints.GripGroup.Add(newGrip);
					}
				}
				else
				{
					int nGr = 0;
					foreach (R2DGripPoint gr in _GripPoints.GripGroup.Children)
					{
						gr.Center = _GripPoints.GripsPositions[nGr];
						gr.Options = _GripPoints.GripsOptions[nGr];
						nGr++;
					}
				}

				if (_GripPoints.GripGroup.Parent == null)
				{
					parentNode.Add(_GripPoints.GripGroup);
				}

				if (Transform.IsValid())
				{
					_GripPoints.GripGroup.Transform = Transform;
				}
			}
		}

		/// <summary>
		/// Empties both the stored grips and the group's children, but the group stays attached to
		/// its current parent.
		/// </summary>
		public void ClearGripPoints(IRenderable parentNode)
		{
			_GripPoints.Clear();
			_GripPoints.GripGroup.ClearChildren();
		}

		/// <summary>
		/// Targets the first grip, by child order, that has the given option.
		/// </summary>
		protected void ModifyPointUI(Core.Grip2DOption gripOption, MathLib.Point3 newLocation)
		{
			// nur für die Default setzen...
			ModifyPointUI(gripOption, 0, newLocation);
		}

		/// <summary>
		/// The index counts only grips with a matching option. With options A, B, A, asking for
		/// option A at index 1 selects the third child. An index outside that filtered list does
		/// nothing. The transform is reset before ModifyPoint runs.
		/// </summary>
		protected void ModifyPointUI(Core.Grip2DOption gripOption, int gripIndex, MathLib.Point3 newLocation)
		{
			List<R2DGripPoint> rGrips = _GripPoints.GetRGrips(gripOption);
			if (rGrips != null && rGrips.Count > 0 && gripIndex < rGrips.Count)
			{
				RepositionPoints();
				// und anwenden des Wertes
				ModifyPoint(rGrips[gripIndex], newLocation);
			}
		}

		/// <summary>
		/// The base version only requests a geometry update; overrides are expected to use the grip
		/// and location.
		/// </summary>
		public virtual void ModifyPoint(R2DGripPoint RGrip, MathLib.Point3 WLocation)
		{
			// BaseTransform2DLayerRenderable wird von BaseTransformRenderable_NI geerbt, da muss manage erst gar nicht prüfen
			_TryUpdate(Common.RenderableUpdateType.Geometry);
		}

		/// <summary>
		/// Resets this object's transform, and the grip group's Position as well if the group is
		/// attached.
		/// </summary>
		public virtual void RepositionPoints()
		{
			_pTransform.Reset();
			if (_GripPoints.GripGroup != null && _GripPoints.GripGroup.Parent != null)
			{
				_GripPoints.GripGroup.Position.Reset();
			}
		}

		/// <summary>
		/// Called from AfterCreate; the base version only empties the stored positions and options.
		/// </summary>
		protected virtual void CreateGripPoints()
		{
			_GripPoints.Clear();
		}

		/// <summary>
		/// Until ShowGripPoints has attached the group, transform changes are not mirrored;
		/// ShowGripPoints copies Transform itself when it attaches the group.
		/// </summary>
		protected void MoveGripPoints()
		{
			// nur bewegen wenn schon im Baum untergebracht, ist eine adhoc Lösung
			if (_GripPoints.GripGroup != null && _GripPoints.GripGroup.Parent != null)
			{
				_GripPoints.GripGroup.Transform = Transform;
			}
		}

		/// <summary>
		/// Only the positions are refreshed, and only when the stored count equals the child count;
		/// a count mismatch needs ShowGripPoints to rebuild.
		/// </summary>
		protected void UpdateGripPoints()
		{
			if (_GripPoints.GripGroup != null && _GripPoints.GripGroup.Parent != null)
			{
				// die Transformation wird vom Parent aber auz nach Position übermittelt
				_GripPoints.GripGroup.Transform = Transform;
				if (_GripPoints.Count > 0 && _GripPoints.Count == _GripPoints.GripGroup.ChildCount)
				{
					int nGr = 0;
					foreach (R2DGripPoint gr in _GripPoints.GripGroup.Children)
					{
						// The comparison within an epsilon avoids resetting centers that have not
						// really moved.
						if (!gr.Center.EqualsWithEps(_GripPoints.GripsPositions[nGr]))
							gr.Center = _GripPoints.GripsPositions[nGr];
						nGr++;
					}
				}
			}
		}

		/// <summary>
		/// Verwaltet die Positionen und Optionen der Griffe sowie die Gruppe, die die Griff-Renderables aufnimmt.
		/// </summary>
		protected class GripsInfo
		{
			/// <summary>
			/// Positions and options are parallel lists, so index i in one belongs to index i in
			/// the other. The group is created once and is never replaced, and Clear leaves it
			/// untouched.
			/// </summary>
			private EmptyTransformRenderable _gripgroup;
			private List<MathLib.Point3> _grippts;
			private List<int> _gripopts; //ist enum Status in Grip, da die Datenbank aber nums nicht unterstützt, müssen wir auf int ausweichen

			public EmptyTransformRenderable GripGroup
			{
				get { return _gripgroup; }
			}

			public List<MathLib.Point3> GripsPositions
			{
				get { return _grippts; }
			}

			public List<Grip2DOption> GripsOptions
			{
				// Builds a new list on each call, so changing the returned list does not change
				// the stored options.
				get { return _gripopts.Select(item => (Grip2DOption)item).ToList(); }
			}

			public int Count
			{
				get { return _grippts.Count; }
			}

			public GripsInfo()
			{
				_gripgroup = new EmptyTransformRenderable();
				_grippts = new List<MathLib.Point3>();
				_gripopts = new List<int>();
			}

			public void Add(MathLib.Point3 relativePosition, Core.Grip2DOption options)
			{
				_grippts.Add(relativePosition);
				_gripopts.Add((int)options);
			}

			public void Add(MathLib.Point3 relativePosition, int options)
			{
				_grippts.Add(relativePosition);
				_gripopts.Add(options);
			}

			public void Clear()
			{
				_grippts.Clear();
				_gripopts.Clear();
			}

			/// <summary>
			/// Returns a new list in child order, which is empty when nothing matches; children
			/// that are not R2DGripPoint are skipped.
			/// </summary>
			public List<R2DGripPoint> GetRGrips(Core.Grip2DOption Options)
			{
				List<R2DGripPoint> Rgrips = new List<R2DGripPoint>();
				foreach (IRenderable irenderable in _gripgroup.Children)
				{
					R2DGripPoint r2dgrip = irenderable as R2DGripPoint;
					if (r2dgrip != null && Options == r2dgrip.Options)
						Rgrips.Add(r2dgrip);
				}
				return Rgrips;
			}
		}



		/// <summary>
		/// Keys are FullPath followed by "T", "R" or "S"; for a FullPath of "P" that gives "PT",
		/// "PR" and "PS". Each entry stores the current value as the old value and a zero vector as
		/// the new value until FillTransformUndoList runs. If a key already exists, the existing
		/// entry is kept and an assertion is raised.
		/// </summary>
		public virtual void AddToTransformUndoList(Dictionary<string, ChangedItem> changeItems)
		{
			if (changeItems.ContainsKey(FullPath + "T") == false)
			{
				changeItems.Add(FullPath + "T", new ChangedItem(this, "Translation", Translation, new MathLib.Vector3(),false));
			}
			else
			{
				RedPillMod.Assert(false, "alex.berger", string.Format("BaseTransform2DLayerRenderable.AddToTransformUndoList key {0} already exists", FullPath + "T"),true);
			}
			if (changeItems.ContainsKey(FullPath + "R") == false)
			{
				changeItems.Add(FullPath + "R", new ChangedItem(this, "Rotation", Rotation, new MathLib.Vector3(),false));
			}
			else
			{
				RedPillMod.Assert(false, "alex.berger", string.Format("BaseTransform2DLayerRenderable.AddToTransformUndoList key {0} already exists", FullPath + "R"),true);
			}
			if (changeItems.ContainsKey(FullPath + "S") == false)
			{
				changeItems.Add(FullPath + "S", new ChangedItem(this, "Scale", Scale, new MathLib.Vector3(),false));
			}
			else
			{
				RedPillMod.Assert(false, "alex.berger", string.Format("BaseTransform2DLayerRenderable.AddToTransformUndoList key {0} already exists", FullPath + "S"),true);
			}
		}

		/// <summary>
		/// Sets the current values as the new values; keys that were never added are skipped
		/// silently.
		/// </summary>
		public virtual void FillTransformUndoList(Dictionary<string, ChangedItem> changeItems)
		{
			if (changeItems.ContainsKey(FullPath + "T"))
			{
				changeItems[FullPath + "T"].NewValue = Translation;
			}

			if (changeItems.ContainsKey(FullPath + "R"))
			{
				changeItems[FullPath + "R"].NewValue = Rotation;
			}

			if (changeItems.ContainsKey(FullPath + "S"))
			{
				changeItems[FullPath + "S"].NewValue = Scale;
			}
		}

		/// <summary>
		/// Stores a snapshot of ControlPoints under FullPath plus "M", with an empty list as the
		/// new value until FillModifyUndoList runs.
		/// </summary>
		public virtual void AddToModifyUndoList(Dictionary<string, ChangedItem> changeItems)
		{
			if (changeItems.ContainsKey(FullPath+"M") == false)
			{
				changeItems.Add(FullPath + "M", new ChangedItem(this, "ControlPoints", ControlPoints, new MathLib.Lists.Point3List(),false));
			}
			else
			{
				RedPillMod.Assert(false, "alex.berger", string.Format("BaseTransform2DLayerRenderable.AddToModifyUndoList key {0} already exists", FullPath + "M"),true);
			}
		}

		/// <summary>
		/// Sets the current ControlPoints as the new value, if AddToModifyUndoList created the
		/// entry.
		/// </summary>
		public virtual void FillModifyUndoList(Dictionary<string, ChangedItem> changeItems)
		{
			if (changeItems.ContainsKey(FullPath + "M"))
			{
				changeItems[FullPath + "M"].NewValue = ControlPoints;
			}
		}
	}
}
