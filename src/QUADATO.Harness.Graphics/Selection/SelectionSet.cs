/*
 * Keeps the set of renderables picked in a graphics control, and uses a flag-based selection type
 * to narrow an entity pick down to a face, an edge or a vertex of its sub-entity. Select, deselect
 * and highlight work is forwarded to the owner control, and an optional pre-selector can drop
 * entities by their disabled actions. Each post-selector draws its own marker (a plane prism, an
 * edge line or a key point) into the owner's collections. It also records the picked sub-entity in
 * the shared _selSub field, which later Selected checks compare against. HighLightSet reuses the
 * same machinery for mouse-over highlighting.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using System.Linq;
using static QUADATO.Harness.Core.Utils.Utils;

namespace QUADATO.Harness.Graphics.Selection
{
    public class SelectionSet : BaseSelectionSet<IRenderable>, IDisposable
    {
        #region Members
        protected GraphicsControls.IGraphicsControl _owner;
        protected SelectionType _SelType;
        /// <summary>
        /// Sub-entity last picked by a post-selector; the Selected checks of all three
        /// post-selectors return false while it is null.
        /// </summary>
        protected RenderableSubEntity _selSub;
        protected RenderableActionType _actiontype;
        #endregion

        public SelectionSet(GraphicsControls.IGraphicsControl owner)
        {
            _owner      = owner;
            SelectionType = SelectionType.Entity;
        }

        public void Dispose()
        {
            _selectedObjectsDict.Clear();
            _selectedObjects.Clear();
            _owner = null;
            _selSub = null;
        }

        #region Interface

        public SelectionType SelectionType
        {
            get => _SelType;
            // Checks run in the order plane, edge, vertex, entity, and each flag present whose
            // selector is not already installed calls SetUpPostSelector. For example, with
            // Plane|Edge a PlaneSelector is set up first, which then fails the EdgeSelector type
            // test, so an EdgeSelector is set up after it.
            set
            {
                _SelType = value;
                if (TestFlag((int)value, (int)SelectionType.Plane) && !(_postSelect is PlaneSelector))
                    SetUpPostSelector(new PlaneSelector(this));
                if (TestFlag((int)value, (int)SelectionType.Edge) && !(_postSelect is EdgeSelector))
                    SetUpPostSelector(new EdgeSelector(this));
                if (TestFlag((int)value, (int)SelectionType.Vertex) && !(_postSelect is VertexSelector))
                    SetUpPostSelector(new VertexSelector(this));
                if (TestFlag((int)value, (int)SelectionType.Entity))
                    SetNodeSelector();
            }
        }
        public override SelectionFilterType FilterType
        {
            get => base.FilterType;
            // For DisabledActions a DisabledActionSelector is placed in _filter directly and the
            // base setter is not called for that value; any other value goes to the base.
            set
            {
                // install our own disabled_action selector
                if (TestFlag((int)value, (int)SelectionFilterType.DisabledActions))
                {
                    if (!(_filter is DisabledActionSelector))
                        _filter = new DisabledActionSelector(this);
                }
                else base.FilterType = value;
            }
        }
        public RenderableActionType Actiontype { get => _actiontype; set => _actiontype = value; }

        #region Implementation
        /// <summary>
        /// Stores the selection type with the base filter state; PoppingSettings restores it
        /// through the SelectionType setter, so the matching post-selector is installed again.
        /// </summary>
        protected override void PushingSettings(SelFilterState a)
        {
            base.PushingSettings(a);
            a.ST = _SelType;
        }

        protected override void PoppingSettings(SelFilterState a)
        {
            base.PoppingSettings(a);
            SelectionType = a.ST;
        }

        /// <summary>
        /// True when a sub-entity post-selector (plane, edge or vertex) is installed rather than a
        /// whole-entity one.
        /// </summary>
        public override bool IsRawPostSelector()
        {
            return ((_postSelect is PlaneSelector) || (_postSelect is EdgeSelector) || (_postSelect is VertexSelector));
        }

        protected override bool SelectNodeImpl(IRenderable what)
        {
            return _owner._SelectNode(what);
        }
        protected override bool DeSelectNodeImpl(IRenderable what)
        {
            return _owner._DeSelectNode(what);
        }

        /// <summary>
        /// Matches on the node's Plane selectable flag alone, whatever the current SelectionType
        /// is.
        /// </summary>
        protected override bool SelTypeMatch(IRenderable nd)
        {
            return TestFlag((int)nd.SelectableType, (int)SelectionType.Plane);
        }

        protected override bool DeHighlightNodeImpl(IRenderable what)
        {
            return _owner._DeHighlightNode(what);
        }

        protected override bool HighlightNodeImpl(IRenderable what)
        {
            return _owner._HighlightNode(what);
        }

        /// <summary>
        /// Lazy: CanSelect runs for each item only as the result is enumerated.
        /// </summary>
        public override IEnumerable<IRenderable> Filter(IEnumerable<IRenderable> rnd)
        {
            return rnd.Where(r => CanSelect(r));
        }

        #region Selectors

        /// <summary>
        /// Selection filter based action type
        /// ignore entities with the current action type as disabled action flag
        /// </summary>
        protected class DisabledActionSelector : SelectorPre
        {
            SelectionSet __ss;
            public DisabledActionSelector(SelectionSet sel) : base(sel) { __ss = sel; }
            /// <summary>
            /// c is the TestFlag result of the node's DisabledActions against the set's current
            /// Actiontype; XOR with Negative returns c unchanged when Negative is false and inverts
            /// it when Negative is true.
            /// </summary>
            public override bool CanSelect(IRenderable nd)
            {
                var c = TestFlag((int)nd.DisabledActions, (int)__ss.Actiontype);
                return Negative ^ c;
            }
        }
        protected class PlaneSelector : SelectorPost
        {
            [NonSerialized]
            R3DPrism __plane;
            SelectionSet _ssel;

            public PlaneSelector(SelectionSet sel) : base(sel) { _ssel = sel; }
            /// <summary>
            /// A node counts as selected only if it is in the selection dictionary and its
            /// sub-entity matches _selSub. Nodes not flagged as plane-selectable pass once the
            /// point counts agree. Otherwise the points must match pairwise in order, so a quad
            /// whose points are rotated by one position against _selSub returns false.
            /// </summary>
            public override bool Selected(IRenderable nd)
            {
                if (nd == null || !_sel._selectedObjectsDict.ContainsKey(nd))
                    return false;
                if (_ssel._selSub == null || nd.SubEntity == null)
                    return false;
                if (_ssel._selSub.Points.Count != nd.SubEntity.Points.Count)
                    return false;
                if (!TestFlag((int)nd.SelectableType, (int)SelectionType.Plane))
                    return true;
                int i = 0;
                foreach (Point3 p in nd.SubEntity.Points)
                {
                    if (p != _ssel._selSub.Points[i++])
                        return false;
                }
                return true;
            }
            /// <summary>
            /// Only one prism is kept: any previous one is hidden before a new one is built.
            /// </summary>
            public override void SelectNode(IRenderable nd)
            {
                if (nd.SubEntity == null)
                    return;
                if (__plane != null)
                    HidePlane();

                {
                    // Nodes whose grandparent is named point_root are only highlighted; no prism
                    // is built and _selSub is left unchanged.
                    if (nd?.Parent?.Parent?.Name == "point_root")
                    {
                        _ssel.HighlightNodeImpl(nd);
                        return;
                    }                 
                }

                // The prism is built from the sub-entity's points and plane and added to the
                // owner's construction lines; _selSub then marks this face as the picked one.
                __plane = R3DPrism.CreatePlane(
                    nd.SubEntity.Points, 
                    nd.SubEntity.Plane, 
                    _ssel._owner as IRenderableParams);
                if (__plane != null)
                    _ssel._owner.ConstructionLines.Add(__plane);
                // mark that we have selected a plane already
                _ssel._selSub = nd.SubEntity;
            }
            /// <summary>
            /// Undoes the point_root highlight made in SelectNode and disposes the prism; _selSub
            /// keeps its value here.
            /// </summary>
            public override void DeSelectNode(IRenderable nd)
            {
                if (nd?.Parent?.Parent?.Name == "point_root")
                {
                    _ssel.DeHighlightNodeImpl(nd);
                }
                HidePlane();
            }
            public override void Dispose()
            {
                HidePlane();
                base.Dispose();
            }

            /// <summary>
            /// Clears the reference after disposing, so a second call does nothing.
            /// </summary>
            void HidePlane()
            {
                if (__plane != null)
                {
                    __plane.Dispose();
                    __plane = null;
                }
            }
        }

        protected class EdgeSelector : SelectorPost
        {
            [NonSerialized]
            R3DSelectionEdge __edge;
            SelectionSet _ssel;

            public EdgeSelector(SelectionSet sel) : base(sel) { _ssel = sel; }
            /// <summary>
            /// Edge endpoints are compared in order, so an edge whose Start and End are swapped
            /// against _selSub returns false. Nodes in the dictionary that are not edge-selectable
            /// pass as soon as both sub-entities exist.
            /// </summary>
            public override bool Selected(IRenderable nd)
            {
                if (nd == null || !_sel._selectedObjectsDict.ContainsKey(nd))
                    return false;
                if (_ssel._selSub == null || nd.SubEntity == null)
                    return false;
                if (!TestFlag((int)nd.SelectableType, (int)SelectionType.Edge))
                    return true;
                if (nd.SubEntity.Edge.Start != _ssel._selSub.Edge.Start)
                    return false;
                if (nd.SubEntity.Edge.End != _ssel._selSub.Edge.End)
                    return false;
                return true;
            }
            /// <summary>
            /// Builds a line between the sub-entity's edge endpoints, adds it to the owner's
            /// construction lines and records the sub-entity in _selSub.
            /// </summary>
            public override void SelectNode(IRenderable nd)
            {
                if (nd.SubEntity == null)
                    return;
                __edge = R3DSelectionEdge.CreateLine(
                    nd.SubEntity.Edge.Start,
                    nd.SubEntity.Edge.End,
                    _ssel._owner as IRenderableParams);

                if (__edge != null)
                    _ssel._owner.ConstructionLines.Add(__edge);
                _ssel._selSub = nd.SubEntity;
            }
            /// <summary>
            /// Disposes the edge line only; _selSub keeps its value.
            /// </summary>
            public override void DeSelectNode(IRenderable nd)
            {
                HideEdge();
            }
            public override void Dispose()
            {
                HideEdge();
                base.Dispose();
            }
            void HideEdge()
            {
                if (__edge != null)
                {
                    __edge.Dispose();
                    __edge = null;
                }
            }
        }
        protected class VertexSelector : SelectorPost
        {
            [NonSerialized]
            IKeyPoint __point;
            SelectionSet _ssel;
            public VertexSelector(SelectionSet sel) : base(sel) { _ssel = sel; }
            /// <summary>
            /// For vertex-selectable nodes, the sub-entity must have the same points as _selSub in
            /// the same order. Its point nearest the center must also equal the marker's center.
            /// </summary>
            public override bool Selected(IRenderable nd)
            {
                if (nd == null || !_sel._selectedObjectsDict.ContainsKey(nd))
                    return false;
                if (_ssel._selSub == null || nd.SubEntity == null)
                    return false;
                if (!TestFlag((int)nd.SelectableType, (int)SelectionType.Vertex))
                    return true;
                // check if it is in the same plane
                if (!IsplaneSel(nd))
                    return false;
                return GetNearest(nd) == __point.Center;
            }
            /// <summary>
            /// Replaces any earlier marker with a red key point at the sub-entity point nearest its
            /// center.
            /// </summary>
            public override void SelectNode(IRenderable nd)
            {
                if (nd.SubEntity == null)
                    return;
                if (__point != null)
                    HideMarker();
                // check out which is the closest point to the center

                var p = GetNearest(nd);

                // GetNearest returns an invalid point when the sub-entity has no points, and then
                // nothing is marked.
                if (!p.IsValid())
                    return;

                // build an elevated point, something like a KeyPoint
                __point = new KeyPoint_NEW(
                    p,
                    null,
                    0,
                    FlexColor.Red,
                    false,
                    _ssel._owner as IRenderableParams);

                // After the marker joins the owner's key points, the sub-entity's center is moved
                // onto it. A later GetNearest on this node then returns that same point at
                // distance zero, which is what Selected compares against.
                if (__point != null)
                    _ssel._owner.KeyPoints.Add(__point);
                // let renderable point to the point
                nd.SubEntity.Center = __point.Center;
                _ssel._selSub = nd.SubEntity;
            }

            /// <summary>
            /// Squared distances keep the same order as real distances without a square root. With
            /// center (0,0,0) and points (2,0,0) then (1,1,0), the squares are 4 and 2, so (1,1,0)
            /// is returned. The strict comparison keeps the first of equally near points.
            /// </summary>
            public Point3 GetNearest(IRenderable nd)
            {
                var c = nd.SubEntity.Center;
                Point3 no = (Point3)Vector3.Invalid;
                var dist = float.MaxValue;
                foreach (Point3 p in nd.SubEntity.Points)
                {
                    var l = new Vector3(c, p).LengthSquared;
                    if (l < dist)
                    {
                        dist = l;
                        no = p;
                    }
                }
                return no;
            }

            /// <summary>
            /// Same ordered point comparison as PlaneSelector.Selected, without the selectable-type
            /// check.
            /// </summary>
            bool IsplaneSel(IRenderable nd)
            {
                if (_ssel._selSub == null || nd.SubEntity == null)
                    return false;
                if (_ssel._selSub.Points.Count != nd.SubEntity.Points.Count)
                    return false;

                int i = 0;
                foreach (Point3 p in nd.SubEntity.Points)
                {
                    if (p != _ssel._selSub.Points[i++])
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Unlike the other two post-selectors, this one also clears _selSub on deselect, so
            /// Selected returns false for every node until the next SelectNode.
            /// </summary>
            public override void DeSelectNode(IRenderable nd)
            {
                HideMarker();
                _ssel._selSub = null;
            }
            public override void Dispose()
            {
                HideMarker();
                base.Dispose();
            }

            /// <summary>
            /// The marker is removed from the owner's key points before it is disposed.
            /// </summary>
            void HideMarker()
            {
                if (__point != null)
                {
                    var to_dispose = __point;
                    _ssel._owner.KeyPoints.Remove(__point);
                    to_dispose.Dispose();
                    __point = null;
                }
            }
        }
        #endregion
        #endregion
        #endregion
    }
    /// <summary>
    /// Highlights entities instead of selecting them, and only Highlightable nodes qualify.
    /// </summary>
    public class HighLightSet : SelectionSet
    {
        IRenderable _mouseNode;
        public HighLightSet(GraphicsControls.IGraphicsControl ctr) : base(ctr) { }

        /// <summary>
        /// In entity mode installs a NodeSelectorHl in place of the base node selector, once.
        /// </summary>
        protected override void SetNodeSelector()
        {
            if (!(_postSelect is NodeSelectorHl))
                SetUpPostSelector(new NodeSelectorHl(this));
        }

        protected override void SelectingEntity(IRenderable nd)
        {
            nd.OnHighlight();
        }

        protected override void DeSelectingEntity(IRenderable nd)
        {
            nd.OnDeHighlight();
        }

        /// <summary>
        /// When a mouse node was already set, the whole set is cleared before the new node is
        /// added. Passing null therefore removes the previous highlight and adds nothing.
        /// </summary>
        public void SetMouseHighlightNode(IRenderable nd)
        {
            if (_mouseNode != null)
                Clear();
            _mouseNode = nd;
            if (_mouseNode != null)
                Add(_mouseNode);
        }

        protected override bool _Selectable(IRenderable b)
        {
            return b.Highlightable;
        }
    }
}
