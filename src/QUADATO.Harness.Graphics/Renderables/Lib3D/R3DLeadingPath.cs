/*
 * Keeps a polycylinder path in step with library control points that are referenced by ID rather
 * than owned by value. LeadingpathND maps each control point ID to its zero-based position, and
 * the ID is resolved through RenderableConfig whenever a position or object is needed. The OnCP*
 * handlers react to moves, deletions and undo by changing the geometry, the ID map and the
 * ParentPaths registrations together. When a new point becomes the first or last point, or an end
 * point is removed, the old or new end point is swapped for a control point of another type.
 * ControlPathInfo entries on each R3DEndPointLib are then rebuilt so that every end knows the path
 * length, the bend radius, its orientation and the opposite end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    [SerializedClass("r3_leadingpath")]
    public class R3DLeadingPath : R3DPolycylinderBendChecking, IRenumberable
    {
        /// <summary>
        /// Parent remembered when the path removes itself, so that OnCPDeleteUndo can add the path
        /// back to it.
        /// </summary>
        [NonSerialized] private IRenderable _parentNode;
        
        /// <summary>
        /// While true, InsertControlPoint and RemoveControlPoint skip end point conversion and path
        /// info updates, and RemoveCPInternal records no undo positions.
        /// </summary>
        [NonSerialized] protected bool _constructing = false;

        //auxiliary parameter
        [NonSerialized] protected bool _selfDelete = false;

        //base diameter defines the size of the cross sectional area of a leadingpath
        [Serialized("mindiam")] protected ValueHolder _minDiameter;

        [Serialized("maxdiam")] protected ValueHolder _maxDiameter;

        /// <summary>
        /// Only read in AfterDeserialize, which hands this dictionary to the node data.
        /// </summary>
        [Serialized("cps")] protected Dictionary<string, int> _controlPoints = new Dictionary<string, int>(); // the ID of the CPs that define the trajectory of the path

        /// <summary>
        /// Filled by RemoveCPInternal and emptied per ID by AddCPInternal, so OnCPDeleteUndo
        /// requires the ID to have been recorded here.
        /// </summary>
        [NonSerialized]
        protected Dictionary<string, int> _deletedCP =
            new Dictionary<string, int>(); //<control point ID, position> used for CP-recreation after deletion

        /// <summary>
        /// Filled by ConvertControlPoint, so converting the same point again reuses the earlier
        /// replacement object instead of creating another one.
        /// </summary>
        [NonSerialized]
        protected DictionaryBidirectional<string> _cpDict =
            new DictionaryBidirectional<string>(); // key cp_id in this leadingpath, value cp_id in users own control points library


        /// <summary>
        /// Per-path data stored on an end point: path length, minimal bend radius, the opposite
        /// end's ID and the path direction at this end.
        /// </summary>
        [Serializable]
        [SerializedClass("cpinfo_l")]
        public class ControlPathInfo
        {
            [Serialized("pathLen")] private float _pathLen;
            [Serialized("minRad")] private float _minRad;
            [Serialized("cpID", true)] private string _cpID;
            [Serialized("endPointID")] private string _endPointID;
            [Serialized("orientation")] private Vector3 _orientation;

            public ControlPathInfo()
            {
            }

            /// <summary>
            /// endPointID is the ID of the path's other end, not of the end point that holds this
            /// info.
            /// </summary>
            public ControlPathInfo(R3DLeadingPath controlPath, string endPointID)
            {
                SetPathProps(controlPath);
                _endPointID = endPointID;
            }

            public float PathLength => _pathLen;
            public float MinimalBendRadius => _minRad;
            public string ControlPathID { get => _cpID; set => _cpID = value; }
            public string EndPointID { get => _endPointID; set => _endPointID = value; }
            public Vector3 Orientation { get => _orientation; set => _orientation = value; }

            /// <summary>
            /// Returns false when the path ID no longer resolves to a leading path, and otherwise
            /// whether any stored value changed.
            /// </summary>
            public bool UpdateCylinderProps()
            {
                var controlPath = RenderableConfig.Find(_cpID) as R3DLeadingPath;
                if (controlPath == null)
                    return false;
                return SetPathProps(controlPath);
            }

            /// <summary>
            /// Returns true if the ID, length, bend radius or orientation changed, which tells the
            /// caller that its parents need an update.
            /// </summary>
            private bool SetPathProps(R3DLeadingPath controlPath)
            {
                // Also true on the first call, when _cpID is still null.
                var shouldUpdateParents = _cpID != controlPath.ID;
                _cpID = controlPath.ID;
                // A path with zero length or zero bend radius keeps the previous length, radius
                // and orientation, and only an ID change is reported.
                if (controlPath.Length.IsCloseToZero(1e-12) || controlPath.MinBendRadiusPhysical.IsCloseToZero(1e-05f))
                    return shouldUpdateParents;
                shouldUpdateParents |= !_pathLen.EqualsWithEps((float) controlPath.Length) ||
                                       !_minRad.EqualsWithEps(controlPath.MinBendRadiusPhysical);
                _pathLen = (float) controlPath.Length;
                _minRad = controlPath.MinBendRadiusPhysical;
                if (controlPath.StartPoint == null) return shouldUpdateParents;
                // The stored far end equals the path's start only when this info belongs to the
                // path's last point, so the end vector is used there and the start vector
                // otherwise.
                var newOr =
                    (controlPath.StartPoint.ID == _endPointID
                        ? controlPath.EndVectorPhys
                        : controlPath.StartVectorPhys).ToNormalized();
                shouldUpdateParents |= !Math3D.VectorEqual(newOr, _orientation);
                _orientation = newOr;
                return shouldUpdateParents;
            }
        }

        protected R3DLeadingPath()
        {
            InitVH();
        }

        /// <summary>
        /// Sets the maximum diameter's value object directly to the radius, which bypasses the
        /// clamping in the MaxDiameter_VH setter.
        /// </summary>
        public R3DLeadingPath(float radius, IRenderableParams param) : base(radius,
            PathInterpolationAlg.LinearPath,
            param)
        {
            MaxDiameter_VH.NumVal = radius;
        }

        /// <summary>
        /// Defaults in the current length unit: the minimum diameter is 0 and the maximum is
        /// negative.
        /// </summary>
        private void InitVH()
        {
            var unit = Settings.GetUnits().Length;
            _minDiameter = new ValueHolder(0, unit);
            _maxDiameter = new ValueHolder(-1, unit);
        }

        [Editable(Name = "pgnMinDiameter", Description = "pgdMinDiameter", Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.Dimension)]
        [ForceRefresh]
        public ValueHolder MinDiameter_VH
        {
            get => NodeData_Leadingpath.MinDiameter_VH;
            set
            {
                // Sign is flipped first and the value is then capped at the maximum: with a
                // maximum of 5, setting -7 gives 7 and then 5.
                if (value.NumVal < 0) value.NumVal *= -1;
                if (value.NumVal > MaxDiameter_VH.NumVal) value.NumVal = MaxDiameter_VH.NumVal;
                NodeData_Leadingpath.MinDiameter_VH = value;
                _geometry.RaisePropertyChanged("MinDiameter");
            }
        }

        [Editable(Name = "pgnMaxDiameter", Description = "pgdMaxDiameter", Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.Dimension)]
        [ForceRefresh]
        public ValueHolder MaxDiameter_VH
        {
            get => NodeData_Leadingpath.MaxDiameter_VH;
            set
            {
                // Mirrors the minimum setter: the absolute value is raised to the minimum when it
                // is below it, so with a minimum of 2, setting -1 gives 1 and then 2.
                if (value.NumVal < 0) value.NumVal *= -1;
                if (value.NumVal < MinDiameter_VH.NumVal) value.NumVal = MinDiameter_VH.NumVal;
                NodeData_Leadingpath.MaxDiameter_VH = value;
                _geometry.RaisePropertyChanged("MaxDiameter");
            }
        }

        [Editable(Name = "pgnDiameter", Description = "pgdDiameter", Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.Dimension)]
        [ForceRefresh]
        public override ValueHolder Diameter_VH
        {
            get => base.Diameter_VH;
            set
            {
                // The value is kept only as half of it in Radius; a diameter of -8 gives a radius
                // of 4.
                value.NumVal = Math.Abs(value.NumVal);
                Radius = (float) value.NumVal * 0.5f;
            }
        }

        public override float Radius
        {
            get => base.Radius;
            set
            {
                base.Radius = value;
                // Control point radii follow every radius change made here, including the ones
                // that come through Diameter_VH.
                UpdateCPRadii();
            }
        }

        /// <summary>
        /// Null when position 0 has no ID, or when its object is not an R3DEndPointLib.
        /// </summary>
        public R3DEndPointLib StartPoint => this[0] as R3DEndPointLib;
        public string StartPointID => NodeData_Leadingpath[0];
        public R3DEndPointLib EndPoint => this[NodeData_Leadingpath.CPCount - 1] as R3DEndPointLib;
        public string EndPointID => NodeData_Leadingpath[NodeData_Leadingpath.CPCount - 1];

        /// <summary>
        /// Resolves position to ID to object; null when the position is unused or the object is not
        /// a library control point.
        /// </summary>
        public R3DControlPoint this[int index] =>
            GetControlPoint(NodeData_Leadingpath[index], out var cp) ? cp : null;

        public IEnumerable<Point3> ControlPoints
        {
            get { foreach (PolycylinderPoint pt in _geometry.ControlPoints) yield return (Point3) pt; }
        }

        protected LeadingpathND NodeData_Leadingpath
        {
            get => (LeadingpathND) NodeData_Polycylinder;
            set => NodeData_Polycylinder = value;
        }

        public bool Constructing
        {
            get => _constructing;
            set => _constructing = value;
        }

        /// <summary>
        /// Serialized diameters are cloned so the node data does not share the value objects held
        /// in the fields; the control point map is handed over as the same dictionary.
        /// </summary>
        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            NodeData_Leadingpath.MaxDiameter_VH = _maxDiameter.Clone();
            NodeData_Leadingpath.MinDiameter_VH = _minDiameter.Clone();
            NodeData_Leadingpath.SetControlPoints(_controlPoints);
        }

        protected override PCylinderData CreateNodeData()
        {
            return new LeadingpathND();
        }

        #region listeners

        #region IParallelRenderable

        /// <summary>
        /// A control point is disposed only when no other path still lists it, and otherwise only
        /// this path's entries are taken out of it.
        /// </summary>
        public override void Dispose()
        {
            foreach (var cpID in NodeData_Leadingpath.GetAllCPIDs())
            {
                if (!GetControlPoint(cpID, out var cp)) continue;
                if (CanDispose(cp as ILibControlPoint))
                    cp.Dispose();
                else
                {
                    ((ILibControlPoint) cp).ParentPaths.Remove(ID);
                    (cp as R3DEndPointLib)?.OrientedPaths.Remove(ID);
                }
            }

            base.Dispose();
        }

        /// <summary>
        /// _selfDelete is cleared, so OnCPDelete and OnCPDeleteUndo ignore events while the path is
        /// detached by an ordinary delete.
        /// </summary>
        public override void BeforeDelete()
        {
            base.BeforeDelete();
            _selfDelete = false;
            RemoveMe();
            UpdateCPRadii();
        }

        /// <summary>
        /// Re-registers this path as a valid parent of each control point and reattaches the points
        /// that RemoveMe detached.
        /// </summary>
        public override void AfterDeleteUndo()
        {
            base.AfterDeleteUndo();

            foreach (var cpID in NodeData_Leadingpath.GetAllCPIDs())
            {
                if (!GetControlPoint(cpID, out var cp)) continue;
                ((ILibControlPoint) cp).ParentPaths[ID] = true;
                if (!cp.Attached)
                    Parent.Add(cp);
            }

            UpdateCPRadii();
        }

        #endregion

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_leadingpath;

        /// <summary>
        /// An unknown ID gives -1 from the node data and is ignored; after the point moves, both
        /// end points refresh their length and orientation data.
        /// </summary>
        public void OnCPMove(string cpID)
        {
            var index = NodeData_Leadingpath[cpID];
            if (index < 0 || index >= Count) return;
            base[index] = GetCPPosition(cpID);
            UpdateEndPointCPInfo();
        }

        public void OnCPDelete(string cpID)
        {
            // Events are handled while the path is attached, or after it has removed itself, so
            // that a later undo still works.
            if (!Attached && !_selfDelete) return;
            RemoveControlPoint(cpID);
            // A single remaining point cannot form a path, so the path detaches itself and its
            // points and sets _selfDelete for undo.
            if (Count == 1)
            {
                _parentNode = _parent;
                RemoveMe();
                Parent?.Remove(this);
                _selfDelete = true;
            }
            else
                UpdateEndPointCPInfo();
        }

        public void OnCPDeleteUndo(string cpID)
        {
            if (!Attached && !_selfDelete) return;
            // A self-deleted path is first added back to its remembered parent and then
            // re-registered with its control points.
            if (!Attached)
            {
                _parentNode.Add(this);
                AfterDeleteUndo();
            }

            // The position comes from _deletedCP, and the point is inserted with an interpolation
            // radius of 0.
            if (NodeData_Leadingpath.HasCP(cpID)) return;
            InsertControlPoint(_deletedCP[cpID], cpID, 0f, true);
            UpdateEndPointCPInfo();
        }

        #endregion

        #region CP_relevant methods

        /// <summary>
        /// Ends with at least 3 points: inserting C at 0 into A-B gives C-A-B, so C gets info
        /// pointing to B, B's info is retargeted to C, and A loses its entry and becomes a
        /// non-oriented point.
        /// </summary>
        public void InsertControlPoint(int pos, string cpID, float interpolationRadius, bool intersectPoint)
        {
            AddCPInternal(pos, cpID);
            base.InsertControlPoint(pos, GetCPPosition(cpID), interpolationRadius, intersectPoint);
            // Count already includes the new point here.
            if (Count < 3 || _constructing)
                return; // nothing else to be done, because the path has less than 2 segments, (no minbendradius issues)
            if (pos == 0)
            {
                // Path info is rebuilt before the conversion, because this[1] must still be the
                // old end point for its entry to be removed.
                UpdatePathInfo(this[0], this[Count - 1], this[1]);
                ConvertControlPoint(this[1], () =>
                    new R3DNonOrientedControlPointLib(Point3.Zero, 1f, RenderableParams));
            }
            else if (pos == Count - 1)
            {
                UpdatePathInfo(this[Count - 1], this[0], this[Count - 2]);
                ConvertControlPoint(this[Count - 2], () =>
                    new R3DNonOrientedControlPointLib(Point3.Zero, 1f, RenderableParams));
            }
        }

        /// <summary>
        /// Count and pos are taken after the point is gone, so pos == Count means the last point
        /// was removed.
        /// </summary>
        public void RemoveControlPoint(string cpID)
        {
            var pos = NodeData_Leadingpath[cpID];
            RemoveControlPointAt(pos);
            RemoveCPInternal(cpID);
            if (Count < 2 || _constructing)
                return; // nothing else to be done, because the path has less than 2 segments, (no minbendradius issues)
            // Still finds the removed point, because lookup goes through RenderableConfig and not
            // through the ID map.
            GetControlPoint(cpID, out var cp);
            var rp = RenderableParams;
            if (pos == 0)
            {
                // The new first point is converted before UpdatePathInfo, because this[0] must
                // already be an R3DEndPointLib to receive the path info.
                ConvertControlPoint(this[0], () => new R3DEndPointLib(Point3.Zero, 1f, rp));
                UpdatePathInfo(this[0], this[Count - 1], cp);
            }
            else if (pos == Count)
            {
                ConvertControlPoint(this[Count - 1], () => new R3DEndPointLib(Point3.Zero, 1f, rp));
                UpdatePathInfo(this[Count - 1], this[0], cp);
            }
        }

        /// <summary>
        /// A re-added ID is dropped from the undo record and registered on the control point as a
        /// valid parent.
        /// </summary>
        private void AddCPInternal(int pos, string cpID)
        {
            NodeData_Leadingpath.AddCP(pos, cpID);
            if (_deletedCP.ContainsKey(cpID))
                _deletedCP.Remove(cpID);
            CheckCPpaths(cpID, true, true);
        }

        private void RemoveCPInternal(string cpID)
        {
            // The position is read before RemoveCP, since the ID lookup gives -1 afterwards; only
            // the first recorded position is kept.
            if (!_deletedCP.ContainsKey(cpID) && !_constructing) _deletedCP.Add(cpID, NodeData_Leadingpath[cpID]);
            NodeData_Leadingpath.RemoveCP(cpID);
            CheckCPpaths(cpID, true, false);
        }

        /// <summary>
        /// cp may be set even when false is returned, if the found object is an R3DControlPoint but
        /// not a library control point.
        /// </summary>
        private bool GetControlPoint(string cpID, out R3DControlPoint cp)
        {
            cp = null;
            if (cpID == null) return false;
            cp = RenderableConfig.Find(cpID) as R3DControlPoint;
            return cp is ILibControlPoint;
        }

        private Point3 GetCPPosition(string cpID)
        {
            return !GetControlPoint(cpID, out var cp) ? Point3.Invalid : cp.Origin;
        }

        private void CheckCPpaths(string cpID, bool shouldSurvive, bool valid)
        {
            if (GetControlPoint(cpID, out var cp))
                CheckCPpaths(cp as ILibControlPoint, shouldSurvive, valid);
        }

        /// <summary>
        /// With shouldSurvive true, this path's entry is added or set to valid; with false, the
        /// entry is removed and valid is ignored.
        /// </summary>
        private void CheckCPpaths(ILibControlPoint icp, bool shouldSurvive, bool valid)
        {
            var ct = icp.ParentPaths.ContainsKey(ID);
            if (shouldSurvive && !ct)
                icp.ParentPaths.Add(ID, valid);
            else if (ct)
            {
                if (!shouldSurvive)
                    icp.ParentPaths.Remove(ID);
                else icp.ParentPaths[ID] = valid;
            }
        }

        /// <summary>
        /// Each control point is marked as no longer used by this path, and a point leaves its
        /// parent only when CanDetach allows it.
        /// </summary>
        private void RemoveMe()
        {
            if (Parent != null)
                _parentNode = Parent;
            foreach (var cpID in NodeData_Leadingpath.GetAllCPIDs())
            {
                if (!GetControlPoint(cpID, out var cp) || !(cp.Parent is IRenderable pr)) continue;
                ((ILibControlPoint) cp).ParentPaths[ID] = false;
                if (((ILibControlPoint) cp).CanDetach()) pr.Remove(cp);
            }
        }

        private void UpdateCPRadii()
        {
            foreach (var cpID in NodeData_Leadingpath.GetAllCPIDs())
            {
                if (!GetControlPoint(cpID, out var cp)) continue;
                ((ILibControlPoint) cp).UpdateRadius();
            }
        }

        /// <summary>
        /// Replaces sp with a point of type T at the same position, radius and index, and moves
        /// this path's registration from sp to the new point.
        /// </summary>
        private T ConvertControlPoint<T>(R3DControlPoint sp, Func<T> constructor) where T : R3DControlPoint
        {
            T cp = default;

            #region try_get_from__dict

            var parent = sp.Parent;
            // A replacement recorded earlier for sp is reused only if it still resolves to type T;
            // otherwise a new point gets the default end point color.
            if (_cpDict.TryGet(sp.ID, out var newcpid))
                cp = RenderableConfig.Find(newcpid) as T;
            if (cp == null)
            {
                cp = constructor();
                cp.Color = LibrarySettings.Instance.DefaultEndPointColor;
            }

            #endregion

            cp.Center = GetCPPosition(sp.ID);
            cp.Radius = sp.Radius;
            // A detached sp is not removed from anything, and the new point goes into the path's
            // own parent.
            if (parent != null)
                parent.Remove(sp);
            else
                parent = Parent;

            parent.Add(cp);
            if (!_cpDict.ContainsFirst(cp.ID))
                _cpDict.Add(sp.ID, cp.ID);

            CheckCPpaths(sp as ILibControlPoint, false, false);
            CheckCPpaths(cp as ILibControlPoint, true, true);
            // Swaps the ID in the position map, so this[index] resolves to the new point at the
            // same index.
            NodeData_Leadingpath.Renumber(sp.ID, cp.ID);
            return cp;
        }

        /// <summary>
        /// True when this path is the only registered parent, or when the point lists no paths at
        /// all.
        /// </summary>
        private bool CanDispose(ILibControlPoint pt)
        {
            return pt.ParentPaths.ContainsKey(ID) ? pt.ParentPaths.Count == 1 : pt.ParentPaths.Count == 0;
        }

        public void UpdateEndPointCPInfo()
        {
            StartPoint?.ActualizePathInfo_ProcessDirty(ID);
            EndPoint?.ActualizePathInfo_ProcessDirty(ID);
        }

        /// <summary>
        /// removeFrom loses its entry, addTo gets an entry whose far end is updateOnly, and
        /// updateOnly's existing entry is rebuilt to point at addTo; every point changed here is
        /// marked dirty.
        /// </summary>
        private void UpdatePathInfo(R3DControlPoint addTo, R3DControlPoint updateOnly, R3DControlPoint removeFrom)
        {
            if (removeFrom != null && removeFrom is R3DEndPointLib rRemove)
            {
                rRemove.OrientedPaths.Remove(ID);
                removeFrom.Dirty = true;
            }

            if (addTo is R3DEndPointLib)
            {
                ((R3DEndPointLib) addTo).OrientedPaths.Add(ID, new ControlPathInfo(this, updateOnly.ID));
                addTo.Dirty = true;
            }

            if (updateOnly is R3DEndPointLib rUpdate && rUpdate.OrientedPaths.ContainsKey(ID))
            {
                rUpdate.OrientedPaths[ID] = new ControlPathInfo(this, addTo.ID);
                updateOnly.Dirty = true;
            }
        }

        #endregion

        /// <summary>
        /// IDs missing from hash are kept, and both sides of each _cpDict pair are remapped.
        /// </summary>
        public void Renumber(Dictionary<string, string> hash)
        {
            NodeData_Leadingpath.Renumber(hash);
            var newpos = new DictionaryBidirectional<string>();
            foreach (KeyValuePair<string, string> p in _cpDict)
            {
                var key = p.Key;
                if (!hash.TryGetValue(key, out var newkey))
                    newkey = key;
                var val = p.Value;
                if (!hash.TryGetValue(val, out var newval))
                    newval = val;
                newpos.Add(newkey, newval);
            }

            _cpDict.Clear();
            _cpDict = newpos;
        }

        /// <summary>
        /// Holds the ID to position map, and its operations keep the positions contiguous from 0 to
        /// CPCount - 1.
        /// </summary>
        [SerializedClass("r3_leadingpath_nd")]
        public class LeadingpathND : PCylinderBCdata, IRenumberable
        {
            //base diameter defines the size of the cross sectional area of a leadingpath
            [Serialized("mindiam")] protected ValueHolder _minDiameter;

            [Serialized("maxdiam")] protected ValueHolder _maxDiameter;

            [Serialized("cps")]
            protected Dictionary<string, int> _controlPoints =
                new Dictionary<string, int>(); // the ID of the CPs that define the trajectory of the path

            public LeadingpathND()
            {
                var nunit = Settings.GetUnits().Length;
                _minDiameter = new ValueHolder(0, nunit);
                _maxDiameter = new ValueHolder(-1, nunit);
            }

            public ValueHolder MinDiameter_VH
            {
                get => _minDiameter;
                set => _minDiameter = value;
            }

            public ValueHolder MaxDiameter_VH
            {
                get => _maxDiameter;
                set => _maxDiameter = value;
            }

            public void SetControlPoints(Dictionary<string, int> controlPoints) => _controlPoints = controlPoints;

            public int CPCount => _controlPoints.Count;
            public string this[int index]
            {
                // Linear search over all IDs; null when no ID has that position.
                get { return _controlPoints.Keys.FirstOrDefault(key => _controlPoints[key] == index); }
            }

            public int this[string cpID] => _controlPoints.TryGetValue(cpID, out var res) ? res : -1;

            public IEnumerable<string> GetAllCPIDs()
            {
                return _controlPoints.Keys;
            }

            public bool HasCP(string cpID)
            {
                return _controlPoints != null && _controlPoints.ContainsKey(cpID);
            }

            /// <summary>
            /// Existing positions at or after pos shift up by one: {A:0, B:1} with AddCP(1, C)
            /// becomes {A:0, C:1, B:2}. The copy avoids changing the dictionary while it is
            /// enumerated, and a duplicate ID throws on Add.
            /// </summary>
            public void AddCP(int pos, string cpID)
            {
                var newcps = new Dictionary<string, int>(_controlPoints);
                foreach (var kv in _controlPoints)
                    if (kv.Value >= pos)
                        newcps[kv.Key]++;
                _controlPoints = newcps;
                _controlPoints.Add(cpID, pos);
            }

            public void RemoveCP(string cpID)
            {
                // Removing the last position needs no shifting; otherwise later positions move
                // down, so {A:0, C:1, B:2} without C becomes {A:0, B:1}.
                if (_controlPoints[cpID] < _controlPoints.Count - 1)
                {
                    var newcps = new Dictionary<string, int>(_controlPoints);
                    foreach (var kv in _controlPoints)
                        if (kv.Value > _controlPoints[cpID])
                            newcps[kv.Key]--;
                    _controlPoints = newcps;
                }

                _controlPoints.Remove(cpID);
            }

            /// <summary>
            /// The position stays and only the key changes; an unknown old ID leaves the map as it
            /// is.
            /// </summary>
            public void Renumber(string oldval, string newval)
            {
                if (!_controlPoints.TryGetValue(oldval, out var pos)) return;
                _controlPoints.Remove(oldval);
                _controlPoints.Add(newval, pos);
            }

            /// <summary>
            /// When two IDs map to the same new ID, the later one in enumeration order overwrites
            /// the earlier.
            /// </summary>
            public void Renumber(Dictionary<string, string> hash)
            {
                var newcps = new Dictionary<string, int>();
                foreach (var kv in _controlPoints)
                {
                    if (hash.ContainsKey(kv.Key))
                        newcps[hash[kv.Key]] = kv.Value;
                    else
                        newcps[kv.Key] = kv.Value;
                }

                _controlPoints.Clear();
                _controlPoints = newcps;
            }
        }
    }
}
