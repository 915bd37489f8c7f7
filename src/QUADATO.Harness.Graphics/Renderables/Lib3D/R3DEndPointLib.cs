/*
 * An end point that records which leading paths it belongs to and tells those paths when it moves,
 * is deleted or has its deletion undone. Its path tables live in a ControlPointND record attached
 * to the scene node and are fetched lazily. The serialized fields are read only in
 * AfterDeserialize, where they rebuild that record. The radius comes from the attached
 * interpolated polycylinders. Validation refreshes the cylinder data of each oriented path and
 * marks the point dirty when anything changed.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	using QUADATO.Harness.Common;
	using QUADATO.Harness.Common.Persistence;
	using QUADATO.Harness.Core;
	using QUADATO.Harness.Graphics.Geometrics;
	using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
	using QUADATO.Harness.Graphics.Renderables.Common;
	using QUADATO.Harness.MathLib;
	using QUADATO.Harness.MathLib.Utils;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	[Serializable]
	[SerializedClass("r3_epl")]
	public class R3DEndPointLib : R3DEndPoint, ILibControlPoint
	{
		/// <summary>
		/// In this class these are read only in AfterDeserialize. At runtime the tables come from
		/// NodeData_CP instead.
		/// </summary>
		[Serialized("orientedPaths")]
		protected Dictionary<string, R3DLeadingPath.ControlPathInfo> _orientedPaths;

		[Serialized("parentPaths")]
		protected Dictionary<string, bool> _parentPaths;

		[NonSerialized]
		private R3DNonOrientedControlPointLib.ControlPointND _nData;

		protected R3DEndPointLib() { }

		public R3DEndPointLib(Point3 center, float radius, IRenderableParams param) : base(center, radius, param) { }

		public Dictionary<string, R3DLeadingPath.ControlPathInfo> OrientedPaths
		{
			get { return NodeData_CP.OrientedPaths; }
		}

		public IEnumerable<KeyValuePair<string, R3DLeadingPath.ControlPathInfo>> OrientedPathsValid
		{
			// Keeps entries whose control path id appears in ParentPaths with the value true. A
			// path that is missing from ParentPaths, or marked false, is left out.
			get { return OrientedPaths.Where(op => ParentPaths.ContainsKey(op.Value.ControlPathID) && ParentPaths[op.Value.ControlPathID]); }
		}

		private R3DNonOrientedControlPointLib.ControlPointND NodeData_CP
		{
			// If the node holds no record, an empty one is created and stored on the node through
			// the setter, so later reads share that instance.
			get
			{
				if (_nData == null)
				{
					_nData = _SceneNode.GetData<R3DNonOrientedControlPointLib.ControlPointND>(SceneNodeDataType.ControlPoint);

					if (_nData == null)
						this.NodeData_CP = new R3DNonOrientedControlPointLib.ControlPointND();
				}
				return _nData;
			}
			set
			{
				_nData = value;
				_SceneNode.SetData(_nData, SceneNodeDataType.ControlPoint);
			}
		}

		public Dictionary<string, bool> ParentPaths
		{
			get { return NodeData_CP.ParentPaths; }
		}

		public override Vector3 Translation
		{
			get { return base.Translation; }
			set
			{
				base.Translation = value;
				// The leading paths are told about the move only after the base translation has
				// been applied.
				this.NotifyParentLeadPath(LibCPAction.MOVE);
			}
		}

		public override void BeforeDelete()
		{
			this.NotifyParentLeadPath(LibCPAction.DELETE);
			base.BeforeDelete();
		}

		public override void AfterDeleteUndo()
		{
			this.NotifyParentLeadPath(LibCPAction.DELETE_UNDO);
			base.AfterDeleteUndo();
		}

		public override void TransformBy(Matrix4 m)
		{
			base.TransformBy(m);
			this.NotifyParentLeadPath(LibCPAction.MOVE);
		}

		public void NotifyParentLeadPath(LibCPAction act)
		{
			// All parent path keys are passed, including entries marked false. Ids that do not
			// resolve to a leading path are skipped by the static overload.
			NotifyParentLeadPath(ID, act, ParentPaths.Keys);
		}

		public float UpdateRadius()
		{
			// Takes the largest attached radius times RadiusRatio. Example: paths A (true, radius
			// 2) and B (true, radius 3) with a RadiusRatio of 1.5 give 4.5. If no entry is true,
			// or none resolves to an interpolated polycylinder, the radius becomes 0.
			float r = 0f;
			foreach (KeyValuePair<string, bool> pp in ParentPaths)
				if (pp.Value)
				{
					R3DPolycylinderInterpolated pci = RenderableConfig.Find(pp.Key) as R3DPolycylinderInterpolated;
					if (pci != null)
						r = MathUtils.Max(r, pci.Radius * RadiusRatio);
				}
			Radius = r;
			return r;
		}

		public bool CanDetach()
		{
			// Returns true when the table is empty or every entry is false.
			foreach (bool pp in ParentPaths.Values)
				if (pp)
					return false;
			return true;
		}

		private bool CanCallParent(string leadID)
		{
			R3DPolycylinderBendChecking p = RenderableConfig.Find(leadID) as R3DPolycylinderBendChecking;
			return p != null && p.Attached;
		}

		public override void AfterDeserialize()
		{
			base.AfterDeserialize();
			// Null tables become empty ones, and the result replaces whatever record the node
			// held. Removing the false entries afterwards leaves only parent paths marked true.
			NodeData_CP = new R3DNonOrientedControlPointLib.ControlPointND(_orientedPaths, _parentPaths);
			NodeData_CP.ClearRemovedParentPathd();
		}

		private bool ActualizePathInfos()
		{
			bool retVal = false;
			foreach (var orPath in OrientedPaths.Keys)
				retVal |= ActualizePathInfo(orPath);
			return retVal;
		}

		private bool ActualizePathInfo(string pathID)
		{
			if (!OrientedPaths.ContainsKey(pathID))
				return false;
			return OrientedPaths[pathID].UpdateCylinderProps();
		}

		public bool ActualizePathInfo_ProcessDirty(string pathID)
		{
			if (!ActualizePathInfo(pathID))
				return false;
			Dirty = true;
			return true;
		}

		public string FindCommonLeadingPath(R3DEndPointLib opositePoint)
		{
			return FindCommonLeadingPath(this, opositePoint);
		}

		public void Renumber(Dictionary<string, string> hash)
		{
			NodeData_CP.Renumber(hash);
		}

		public bool ValidateData()
		{
			var retVal = ActualizePathInfos();
			// A change sets the dirty flag, but a dirty flag that is already set is never cleared
			// here.
			Dirty |= retVal;
			return retVal;
		}

		public static void NotifyParentLeadPath(string sender, LibCPAction act, IEnumerable<string> paths)
		{
			// The keys are copied first, so a handler that changes the source collection cannot
			// break the loop. Actions other than the three handled cases are ignored.
			foreach (var path in new List<string>(paths))
			{
				R3DLeadingPath lp = RenderableConfig.Find(path) as R3DLeadingPath;
				if (lp == null)
					continue;

				switch (act)
				{
					case LibCPAction.MOVE:
						lp.OnCPMove(sender);
						break;
					case LibCPAction.DELETE:
						lp.OnCPDelete(sender);
						break;
					case LibCPAction.DELETE_UNDO:
						lp.OnCPDeleteUndo(sender);
						break;
				}
			}
		}

		public static string FindCommonLeadingPath(R3DEndPointLib ep1, R3DEndPointLib ep2)
		{
			// Compares the control path ids inside the entries, not the dictionary keys.
			var v1 = ep1.OrientedPaths.Values.Select(cpi => cpi.ControlPathID);
			var v2 = ep2.OrientedPaths.Values.Select(cpi => cpi.ControlPathID);

			// Intersect yields in ep1's order, so the first shared id is returned. If there is
			// none, the result is an empty string.
			foreach (var path in v1.Intersect(v2))
				return path;

			return string.Empty;
		}

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_epl; }
        }
    }
}
