/*
 * Keeps an ordered set of selected items of T and drives how they are selected, filtered and
 * shown. Add, Remove and Clear keep a list (insertion order) and a dictionary (fast membership) in
 * step. They raise a cancelable BeforeNodeSelected, then NodeSelected or NodeDeSelected, and
 * SelectionChanged unless RaiseSelChanged is off. A pre-selector chosen from the FilterType flags
 * answers CanSelect. A post-selector applies or removes the visual state through the abstract
 * *Impl methods that subclasses supply. Filter settings can be pushed onto a stack and popped back
 * later.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Events;

namespace QUADATO.Harness.Graphics.Selection
{
    /// <summary>
    /// T must be a reference type implementing ISelectableHl&lt;T&gt;. Items are keyed by their own
    /// equality in a dictionary, so two items that compare equal count as one selection.
    /// </summary>
    public abstract class BaseSelectionSet<T> : IEnumerable<T> where T : class, ISelectableHl<T>
    {
        #region Events

        /// <summary>
        /// Raised by Add only for a non-null item not already selected; setting Cancel aborts the
        /// add before either collection or the item changes.
        /// </summary>
        public event EventHandler<CancelableEventArgs<T>> BeforeNodeSelected;

        /// <summary>
        /// Raised from SelectNode before the item's OnSelect and before the post-selector applies
        /// any visual state.
        /// </summary>
        public event EventHandler<EventArgs<T>> NodeSelected;

        /// <summary>
        /// Raised from DeSelectNode before the post-selector removes the visual state and before
        /// the item's OnDeselect.
        /// </summary>
        public event EventHandler<EventArgs<T>> NodeDeSelected;

        /// <summary>
        /// Raised once per single Add or Remove, once per batch Add, and by Clear only when the set
        /// held items.
        /// </summary>
        public event EventHandler SelectionChanged;

        protected void OnSelectNode(T nd)
        {
            NodeSelected?.Invoke(this, new EventArgs<T>(nd));
        }

        protected void OnDeselectNode(T nd)
        {
            NodeDeSelected?.Invoke(this, new EventArgs<T>(nd));
        }

        /// <summary>
        /// Does not check RaiseSelChanged; callers test the flag themselves. When mouse args are
        /// given they are passed on as the event args; otherwise a fresh EventArgs is sent.
        /// </summary>
        public void OnSelectionChanged(MouseEventArgs e = null)
        {
            EventArgs ea = new EventArgs();
            if (e != null)
            {
                ea = e;
            }
            SelectionChanged?.Invoke(this, ea);
        }

        #endregion

        #region State

        /// <summary>
        /// When false, NodeSelectorSel skips the visual select and deselect calls. NodeSelectorHl
        /// still highlights IKeyPoint items.
        /// </summary>
        protected bool _coloredSelect = true;

        /// <summary>
        /// The default flags are Not|Type. Because Not inverts list membership, an empty type list
        /// makes a type selector accept every item that passes SelTypeMatch. Selectors read the
        /// lists only when CanSelect runs, so the lists may be created after FilterType is set.
        /// </summary>
        public BaseSelectionSet()
        {
            _selectedObjects = new List<T>();
            _selectedObjectsDict = new Dictionary<T, T>();
            FilterType = SelectionFilterType.Not | SelectionFilterType.Type;
            _postSelect = new NodeSelectorSel(this);
            _typeFilterList = new List<Type>();
            _renderFilterList = new List<T>();
            __raiseSelChangeEvent = true;
            _coloredSelect = true;
        }

        /// <summary>
        /// CustomSelector reads this predicate on every CanSelect call, so replacing it takes
        /// effect at once. A null predicate accepts every item.
        /// </summary>
        public Predicate<T> CustomSelSetFilterMethod
        {
            get
            {
                return this._customFilterMethod;
            }
            set
            {
                this._customFilterMethod = value;
            }
        }

        /// <summary>
        /// Changing the value first clears the selection and deselects each item under the old
        /// mode. The visual state is therefore always undone by the same mode that applied it.
        /// Setting the current value does nothing.
        /// </summary>
        public bool ColoredSelect
        {
            get
            {
                return _coloredSelect;
            }
            set
            {
                if (_coloredSelect == value) return;
                Clear();
                _coloredSelect = value;
            }
        }

        /// <summary>
        /// When false, Add, Remove and Clear skip SelectionChanged, but NodeSelected and
        /// NodeDeSelected still fire.
        /// </summary>
        public bool RaiseSelChanged
        {
            get { return __raiseSelChangeEvent; }
            set { __raiseSelChangeEvent = value; }
        }

        /// <summary>
        /// The setter delegate given to UsingSetter writes the flag. When raiseOnDispose is true
        /// and the value written is true, it also raises SelectionChanged once. The
        /// non-short-circuit &amp; gives the same result as &amp;&amp; here.
        /// </summary>
        public UsingSetter<bool> RaiseSelChangedUsing(bool val, bool raiseOnDispose = false)
        {
            return UsingSetter<bool>.Set(val,
                delegate () { return __raiseSelChangeEvent; },
                delegate (bool b) { __raiseSelChangeEvent = b;
                    if (raiseOnDispose & b) OnSelectionChanged(null);
                });
        }

        public int Count
        {
            get { return _selectedObjects.Count; }
        }

        /// <summary>
        /// Returns the earliest-added item still selected, or null when the set is empty. Setting
        /// only calls Add, so other items stay selected and a null value is ignored.
        /// </summary>
        public T SelectedItem
        {
            get
            {
                if (_selectedObjects.Count > 0)
                {
                    return _selectedObjects[0];
                }
                return null;
            }
            set
            {
                Add(value);
            }
        }

        /// <summary>
        /// Returns the live list that selectors read on each call, so editing it changes filtering
        /// immediately. A null list makes the type-based selectors accept any item that passes
        /// SelTypeMatch.
        /// </summary>
        public List<Type> FilterTypeList
        {
            get
            {
                return _typeFilterList;
            }
            set
            {
                _typeFilterList = value;
            }
        }

        /// <summary>
        /// Read live by InstanceSelector. A null list makes it accept every item that passes
        /// SelTypeMatch.
        /// </summary>
        public List<T> FilterInstanceList
        {
            get
            {
                return _renderFilterList;
            }
            set
            {
                _renderFilterList = value;
            }
        }

        /// <summary>
        /// The setter rebuilds _filter. With Multiple, it adds one sub-selector for each flag
        /// present, and they combine by MergeStrategy. Without Multiple, the first matching flag in
        /// the order Instance, Type, TypeExact, UsingCustomMethod, OfInteface picks the selector,
        /// and a selector of that kind already in place is kept. With none of these flags, _filter
        /// is left unchanged. For example, Multiple|Instance|Type builds Instance and Type
        /// sub-selectors, and under the default AND an item must pass both.
        /// </summary>
        public virtual SelectionFilterType FilterType
        {
            get
            {
                return _FilterType;
            }
            set
            {
                _FilterType = value;
                if (Utils.TestFlag((int)value, (int)SelectionFilterType.Multiple))
                {
                    // Clearing a reused MultiTypedSelector drops the sub-selectors from the
                    // previous value, so flags no longer present stop filtering.
                    if (_filter is MultiTypedSelector)
                        ((MultiTypedSelector)_filter).Clear();
                    else
                        _filter = new MultiTypedSelector(this);

                    if (Utils.TestFlag((int)value, (int)SelectionFilterType.Instance))
                        ((MultiTypedSelector)_filter).AddSelector(new InstanceSelector(this));

                    if (Utils.TestFlag((int)value, (int)SelectionFilterType.Type))
                        ((MultiTypedSelector)_filter).AddSelector(new TypeSelector(this));

                    if (Utils.TestFlag((int)value, (int)SelectionFilterType.TypeExact))
                        ((MultiTypedSelector)_filter).AddSelector(new VirtualTypeSelector(this));

                    if (Utils.TestFlag((int)value, (int)SelectionFilterType.UsingCustomMethod))
                        ((MultiTypedSelector)_filter).AddSelector(new CustomSelector(this));

                    if (Utils.TestFlag((int)value, (int)SelectionFilterType.OfInteface))
                        ((MultiTypedSelector)_filter).AddSelector(new InterfaceSelector(this));
                }
                else if (Utils.TestFlag((int)value, (int)SelectionFilterType.Instance))
                {
                    if (!(_filter is InstanceSelector))
                        _filter = new InstanceSelector(this);
                }
                else if (Utils.TestFlag((int)value, (int)SelectionFilterType.Type))
                {
                    if (!(_filter is TypeSelector))
                        _filter = new TypeSelector(this);
                }
                else if (Utils.TestFlag((int)value, (int)SelectionFilterType.TypeExact))
                {
                    if (!(_filter is VirtualTypeSelector))
                        _filter = new VirtualTypeSelector(this);
                }
                else if (Utils.TestFlag((int)value, (int)SelectionFilterType.UsingCustomMethod))
                {
                    if (!(_filter is CustomSelector))
                        _filter = new CustomSelector(this);
                }
                else if (Utils.TestFlag((int)value, (int)SelectionFilterType.OfInteface))
                {
                    if (!(_filter is InterfaceSelector))
                        _filter = new InterfaceSelector(this);
                }
            }
        }

        /// <summary>
        /// Disposes the current post-selector before replacing it, so only one post-selector is
        /// active at a time.
        /// </summary>
        protected void SetUpPostSelector(SelectorPost s)
        {
            if (_postSelect != null) _postSelect.Dispose();
            _postSelect = s;
        }

        /// <summary>
        /// Installs NodeSelectorSel only when a different kind of post-selector is active.
        /// </summary>
        protected virtual void SetNodeSelector()
        {
            if (!(_postSelect is NodeSelectorSel))
                SetUpPostSelector(new NodeSelectorSel(this));
        }

        /// <summary>
        /// Only stored and exposed here; Add, Remove and Clear neither read nor change it.
        /// </summary>
        public Stack<T> RawSelection
        {
            get
            {
                return _rawSelection;
            }
            set
            {
                _rawSelection = value;
            }
        }

        #endregion

        #region Filter, Select, CanSelect

        /// <summary>
        /// Subclasses turn renderables into the candidate items of T.
        /// </summary>
        public abstract IEnumerable<T> Filter(IEnumerable<IRenderable> rnd);

        /// <summary>
        /// Both post-selectors shown here answer by dictionary membership and return false for
        /// null.
        /// </summary>
        public bool Selected(T nd)
        {
            return _postSelect.Selected(nd);
        }

        /// <summary>
        /// Null and already-selected items are ignored and raise no events. Add does not call
        /// CanSelect, so callers filter candidates before adding.
        /// </summary>
        public void Add(T nd)
        {
            if (nd == null) return;
            if (!_selectedObjectsDict.ContainsKey(nd))
            {
                if (BeforeNodeSelected != null)
                {
                    CancelableEventArgs<T> ea = new CancelableEventArgs<T>(nd);
                    BeforeNodeSelected(this, ea);
                    if (ea.Cancel) return;
                }
                // Both collections are updated before SelectNode runs, so Selected(nd) already
                // returns true inside NodeSelected handlers.
                _selectedObjects.Add(nd);
                _selectedObjectsDict.Add(nd, nd);
                SelectNode(nd);
                if (__raiseSelChangeEvent) OnSelectionChanged();
            }
        }

        /// <summary>
        /// Per-item SelectionChanged events are suppressed during the loop. If the flag was on at
        /// entry, it is turned back on and one SelectionChanged is raised, even when no item was
        /// new. Adding three new items therefore gives three NodeSelected events and one
        /// SelectionChanged.
        /// </summary>
        public void Add(IEnumerable<T> items)
        {
            bool oldRaise = __raiseSelChangeEvent;
            __raiseSelChangeEvent = false;
            foreach (T nd in items)
            {
                Add(nd);
            }
            if (oldRaise) __raiseSelChangeEvent = true;
            if (__raiseSelChangeEvent) OnSelectionChanged();
        }

        /// <summary>
        /// Both collections are updated before DeSelectNode runs, so Selected(nd) returns false
        /// inside NodeDeSelected handlers.
        /// </summary>
        public void Remove(T nd)
        {
            if (nd == null || !_selectedObjectsDict.ContainsKey(nd)) return;
            this.InnerRemove(nd);
            this.DeSelectNode(nd);
            if (__raiseSelChangeEvent) OnSelectionChanged();
        }

        /// <summary>
        /// The list becomes a dictionary for fast lookup; its index values go unused, and
        /// duplicates are kept once. The list must not contain null, since Dictionary rejects null
        /// keys.
        /// </summary>
        public int RemoveItemsNotinList(IList<T> l)
        {
            Dictionary<T, int> dd = new Dictionary<T, int>();
            for (int i = 0; i < l.Count; i++)
            {
                if (!dd.ContainsKey(l[i]))
                    dd.Add(l[i], i);
            }
            int rem = 0;
            T nd;
            // The loop walks backwards so that Remove shifting later elements never skips one. For
            // example, selection [a, b, c] with l = [b] removes c, then a, and returns 2. Each
            // removal raises its own SelectionChanged when the flag is on.
            for (int i = _selectedObjects.Count - 1; i >= 0; i--)
            {
                nd = _selectedObjects[i];
                if (!dd.ContainsKey(nd))
                {
                    Remove(nd);
                    rem++;
                }
            }
            return rem;
        }

        /// <summary>
        /// The dictionary is emptied first, so Selected returns false during the NodeDeSelected
        /// handlers. With dodeselect false, no deselect events or visual undo happen and items keep
        /// their selected look. SelectionChanged fires only if items were present, and AfterClear
        /// always runs.
        /// </summary>
        public void Clear(bool dodeselect)
        {
            _selectedObjectsDict.Clear();
            if (dodeselect)
            {
                foreach (T nd in _selectedObjects)
                {
                    DeSelectNode(nd);
                }
            }
            if (_selectedObjects.Count > 0)
            {
                _selectedObjects.Clear();
                if (__raiseSelChangeEvent) this.OnSelectionChanged();
            }
            AfterClear();
        }

        public void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// Hook that runs at the end of every Clear, including on an already-empty set.
        /// </summary>
        protected virtual void AfterClear()
        {
        }

        /// <summary>
        /// Returns a separate copy in insertion order, so the set can be changed while looping over
        /// the array.
        /// </summary>
        public T[] GetSelectionArray()
        {
            return _selectedObjects.ToArray();
        }

        /// <summary>
        /// Removes from both collections without events or visual changes. List.Remove scans
        /// linearly.
        /// </summary>
        protected void InnerRemove(T nd)
        {
            _selectedObjects.Remove(nd);
            _selectedObjectsDict.Remove(nd);
        }

        /// <summary>
        /// The order is: NodeSelected event, then the item's own OnSelect, then the post-selector's
        /// visual step.
        /// </summary>
        protected virtual void SelectNode(T nd)
        {
            this.OnSelectNode(nd);
            SelectingEntity(nd);
            _postSelect.SelectNode(nd);
        }

        protected virtual void SelectingEntity(T nd)
        {
            nd.OnSelect();
        }

        /// <summary>
        /// The event comes first, then the post-selector undoes the visual state, and the item's
        /// OnDeselect runs last.
        /// </summary>
        protected virtual void DeSelectNode(T nd)
        {
            OnDeselectNode(nd);

            _postSelect.DeSelectNode(nd);

            DeSelectingEntity(nd);
        }

        protected virtual void DeSelectingEntity(T nd)
        {
            nd.OnDeselect();
        }

        /// <summary>
        /// An item must pass the active pre-selector and report itself selectable.
        /// </summary>
        public bool CanSelect(T ir)
        {
            return _filter.CanSelect(ir) && _Selectable(ir);
        }

        /// <summary>
        /// Passing false skips the item's own Selectable check and uses only the filter.
        /// </summary>
        public bool CanSelect(T ir, bool testObjSelectability)
        {
            return _filter.CanSelect(ir) && (!testObjSelectability || _Selectable(ir));
        }

        protected virtual bool _Selectable(T b)
        {
            return b.Selectable;
        }

        #endregion

        #region Enumerable

        /// <summary>
        /// Enumerates the live list in insertion order. Adding or removing during the loop makes
        /// the List enumerator throw InvalidOperationException.
        /// </summary>
        public System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            return enumget();
        }

        private System.Collections.Generic.IEnumerator<T> enumget()
        {
            // List<T>.Enumerator is a struct, so the cast boxes it to the interface.
            return (System.Collections.Generic.IEnumerator<T>)_selectedObjects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return enumget();
        }
        #endregion

        #region IO
        /// <summary>
        /// Hook that runs after each push and after each pop. On a push it runs before any filter
        /// clearing.
        /// </summary>
        protected virtual void _OnSettingsChanged()
        { }

        /// <summary>
        /// Created on the first push; PopSettings treats null as empty.
        /// </summary>
        private Stack<SelFilterState> _States;

        public void PushSettings()
        {
            PushSettings(false);
        }

        /// <summary>
        /// The snapshot is taken before the optional ClearFilters, so popping restores the filters
        /// as they were before clearing.
        /// </summary>
        public void PushSettings(bool clear)
        {
            if (_States == null)
            {
                _States = new Stack<SelFilterState>();
            }
            SelFilterState a = new SelFilterState();
            PushingSettings(a);
            _States.Push(a);
            _OnSettingsChanged();
            if (clear)
                ClearFilters();
        }

        /// <summary>
        /// The lists are copied because ClearFilters and later edits change the live lists in
        /// place.
        /// </summary>
        protected virtual void PushingSettings(SelFilterState a)
        {
            a.typeList = new List<Type>(_typeFilterList);
            a.instList = new List<T>(_renderFilterList);
            a.SFT = _FilterType;
            a.ColorSelect = _coloredSelect;
            a.CustomFilterMethod = _customFilterMethod;
        }

        /// <summary>
        /// Does nothing when no settings were pushed.
        /// </summary>
        public void PopSettings()
        {
            if (_States == null || _States.Count == 0)
                return;
            SelFilterState a = _States.Pop();
            PoppingSettings(a);
            _OnSettingsChanged();
        }

        /// <summary>
        /// The saved lists are installed as they are, without copying. Assigning them before
        /// FilterType means the rebuilt selector reads the restored lists. Restoring a different
        /// ColoredSelect clears the current selection.
        /// </summary>
        protected virtual void PoppingSettings(SelFilterState a)
        {
            _typeFilterList = a.typeList;
            _renderFilterList = a.instList;
            FilterType = a.SFT;
            ColoredSelect = a.ColorSelect;
            CustomSelSetFilterMethod = a.CustomFilterMethod;
        }

        /// <summary>
        /// Empties the current lists in place, so a list set to null through the properties makes
        /// this throw. The flags go back to the constructor's default.
        /// </summary>
        public void ClearFilters()
        {
            FilterInstanceList.Clear();
            FilterTypeList.Clear();
            FilterType = SelectionFilterType.Not | SelectionFilterType.Type;
        }
        #endregion State Save/Rest

        /// <summary>
        /// Subclasses override this to report a raw post-selector; the base reports false.
        /// </summary>
        public virtual bool IsRawPostSelector()
        {
            return false;
        }

        /// <summary>
        /// Enumerates Elements of Type T that are exactly of Type OT.
        /// </summary>
        /// <typeparam name="OT">Entity Type to be returned by Enumerator</typeparam>
        /// <returns>Set contaning Objects of Type OT.</returns>
        public System.Collections.Generic.IEnumerable<OT> OfTypeExact<OT>() where OT : class, T
        {
            // Compares runtime types with ==, so subclasses of OT are skipped. If the set holds a
            // B and a D derived from B, OfTypeExact<B>() yields only the B. The walk is deferred
            // and runs over the live list.
            using (System.Collections.Generic.IEnumerator<T> enumerator = this.GetEnumerator())
            {
                T nd;
                Type ndtype;
                while (enumerator.MoveNext())
                {
                    nd = enumerator.Current;
                    ndtype = nd.GetType();
                    if (ndtype == typeof(OT))
                        yield return (nd as OT);
                }
            }
        }

        /// <summary>
        /// Saves the current settings first, so a later PopSettings brings back the previous
        /// filter. Without the Not flag the predicate's result is used as it is.
        /// </summary>
        public void UseCustomMethod(Predicate<T> canSelect)
        {
            PushSettings();
            FilterType = SelectionFilterType.UsingCustomMethod;
            CustomSelSetFilterMethod = canSelect;
        }

        #region SelectionFilters

        /// <summary>
        /// Snapshot of the filter settings kept on the push/pop stack.
        /// </summary>
        protected class SelFilterState
        {
            public List<Type> typeList;
            public List<T> instList;
            public SelectionFilterType SFT;
            public SelectionType ST;
            public bool ColorSelect;
            public Predicate<T> CustomFilterMethod;
        }

        private Stack<T> _rawSelection;

        /// <summary>
        /// Each item maps to itself, which gives constant-time membership checks alongside the
        /// ordered list. Both collections must always hold the same items.
        /// </summary>
        protected internal Dictionary<T, T> _selectedObjectsDict;
        /// <summary>
        /// Keeps insertion order for SelectedItem, enumeration and GetSelectionArray.
        /// </summary>
        protected List<T> _selectedObjects;

        protected List<Type> _typeFilterList;
        protected List<T> _renderFilterList;
        protected SelectionFilterType _FilterType;

        /// <summary>
        /// The active pre-selector consulted by CanSelect and rebuilt by the FilterType setter.
        /// </summary>
        protected SelectorPre _filter;
        protected SelectorPre _type;
        /// <summary>
        /// The active post-selector; SetUpPostSelector disposes the old one when replacing it.
        /// </summary>
        protected SelectorPost _postSelect;

        protected bool __raiseSelChangeEvent = true;

        protected Predicate<T> _customFilterMethod;

        #region Selectors

        /// <summary>
        /// Each selector reads the owning set's fields at call time, so list and flag changes apply
        /// without rebuilding it. Negative reflects the Not flag in the set's current FilterType.
        /// </summary>
        protected abstract class SelectorPre
        {
            public abstract bool CanSelect(T nd);

            protected BaseSelectionSet<T> _sel;

            public SelectorPre(BaseSelectionSet<T> sel)
            { _sel = sel; }

            protected bool Negative
            {
                get { return ((_sel._FilterType & SelectionFilterType.Not) != 0); }
            }

            protected bool SelTypeMatch(T nd)
            {
                return _sel.SelTypeMatch(nd);
            }
        }

        /// <summary>
        /// Without Not, only listed instances pass. With Not, listed instances are rejected:
        /// Negative true XOR contained true gives false. Contains uses the item's equality.
        /// </summary>
        protected class InstanceSelector : SelectorPre
        {
            public InstanceSelector(BaseSelectionSet<T> sel) : base(sel) { }

            public override bool CanSelect(T nd)
            {
                if (!SelTypeMatch(nd)) return false;
                if (_sel._renderFilterList == null) return true;

                bool hasnd = _sel._renderFilterList.Contains(nd);
                return (Negative ^ hasnd);
            }
        }

        /// <summary>
        /// Matches the runtime type exactly against the list, so a type derived from a listed type
        /// does not match.
        /// </summary>
        protected class TypeSelector : SelectorPre
        {
            public TypeSelector(BaseSelectionSet<T> sel) : base(sel) { }

            public override bool CanSelect(T nd)
            {
                if (!SelTypeMatch(nd)) return false;
                if (_sel._typeFilterList == null) return true;
                Type t = nd.GetType();

                bool hastype = _sel._typeFilterList.Contains(t);
                return (Negative ^ hastype);
            }
        }

        /// <summary>
        /// Exact type matches always count. Subclass matches count only when FilterType equals
        /// TypeExact with no other flag. For example, with list [B], an item of D derived from B
        /// passes under plain TypeExact but is not matched under Multiple|TypeExact.
        /// </summary>
        protected class VirtualTypeSelector : SelectorPre
        {
            public VirtualTypeSelector(BaseSelectionSet<T> sel) : base(sel) { }

            public override bool CanSelect(T nd)
            {
                if (!SelTypeMatch(nd)) return false;
                if (_sel._typeFilterList == null) return true;

                bool res = false;
                Type type = nd.GetType();
                foreach (Type t in _sel._typeFilterList)
                {
                    if (type == t)
                    {
                        res = true;
                        break;
                    }
                    if (_sel._FilterType == SelectionFilterType.TypeExact && type.IsSubclassOf(t))
                    {
                        res = true;
                        break;
                    }
                }
                return (Negative ^ res);
            }
        }

        /// <summary>
        /// Passes when the runtime type implements any listed interface, including inherited ones.
        /// Class types in the list never match.
        /// </summary>
        protected class InterfaceSelector : SelectorPre
        {
            public InterfaceSelector(BaseSelectionSet<T> sel) : base(sel) { }

            public override bool CanSelect(T nd)
            {
                if (!SelTypeMatch(nd)) return false;
                if (_sel._typeFilterList == null) return true;

                bool res = false;
                Type type = nd.GetType();
                Type[] ifaces = type.GetInterfaces();
                foreach (Type t in _sel._typeFilterList)
                {
                    foreach(Type t2 in ifaces)
                    {
                        if(t2 == t)
                        {
                            res = true;
                            break;
                        }
                    }
                    if(res)
                        break;
                }
                return (Negative ^ res);
            }
        }

        /// <summary>
        /// Unlike the other selectors, this skips SelTypeMatch. A null predicate accepts every item
        /// even when Not is set.
        /// </summary>
        protected class CustomSelector : SelectorPre
        {
            public CustomSelector(BaseSelectionSet<T> sel) : base(sel) { }
            public override bool CanSelect(T nd)
            {
                if (_sel.CustomSelSetFilterMethod == null) return true;
                bool res = _sel.CustomSelSetFilterMethod(nd);
                return (Negative ^ res);
            }

        }

        /// <summary>
        /// Combines sub-selectors with AND by default. With no sub-selectors, AND accepts and OR
        /// rejects. The FilterType setter never changes MergeStrategy, so a reused instance keeps
        /// its strategy.
        /// </summary>
        protected class MultiTypedSelector : SelectorPre
        {
            public enum Strategy { LogicalAND = 0, LogicalOR };

            private List<SelectorPre> _selectors;

            public Strategy MergeStrategy = Strategy.LogicalAND;

            public MultiTypedSelector(BaseSelectionSet<T> sel) : base(sel)
            {
                _selectors = new List<SelectorPre>();
                MergeStrategy = Strategy.LogicalAND;
            }

            public void AddSelector(SelectorPre sel)
            {
                _selectors.Add(sel);
            }

            public void RemoveSelector(SelectorPre sel)
            {
                _selectors.Remove(sel);
            }

            public void Clear()
            {
                _selectors.Clear();
            }

            public override bool CanSelect(T nd)
            {
                switch (MergeStrategy)
                {
                    case Strategy.LogicalAND:
                        {
                            foreach (SelectorPre sel in _selectors)
                                if (!sel.CanSelect(nd)) return (false);
                            return (true);
                        }
                    case Strategy.LogicalOR:
                        {
                            foreach (SelectorPre sel in _selectors)
                                if (sel.CanSelect(nd)) return (true);
                            return (false);
                        }
                }
                // Reached only for a MergeStrategy value outside the two defined members, which
                // then accepts.
                return (true);
            }
        }

        /// <summary>
        /// Decides how a selection is reflected visually and answers Selected.
        /// </summary>
        protected abstract class SelectorPost : IDisposable
        {
            public abstract bool Selected(T nd);
            public abstract void SelectNode(T nd);
            public abstract void DeSelectNode(T nd);
            protected delegate bool ActionDel(T br);
            protected BaseSelectionSet<T> _sel;
            public SelectorPost(BaseSelectionSet<T> sel)
            { _sel = sel; }

            public virtual void Dispose()
            {

            }

            /// <summary>
            /// Calls the delegate once; its boolean result is discarded.
            /// </summary>
            protected void DoAction(T r, ActionDel D)
            {
                D(r);
            }

        }

        /// <summary>
        /// ColoredSelect is read at each call. Because changing it clears the selection first,
        /// deselection always uses the same mode as selection.
        /// </summary>
        protected class NodeSelectorSel : SelectorPost
        {
            public NodeSelectorSel(BaseSelectionSet<T> sel) : base(sel) { }
            public override bool Selected(T nd)
            {
                if (nd == null || !_sel._selectedObjectsDict.ContainsKey(nd)) return false;
                return (true);
            }
            public override void SelectNode(T nd)
            {
                if (_sel.ColoredSelect)
                    DoAction(nd, _sel.SelectNodeImpl);
            }
            public override void DeSelectNode(T nd)
            {
                if (_sel.ColoredSelect)
                    DoAction(nd, _sel.DeSelectNodeImpl);
            }
        }

        /// <summary>
        /// Uses the highlight implementations instead of the selection ones.
        /// </summary>
        protected class NodeSelectorHl : SelectorPost
        {
            #region overrides

            public NodeSelectorHl(BaseSelectionSet<T> sel) : base(sel) { }
            public override bool Selected(T nd)
            {
                if (nd == null || !_sel._selectedObjectsDict.ContainsKey(nd)) return false;
                return (true);
            }
            public override void SelectNode(T nd)
            {
                if (DoHighLight(nd))
                    DoAction(nd, _sel.HighlightNodeImpl);
            }
            public override void DeSelectNode(T nd)
            {
                if (DoHighLight(nd))
                    DoAction(nd, _sel.DeHighlightNodeImpl);
            }
            #endregion
            /// <summary>
            /// Key points are highlighted even when ColoredSelect is off.
            /// </summary>
            private bool DoHighLight(T nd)
            {
                return (nd is IKeyPoint || _sel.ColoredSelect);
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Subclass hooks that apply or remove visual state. Their return values are ignored by
        /// DoAction.
        /// </summary>
        protected abstract bool SelectNodeImpl(T what);
        protected abstract bool DeSelectNodeImpl(T what);
        protected abstract bool HighlightNodeImpl(T what);
        protected abstract bool DeHighlightNodeImpl(T what);

        /// <summary>
        /// The first gate for the Instance, Type, TypeExact and interface selectors; CustomSelector
        /// does not call it.
        /// </summary>
        protected abstract bool SelTypeMatch(T nd);
    }
}
