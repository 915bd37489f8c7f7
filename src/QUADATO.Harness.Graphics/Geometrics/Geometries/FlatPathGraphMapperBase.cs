/*
 * Maps named branches of planar points onto a directed graph whose nodes wrap the points and whose
 * edges link consecutive points. Two non-serialized dictionaries, one from branch id to its edge
 * list and one from edge back to its branch, must be kept in step with the graph on every change.
 * The mutating helpers also clear the per-branch point cache through OnStructureChanged. Inserts
 * and removals work by splitting or bridging edges, and the new edges copy the branch of the edge
 * they replace. Only the graph and, during serialization, one edge GUID per branch are stored;
 * after loading, each branch is rebuilt by walking the graph from that edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Graph;
using QUADATO.Harness.MathLib.Interpolation.Flat;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    /// <summary>
    /// Definiert eine verkettete Punktstruktur, die von einem flachen Pfad ausgelesen/bearbeitet werden kann
    /// </summary>
    /// <typeparam name="T">Typ der Punkte, die in der Struktur abgelegt sein sollen</typeparam>
    /// <remarks>Verkettungsverzeichnisse werden nicht serialisiert, daher bei allen Operationen aktualisieren!</remarks>
    public abstract class FlatPathGraphMapperBase<T, NT, ET, GT> : FlatPathGraphMapperBase<T>, ICustomSerializable
        where T : FlatPoint
        where NT : FlatPathGraphNodeBase<T>
        where ET : FlatPathGraphEdgeBase<T, NT>
        where GT : FlatPathGraphBase<T, NT, ET>, new()
    {
        /// <summary>
        /// Der Graph an sich
        /// </summary>
        [Serialized("graph")] 
        protected GT _graph;

        /// <summary>
        /// ID des Abschnitts auf den die einzelnen Kanten verweisen
        /// </summary>
        [NonSerialized]
        protected Dictionary<string, List<ET>> _branch2edge;

        /// <summary>
        /// Verweis von der Kante auf den Abschnitt
        /// </summary>
        [NonSerialized]
        protected Dictionary<ET, string> _edge2branch;

        /// <summary>
        /// Der Verbindungspunkt zwischen Graph und tatsächlichen Point3D-Collections
        /// </summary>
        [NonSerialized]
        protected Dictionary<string, BranchPointsBase> _branch2Pt;

        /// <summary>
        /// Branch id to the GUID of one of its edges; it is filled in BeforeSerialize, read in
        /// AfterDeserialize and set back to null afterwards.
        /// </summary>
        [Serialized("branch")]
        protected Dictionary<string, string> __branchMap;

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public FlatPathGraphMapperBase()
        {
            // __branchMap stays null here; it only exists around serialization, while the base
            // constructor creates the branch info dictionary.
            _graph = new GT();
            _branch2edge = new Dictionary<string, List<ET>>();
            _edge2branch = new Dictionary<ET, string>();
            _branch2Pt = new Dictionary<string, BranchPointsBase>();
        }

        /// <summary>
        /// Fügt einen einzelnen Punkt aus der Punktkollektion ins Verkettungsverzeichnis hinzu
        /// </summary>
        /// <param name="precedingPt">der Punkt zwischen dem der einzufügende Punkt reinkommen soll</param>
        /// <param name="point2insert">Der einzufügende Punkt</param>
        public override void InsertPoint(T precedingPt, T point2insert, T succesivePt, string branch = null)
        {
            ET oldEdge = default(ET);

            // An existing edge is looked up only when both neighbours are given, and it may run in
            // either direction between them.
            if (precedingPt!= null && succesivePt != null)
            {
                oldEdge = GetEdge(precedingPt, succesivePt);
            }

            if (oldEdge != null && branch == null)
            {
                // Without an explicit branch, the new edges inherit the branch of the edge being
                // split.
                branch = GetBranch(oldEdge);
            }
            if (branch == null)
            {
                // Otherwise the branch of the first non-loop edge at the first non-null of
                // preceding, successive and new point is used, incoming edges before outgoing
                // ones, with the empty string as fallback.
                NT near = GetNode(precedingPt ?? succesivePt ?? point2insert);
                branch = near == null ? string.Empty : GetPrecedingEdges(near).Concat(GetSuccessiveEdges(near)).Select(GetBranch).FirstOrDefault() ?? string.Empty;
            }

            if (oldEdge != null)
            {
                // The old edge is removed before the new ones are made, so A->B becomes A->P and
                // P->B rather than a fork.
                RemoveEdge(oldEdge);
            }

            if (precedingPt != null)
            {
                AddToBranch( CreateEdge(precedingPt, point2insert), branch);
                // A point that was alone carries a self-loop, which is dropped once it gains a
                // real edge. Example: with only A->A present, InsertPoint(A, B, null) adds A->B
                // and then removes A->A.
                CheckCyclicEdge(precedingPt);
            }
            if(succesivePt != null)
            {
                AddToBranch(CreateEdge(point2insert,succesivePt), branch);
                CheckCyclicEdge(succesivePt);
            }
            if(precedingPt == null && succesivePt == null)
            {
                // With neither neighbour the point enters the graph through a self-loop, which
                // keeps a lone point both in the graph and in its branch.
                AddToBranch(CreateEdge(point2insert, point2insert), branch);
            }
        }

        /// <summary>
        /// Entfernt einen Punkt aus der Punktstruktur
        /// </summary>
        public override void RemovePoint(T point)
        {
            NT node = GetNode(point);
            List<ET> edgesFrom = GetPrecedingEdges(node).ToList();

            List<ET> edgesTo = GetSuccessiveEdges(node).ToList();

            // With a single incoming edge the point is bridged: each outgoing edge P->X is rewired
            // to pred->X in its own branch. Example: A->P->B becomes A->B before P's node is
            // removed.
            if (edgesFrom.Count == 1)
            {
                ReconnectStart(point, edgesFrom[0].From.Object);
            }
            else if (edgesTo.Count == 1)
            {
                // Otherwise a single outgoing edge bridges the other way, so each incoming edge
                // X->P becomes X->succ.
                ReconnectEnd(point, edgesTo[0].To.Object);
            }
            else
            {
                // At a point with several edges on both sides nothing is bridged, and every
                // non-loop edge at the point is removed.
                edgesFrom.Concat(edgesTo).ForEach(e =>
                {
                    RemoveEdge(e);
                });
            }
            if (node != null)
            {
                RemoveNode(node);
            }
        }

        /// <summary>
        /// Entfernt eine Punktkollektion
        /// </summary>
        /// <param name="id">ID/Name der Kollektion</param>
        public override void RemoveBranch(string id)
        {
            // Unknown ids are ignored.
            if (!_branch2edge.ContainsKey(id))
            {
                return;
            }

            foreach (ET edge in _branch2edge[id])
            {
                _graph.RemoveEdge(edge, false);
                // Nodes left without any edge are dropped together with the branch; nodes that
                // still have edges stay.
                if (_graph.GetAllEdges(edge.From).IsEmpty())
                {
                    _graph.RemoveNode(edge.From);
                }
                if (_graph.GetAllEdges(edge.To).IsEmpty())
                {
                    _graph.RemoveNode(edge.To);
                }
                _edge2branch.Remove(edge);
            }
            _branch2edge.Remove(id);

            OnStructureChanged();
        }

        /// <summary>
        /// Entfernt alle Punktkollektion
        /// </summary>
        public override void Clear()
        {
            _graph.Clear();
            _branch2edge.Clear();
            _edge2branch.Clear();
            // The base call empties the branch info dictionary.
            base.Clear();
        }

        /// <summary>
        /// Gibt die Namen/IDs der einzelnen Punktkollektionen zurück
        /// </summary>
        public override IEnumerable<string> GetBranches()
        {
            // RemoveEdge keeps a branch key after its last edge is gone, so empty branches can
            // still be listed here.
            return _branch2edge.Keys;
        }

        /// <summary>
        /// Fügt einen Punkt an den Anfang einer Collektion
        /// </summary>
        /// <param name="prevBegin">der vorhandene Anfang</param>
        /// <param name="newBegin">der neue Anfang</param>
        public override void ReconnectStart(T prevBegin, T newBegin)
        {
            // default(ET) is null, which makes the three-argument overload rewire every outgoing
            // edge of prevBegin.
            ReconnectStart(prevBegin, newBegin, default(ET));
        }

        /// <summary>
        /// Fügt einen Punkt an das Ende einer Collektion
        /// </summary>
        public override void ReconnectEnd(T prevEnd, T newEnd)
        {
            ReconnectEnd(prevEnd, newEnd, default(ET));
        }

        /// <summary>
        /// Alle Punkte des Graphen
        /// </summary>
        public override IEnumerable<T> GetAllPoints()
        {
            return _graph.GetNodes().Select(n => n.Object);
        }

        private NT CreateGraphNode(T pt)
        {
            OnStructureChanged();
            return _graph.CreateNode(pt, null);
        }

        private NT CreateAddGraphNode(T pt)
        {
            // The node is registered in the graph so that later GetNode calls find it by the
            // point's ID.
            OnStructureChanged();
            NT node = _graph.CreateNode(pt, null);
            _graph.AddNode(node);
            return node;
        }

        /// <summary>
        /// Erstellt/findet eine Kante, die zwei vorhandene Punkte in der Verkettung verbindet. Es kann mehr als eine Kante zwischen zwei Punkte geben.
        /// </summary>
        /// <param name="from">Vorhandener Vorgänger, kann fehlen</param>
        /// <param name="to">Vorhandenes Nachfolger, kann fehlen</param>
        /// <returns>Die Kante als Verbindung eines Punktes zu einem anderen</returns>
        /// <remarks>Graph aktualisieren</remarks>
        private ET CreateEdge(T from, T to)
        {
            OnStructureChanged();
            
            NT nodeA = GetNode(from);
            if (nodeA == null)
            {
                nodeA = CreateAddGraphNode(from);
            }

            NT nodeB = GetNode(to);
            if (nodeB == null)
            {
                nodeB = CreateAddGraphNode(to);
            }

            // The returned edge is not yet added to the graph; callers pass it to AddToBranch,
            // which adds it and records its branch.
            return _graph.CreateEdge(nodeA, nodeB);
        }

        private NT GetNode(T pt)
        {
            // Nodes are found by the point's ID, not by reference.
            return this._graph.GetNodeByID(pt.ID);
        }

        private ET GetEdge(T ptA, T ptB)
        {
            NT nodeA = GetNode(ptA);
            NT nodeB = GetNode(ptB);
            return GetEdge(nodeA, nodeB);
        }

        private ET GetEdge(NT nodeA, NT nodeB)
        {
            // Direction is ignored: A->B is preferred, otherwise B->A. Self-loops are never
            // returned, and null comes back when the nodes are not adjacent.
            ET edge = GetSuccessiveEdges(nodeA).FirstOrDefault(e => e.To == nodeB);
            if (edge == null)
            {
                edge = GetSuccessiveEdges(nodeB).FirstOrDefault(e => e.To == nodeA);
            }

            return edge;
        }

        private void RemoveNode(NT node)
        {
            _graph.RemoveNode(node);

            OnStructureChanged();

        }
        private void RemoveEdge(ET edge)
        {
            // The branch key is kept even when its edge list becomes empty.
            _graph.RemoveEdge(edge, false);
            if (_edge2branch.ContainsKey(edge))
            {
                _branch2edge[_edge2branch[edge]].Remove(edge);
                _edge2branch.Remove(edge);
            }

            OnStructureChanged();
        }

        private bool IsBorderPoint(T pt)
        {
            return IsBorderPoint(GetNode(pt));
        }

        private bool IsBorderPoint(NT n)
        {
            return !_graph.GetEdgesFrom(n).CountIs(1) ||
                   !_graph.GetEdgesTo(n).CountIs(1);
        }

        private bool IsCyclicEdge(ET e)
        {
            // A self-loop is recognised by equal node IDs; a null edge counts as not cyclic.
            return e != null && e.From.ID == e.To.ID;
        }

        private bool HasCyclicEdge(NT n)
        {
            return GetCyclicEdges(n).Any();
        }

        private IEnumerable<ET> GetCyclicEdges(NT n)
        {
            return _graph.GetEdgesFrom(n).Where(e => e.To.ID == n.ID);
        }

        private void CheckCyclicEdge(T pt)
        {
            NT n = GetNode(pt);
            if (n == null || !HasCyclicEdge(n))
            {
                return;
            }

            // The loops are copied into a list first because RemoveEdge changes the graph that is
            // being enumerated.
            foreach (ET e in GetCyclicEdges(n).ToList())
            {
                RemoveEdge(e);
            }
        }

        /// <summary>
        /// Alle Vorgänger des Punkts in eienm Abschnitt
        /// </summary>
        /// <param name="pt">Der Punkt</param>
        /// <param name="branch">Der Abschnitt</param>
        /// <returns>Alle Vorgänger</returns>
        public override IEnumerable<T> GetPrecedingPoints(T pt, string branch = null)
        {
            NT node = GetNode(pt);
            if (node == null)
            {
                return Enumerable.Empty<T>();
            }
            return GetPrecedingNodes(node, branch).Select(pn => pn.Object);
        }

        private IEnumerable<NT> GetPrecedingNodes(NT node, string branch = null)
        {
            return GetPrecedingEdges(node, branch).Select(e => e.From);
        }

        private IEnumerable<ET> GetPrecedingEdges(NT node, string branch = null)
        {
            // Self-loops are never reported as neighbours.
            IEnumerable<ET> patheb = _graph.GetEdgesTo(node).OfType<ET>().Where(e => !IsCyclicEdge(e));
            // A null or empty branch means no filter, so the empty-string branch cannot be
            // selected on its own.
            if (string.IsNullOrEmpty(branch))
            {
                return patheb;
            }
            return patheb.Where(e => !IsCyclicEdge(e) && GetBranch(e) == branch);
        }

        /// <summary>
        /// Alle Nachfolger des Punktes innerhalb eines Abschnitts
        /// </summary>
        /// <param name="pt">Der Punkt</param>
        /// <param name="branch">Der Abschnitt</param>
        public override IEnumerable<T> GetSuccessivePoints(T pt, string branch = null)
        {
            NT node = GetNode(pt);
            if (node == null)
            {
                return Enumerable.Empty<T>();
            }
            return GetSuccessiveNodes(node, branch).Select(pn => pn.Object);
        }

        private IEnumerable<NT> GetSuccessiveNodes(NT node, string branch = null)
        {
            return GetSuccessiveEdges(node, branch).Select(e => e.To);
        }

        private IEnumerable<ET> GetSuccessiveEdges(NT node, string branch = null)
        {
            IEnumerable<ET> patheb = _graph.GetEdgesFrom(node).OfType<ET>().Where(e => !IsCyclicEdge(e));
            if (string.IsNullOrEmpty(branch))
            {
                return patheb;
            }
            return patheb.Where(e => GetBranch(e) == branch);
        }

        /// <summary>
        /// Führt das Verketten des Anfangspunktes durch
        /// </summary>
        public void ReconnectStart(T prevBegin, T newBegin, ET edge)
        {
            // With an edge X->Y, the edge is replaced by newBegin->Y in the same branch, and X is
            // no longer linked to Y.
            if (edge != null)
            {
                T prevSuccesor = edge.To.Object;

                // The branch must be read before RemoveEdge deletes the mapping.
                string branch = GetBranch(edge);

                RemoveEdge(edge);

                ET inserted = CreateEdge(newBegin, prevSuccesor);

                RemoveFromBranch(edge.Enumerate(), branch);

                AddToBranch(inserted.Enumerate(), branch);

                return;
            }
            // Without an edge, every outgoing edge of prevBegin is rewired; the list copy keeps
            // the enumeration apart from the edits.
            GetSuccessiveEdges(GetNode(prevBegin)).ToList().ForEach(e => this.ReconnectStart(prevBegin, newBegin, e));
        }

        /// <summary>
        /// FFührt das Verketten am Ende eines Abschnitts durch
        /// </summary>
        /// <param name="prevEnd">Das vorhandene Ende</param>
        /// <param name="newEnd">Das neue Ende</param>
        /// <param name="edge">Die zu verbindenden Kante</param>
        public void ReconnectEnd(T prevEnd, T newEnd, ET edge)
        {
            if (edge != null)
            {
                // The edge X->Y becomes X->newEnd and keeps X->Y's branch, which is read before
                // RemoveEdge drops it.
                T prevPred = edge.From.Object;

                string branch = GetBranch(edge);

                RemoveEdge(edge);

                ET inserted = CreateEdge(prevPred, newEnd);

                RemoveFromBranch(edge.Enumerate(), branch);

                AddToBranch(inserted.Enumerate(), branch);
                return;
            }
            // Without an edge, every incoming edge of prevEnd is rewired the same way.
            GetPrecedingEdges(GetNode(prevEnd)).ForEach(e => this.ReconnectEnd(prevEnd, newEnd, e));
        }

        private void OnStructureChanged()
        {
            // The cached per-branch point collections are discarded so that they are built anew
            // from the changed structure.
            _branch2Pt.Clear();
        }

        private T GetFirstPoint(string branch)
        {
            List<ET> patheb;
            if (!this._branch2edge.TryGetValue(branch, out patheb))
            {
                return default(T);
            }
            // A branch starts at a From point that is never the target of a non-loop edge in it.
            // Example: edges A->B and B->C give targets B and C, so A is returned. A lone
            // self-loop A->A counts no targets, so A is returned, while a closed ring returns
            // null.
            var toLook = patheb.Where(e => !IsCyclicEdge(e)).ToLookup(e => e.To.Object);
            return patheb.Select(e => e.From.Object).FirstOrDefault(k => !toLook.Contains(k));
        }

        private ET GetFirstEdgeOnBranch(ET e)
        {
            // Walks backwards from e while the From node has exactly one incoming and one outgoing
            // edge, so it stops at a start, a fork or a merge. Arriving back at the starting edge
            // means a ring and also ends the walk.
            ET start = e;
            while (e != null && e.From != null)
            {
                List<ET> preds = GetPrecedingEdges(e.From).ToList();
                if (preds.Count != 1 || !GetSuccessiveEdges(e.From).CountIs(1) || preds[0] == start)
                {
                    break;
                }
                e = preds[0];
            }
            return e;
        }

        private T GetLastPoint(string branch)
        {
            if (!_branch2edge.TryGetValue(branch, out var path))
            {
                return default(T);
            }

            var fromLook = path.ToLookup(e => e.From.Object);

            return path.Select(e => e.To.Object).FirstOrDefault(p => !fromLook.Contains(p));

        }

        protected IEnumerable<T> GetBranchPoints_Inner(string branch)
        {
            // Points are yielded lazily from the branch start; an unknown branch, or one without a
            // start, yields nothing.
            T p = GetFirstPoint(branch);
            if (p == null)
            {
                yield break;
            }

            foreach (T point in GetSuccesorPointThread(p, branch))
            {
                yield return point;
            }
        }

        private IEnumerable<T> GetSuccesorPointThread(T pt, string branch = null)
        {
            do
            {
                yield return pt;
                List<T> successives = GetSuccessivePoints(pt, branch).ToList();
                // The walk continues only while a point has exactly one successor within the
                // branch, and it ends after a point with none or with several.
                pt = successives.Count == 1 ? successives[0] : default(T);
            } while (pt != null);
            yield break;
        }

        private string GetBranch(ET edge)
        {
            string branch;
            if (_edge2branch.TryGetValue(edge, out branch))
            {
                return branch;
            }

            // Edges without a recorded branch report the empty string, the same value InsertPoint
            // falls back to.
            return string.Empty;
        }

        private void AddToBranch(ET edge, string branch)
        {
            AddToBranch(edge.Enumerate(), branch);
        }

        private void AddToBranch(IEnumerable<ET> edges, string branch)
        {
            foreach (ET edge in edges)
            {
                // The edge enters the graph here, not in CreateEdge.
                _edge2branch[edge] = branch;
                _graph.AddEdge(edge);
            }

            if (_branch2edge.ContainsKey(branch))
            {
                // Distinct keeps an edge from being listed twice when it is added again.
                _branch2edge[branch] = _branch2edge[branch].Concat(edges).Distinct().ToList();
            }
            else
            {
                // A branch id is created on its first use.
                _branch2edge.Add(branch, edges.ToList());
            }

            OnStructureChanged();
        }

        private void RemoveFromBranch(ET edge, string branch)
        {
            RemoveFromBranch(edge.Enumerate(), branch);
        }

        private void RemoveFromBranch(IEnumerable<ET> edges, string branch)
        {
            foreach (ET edge in edges)
            {
                if (_edge2branch.ContainsKey(edge))
                {
                    _edge2branch.Remove(edge);
                }
            }

            // The lookup gives fast membership tests for RemoveAll.
            var eLook = edges.ToLookup(e => e);
            if (_branch2edge.ContainsKey(branch))
            {
                _branch2edge[branch].RemoveAll(e => eLook.Contains(e));
            }

            OnStructureChanged();

        }

        public void BeforeSerialize()
        {
            __branchMap = new Dictionary<string, string>();
            // Only branches with edges are stored; for each, the GUID of its first edge still
            // present in the graph marks the branch.
            foreach (var kvp in _branch2edge.Where(kvp => kvp.Value.Count > 0))
            {
                __branchMap.Add(kvp.Key, kvp.Value.First(e=>_graph.HasEdge(e)).GUID);
            }
        }

        public void AfterSerialize()
        {
            __branchMap = null;
        }

        public void BeforeDeserialize()
        {
        }

        public void AfterDeserialize()
        {
            // Both dictionaries are rebuilt from the loaded graph and __branchMap, so both must
            // already be read in.
            _branch2edge = new Dictionary<string, List<ET>>();
            _edge2branch = new Dictionary<ET, string>();

            foreach (KeyValuePair<string, string> kvp in __branchMap)
            {
                ET e = _graph.GetEdgeByGuid(kvp.Value);
                // Stored GUIDs whose edge is not found are skipped.
                if (e != null)
                {
                    FillBranchDicts(kvp.Key, e);
                }
            }

            __branchMap = null;
        }

        private void FillBranchDicts(string branch, ET edge)
        {
            // The rebuild starts at the first edge of the run containing the stored edge. Example:
            // for chain A->B->C->D stored as C->D, the walk goes back to A->B, then adds B->C and
            // C->D, and D, which has no successor, ends it.
            ET currentEdge = GetFirstEdgeOnBranch(edge);
            if (!_edge2branch.ContainsKey(currentEdge))
            {
                _edge2branch.Add(currentEdge, branch);
            }

            if (!_branch2edge.ContainsKey(branch))
            {
                _branch2edge.Add(branch, new List<ET>());
            }

            if (!_branch2edge[branch].Contains(currentEdge))
            {
                _branch2edge[branch].Add(currentEdge);
            }

            do
            {
                List<ET> successorEdges = GetSuccessiveEdges(currentEdge.To).ToList();
                // The forward walk stops at an end or a fork; unlike the backward walk, it does
                // not check incoming edges.
                if (successorEdges.Count != 1)
                {
                    break;
                }

                currentEdge = successorEdges[0];
                if (!_edge2branch.ContainsKey(currentEdge))
                {
                    _edge2branch.Add(currentEdge, branch);
                    this._branch2edge[branch].Add(currentEdge);
                }
                else
                {
                    // It also stops at an edge that is already mapped, which closes a ring or
                    // reaches another branch.
                    break;
                }
            } while (currentEdge != null);
        }


        public bool ShouldSerialize(string fieldName)
        {
            // Every field is written.
            return true;
        }
    }
}
