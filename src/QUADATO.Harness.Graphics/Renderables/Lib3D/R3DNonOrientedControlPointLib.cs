/*
 * A non-oriented library control point that sends the same move, delete and undo notifications as
 * the library end point, through that class's static dispatcher. It tracks parent paths only. It
 * also defines ControlPointND, the per-node record that both library point classes use for their
 * path tables, including id renumbering. The record is fetched lazily from the scene node and,
 * after deserialization, rebuilt from the serialized parent paths.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	using QUADATO.Harness.Common;
	using QUADATO.Harness.Common.Persistence;
	using QUADATO.Harness.Core;
	using QUADATO.Harness.Graphics.Geometrics;
	using QUADATO.Harness.Graphics.Renderables.Common;
	using QUADATO.Harness.MathLib;
	using QUADATO.Harness.MathLib.Utils;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	[Serializable]
	[SerializedClass("r3_ncpl")]
	public class R3DNonOrientedControlPointLib : R3DNonOrientedControlPoint, ILibControlPoint
	{
		[Serialized("parentPaths")]
		protected Dictionary<string, bool> _parentPaths;

		[NonSerialized]
		private ControlPointND _nData;

		protected R3DNonOrientedControlPointLib() { }

		public R3DNonOrientedControlPointLib(Point3 center, float radius, IRenderableParams param) : base(center, radius, param)
		{
			// Only this constructor hides the tree node. The protected constructor leaves the
			// default setting.
			TreeNodeVisible = false;
        }

        /// <summary>
        /// Holds the oriented-path and parent-path tables. Both constructors replace null arguments
        /// with empty dictionaries, so neither table starts out null.
        /// </summary>
        [Serializable]
        [SerializedClass("r3_epl_nd")]
        public class ControlPointND : IRenumberable
        {
            [Serialized("orientedPaths")]
            protected Dictionary<string, R3DLeadingPath.ControlPathInfo> _orientedPaths;

            [Serialized("parentPaths")]
            protected Dictionary<string, bool> _parentPaths;

            public ControlPointND() : this(null, null) { }

            public ControlPointND(Dictionary<string, R3DLeadingPath.ControlPathInfo> orientedPaths, Dictionary<string, bool> parentPaths)
            {
                _orientedPaths = orientedPaths ?? new Dictionary<string, R3DLeadingPath.ControlPathInfo>();
                _parentPaths = parentPaths ?? new Dictionary<string, bool>();
            }

            public Dictionary<string, R3DLeadingPath.ControlPathInfo> OrientedPaths
            {
                get { return _orientedPaths; }
            }

            public Dictionary<string, bool> ParentPaths
            {
                get { return _parentPaths; }
            }

            public void ClearRemovedParentPathd()
            {
                // Builds a new dictionary rather than editing the old one. References obtained
                // earlier through ParentPaths therefore still see the old entries, including the
                // false ones.
                _parentPaths = _parentPaths.Where(pp => pp.Value).ToDictionary(pp => pp.Key, pp => true);
            }

            public void Renumber(Dictionary<string, string> hash)
            {
                // An oriented entry survives only when both its control path id and its end point
                // id are in hash. The entry is changed in place and keyed by its new path id, so
                // if two entries map to one id, the last one wins. Example: hash {P1→P7, E1→E9}
                // turns (P1, E1) into key P7 with end point E9, while an entry using P2 is
                // dropped.
                var orientedPaths = new Dictionary<string, R3DLeadingPath.ControlPathInfo>();
                if (OrientedPaths != null)
                {
                    foreach (var cpi in OrientedPaths.Values)
                    {
                        if (hash.ContainsKey(cpi.ControlPathID) && hash.ContainsKey(cpi.EndPointID))
                        {
                            cpi.ControlPathID = hash[cpi.ControlPathID];
                            cpi.EndPointID = hash[cpi.EndPointID];
                            orientedPaths[cpi.ControlPathID] = cpi;
                        }
                    }

                    // This empties the old dictionary object itself, so any other holder of that
                    // same instance sees it empty.
                    _orientedPaths.Clear();
                }

                _orientedPaths = orientedPaths;

                var parentPaths = new Dictionary<string, bool>();
                // Parent paths whose key is not in hash are dropped, and the true/false flag is
                // carried over to the new key.
                foreach (var pp in ParentPaths)
                {
                    if (hash.ContainsKey(pp.Key))
                        parentPaths[hash[pp.Key]] = pp.Value;
                }
                _parentPaths = parentPaths;
            }
        }

		private ControlPointND NodeData_CP
		{
			get
			{
				if (_nData == null)
				{
					_nData = _SceneNode.GetData<ControlPointND>(SceneNodeDataType.ControlPoint);

					if (_nData == null)
						this.NodeData_CP = new ControlPointND(null, new Dictionary<string, bool>());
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
				NotifyParentLeadPath(LibCPAction.MOVE);
            }
		}

		public override void BeforeDelete()
		{
			NotifyParentLeadPath(LibCPAction.DELETE);
			base.BeforeDelete();
		}

		public override void AfterDeleteUndo()
		{
			NotifyParentLeadPath(LibCPAction.DELETE_UNDO);
			base.AfterDeleteUndo();
		}

		public override void TransformBy(Matrix4 m)
		{
			base.TransformBy(m);
			NotifyParentLeadPath(LibCPAction.MOVE);
		}

		public void NotifyParentLeadPath(LibCPAction act)
		{
			R3DEndPointLib.NotifyParentLeadPath(ID, act, ParentPaths.Keys);
		}

		public float UpdateRadius()
		{
			float r = 0f;
			// Uses the same rule as the end point: the largest attached interpolated polycylinder
			// radius times RadiusRatio, or 0 if none applies.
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
			// This class does not serialize oriented paths, so the rebuilt record starts with an
			// empty oriented table.
			NodeData_CP = new ControlPointND(null, _parentPaths);
			NodeData_CP.ClearRemovedParentPathd();
		}

		public void Renumber(Dictionary<string, string> hash)
		{
			NodeData_CP.Renumber(hash);
		}

		protected override RENDERABLE_TYPE RenderableType
		{
			get { return RENDERABLE_TYPE.r3_ncpl; }
		}
	}
}
