using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library.Interfaces;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Base of the 3D renderables: a renderable over a <see cref="SceneNode"/> that holds its geometries,
    /// matrix, style and flags. The renderer draws the node; the renderable fills it with the geometries
    /// that <see cref="CreateGeometries"/> yields, and re-binds them in <see cref="SetUpGeometries"/>
    /// after the node was loaded.
    /// </summary>
    [SerializedClass("r_base")]
    public class BaseRenderable_New : RenderableBase, IRenderable, IWithRemovedFields
    {
        /// <summary>Last key handed out to a renderable without node (negative, apart from node IDs).</summary>
        private static long __lastKey;

        #region Serialized fields
        /// <summary>Key of the STEP data.</summary>
        [Serialized("stepguid")]
        protected internal string _STEPguid;

        /// <summary>BRep names.</summary>
        [Serialized("breps")]
        protected List<string> _exportList;
        #endregion

        #region Runtime fields
        /// <summary>The node holding geometries, matrix and style.</summary>
        [NonSerialized]
        protected SceneNode _SceneNode;

        /// <summary>Creation parameters (loading context).</summary>
        [NonSerialized]
        protected IRenderableParams _renderableParams;

        /// <summary>Name used while there is no node.</summary>
        [NonSerialized]
        protected string _Name;

        /// <summary>Colour used while there is no node.</summary>
        [NonSerialized]
        protected FlexColor _Color = FlexColor.White;

        /// <summary>The graphics types the renderable draws.</summary>
        [NonSerialized]
        protected GRAPH_TYPE _ContentType = GRAPH_TYPE.FACE;

        /// <summary>
        /// These are the pending update kinds. Update clears them before doing the work.
        /// </summary>
        [NonSerialized]
        private RenderableUpdateType _needUpdateFlags = RenderableUpdateType.None;

        /// <summary>
        /// Nesting depth of BeginEdit. While it is above 0, Update does nothing.
        /// </summary>
        [NonSerialized]
        private int _editDepth;

        [NonSerialized]
        private int _renderPriority;

        [NonSerialized]
        private float _transparency;

        [NonSerialized]
        private bool _ignoreNode;

        /// <summary>
        /// These are exactly the geometries that were subscribed, so unhooking detaches the same
        /// handlers even after the node's list has changed.
        /// </summary>
        [NonSerialized]
        private List<Geometry> _hookedGeometries;

        [NonSerialized]
        private FlexNamedColor _colorNamed = FlexNamedColor.Empty;
        #endregion

        #region Events
        /// <summary>Raised after the renderable was updated.</summary>
        public event EventHandler Updated;
        #endregion

        #region Constructors
        /// <summary>Creates a renderable without a node (used for deserialization and as scene root).</summary>
        public BaseRenderable_New()
        {
        }

        /// <summary>Creates a renderable with a new node in the loading context of the parameters.</summary>
        public BaseRenderable_New(IRenderableParams param)
            : this()
        {
            _renderableParams = param;
            CreateNode(param?.LoadingContext);
        }

        /// <summary>Creates a renderable with a new node, registered under the given key.</summary>
        public BaseRenderable_New(long refkey, IRenderableParams param)
            : this(param)
        {
            // The key is set before Register, so Register uses it instead of the node ID or a new
            // negative key.
            _gsId = refkey;
            Register();
        }
        #endregion

        #region Node
        /// <summary>Renderable type stored in the node; the factory creates the renderable from it on load.</summary>
        protected virtual RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.BaseRenderable; }
        }

        /// <summary>Creation parameters; for a loaded renderable the loading context of its node.</summary>
        public IRenderableParams RenderableParams
        {
            get
            {
                // The wrapper is created lazily from the node's context and then cached.
                if (_renderableParams == null && _SceneNode?.LoadingContext != null)
                    _renderableParams = new LoadingContextParams(_SceneNode.LoadingContext);
                return _renderableParams;
            }
        }

        /// <summary>The node holding geometries, matrix and style.</summary>
        public SceneNode Node
        {
            get { return _SceneNode; }
            set
            {
                // This check also ends the loop if the node's Renderable setter assigns Node back.
                if (_SceneNode == value)
                    return;
                _SceneNode = value;
                if (_SceneNode == null)
                    return;
                if (_SceneNode.Renderable != this)
                    _SceneNode.Renderable = this;
                SetUpGeometries();
            }
        }

        /// <summary>Creates the node in the given context and fills it with <see cref="CreateGeometries"/>.</summary>
        protected void CreateNode(LoadingContext context)
        {
            // The type and the back-reference are set before FillGeometries, so overrides of
            // CreateGeometries can already reach the node.
            _SceneNode = SceneNode.CreateNewNode(context);
            _SceneNode.RenderableType = RenderableType;
            _SceneNode.Renderable = this;
            FillGeometries();
            SyncFlagsToNode();
        }

        /// <summary>Replaces the node geometries with the created ones.</summary>
        private void FillGeometries()
        {
            // Handlers come off before the old geometries leave the node. Null results from
            // CreateGeometries are skipped.
            GeometryUpdated_Unhook();
            _SceneNode.Geometries.Clear();
            foreach (Geometry g in CreateGeometries())
            {
                if (g != null)
                    _SceneNode.Geometries.Add(g);
            }
            AfterCreateGeometries();
            AfterCreate();
        }

        /// <summary>The geometries of a new renderable.</summary>
        protected virtual IEnumerable<Geometry> CreateGeometries()
        {
            yield break;
        }

        /// <summary>Called after the created geometries were put into the node.</summary>
        protected virtual void AfterCreateGeometries()
        {
        }

        /// <summary>Binds the fields of the renderable to the geometries of a loaded node.</summary>
        protected virtual void SetUpGeometries()
        {
        }

        /// <summary>Calls <see cref="GeometryUpdated"/> whenever a geometry of the node changes.</summary>
        protected void GeometryUpdated_Hook()
        {
            // Unhooking first keeps repeated calls from subscribing the same handler twice.
            GeometryUpdated_Unhook();
            if (_SceneNode == null)
                return;
            _hookedGeometries = _SceneNode.Geometries.Where(g => g != null).ToList();
            foreach (Geometry g in _hookedGeometries)
                g.AfterUpdate += Geometry_AfterUpdate;
        }

        /// <summary>Stops the calls of <see cref="GeometryUpdated"/>.</summary>
        protected void GeometryUpdated_Unhook()
        {
            if (_hookedGeometries == null)
                return;
            foreach (Geometry g in _hookedGeometries)
                g.AfterUpdate -= Geometry_AfterUpdate;
            _hookedGeometries = null;
        }

        private void Geometry_AfterUpdate(object sender, EventArgs e)
        {
            GeometryUpdated(sender as Geometry);
        }

        /// <summary>Called after a geometry of the node changed.</summary>
        protected virtual void GeometryUpdated(Geometry geometry)
        {
            MakeDirty();
        }

        /// <summary>Writes the selection flags into the node.</summary>
        public void SyncFlagsToNode()
        {
            if (_SceneNode == null)
                return;
            SceneNodeFlags f = _SceneNode.Flags;
            // Flags not listed here keep their value in the node.
            f = _Selectable ? f | SceneNodeFlags.Selectable : f & ~SceneNodeFlags.Selectable;
            f = _Highlightable ? f | SceneNodeFlags.Highlightable : f & ~SceneNodeFlags.Highlightable;
            // This bit is inverted: a visible tree node clears TreeInvisible.
            f = _TreeNodeVisible ? f & ~SceneNodeFlags.TreeInvisible : f | SceneNodeFlags.TreeInvisible;
            f = _TransferSelectionAct ? f | SceneNodeFlags.TransferSelection : f & ~SceneNodeFlags.TransferSelection;
            _SceneNode.Flags = f;
        }

        /// <summary>Called by the node when it is disposed.</summary>
        /// <param name="disposeNode">Whether the renderable disposes the node too.</param>
        public void DisposeWithNode(bool disposeNode)
        {
            SceneNode node = _SceneNode;
            // The node is detached before Dispose, so disposal never reaches back into it. A node
            // that is already disposed is left alone.
            _SceneNode = null;
            Dispose();
            if (disposeNode && node != null && !node.IsDisposed)
                node.Dispose();
        }

        /// <summary>Style of the node.</summary>
        public Style Style
        {
            get { return _SceneNode?.Style; }
            set
            {
                // Without a node the style is dropped.
                if (_SceneNode == null)
                    return;
                _SceneNode.Style = value;
                OnStyleChanged();
            }
        }

        /// <summary>Called after the style was set.</summary>
        protected virtual void OnStyleChanged()
        {
            MakeDirty();
        }

        /// <summary>A style like the current one but with the given diffuse colour and alpha.</summary>
        protected virtual Style GetStyleByColor(FlexColor color)
        {
            // Without a style, a new internal style named after the renderable, or after its type,
            // is created.
            Style s = Style ?? new Style(Name ?? GetType().Name) { IsInternalStyle = true };
            return s.ChangeDiffuse(color, true).ChangeAlpha(color.A, false);
        }

        /// <summary>Material: the ID of the node style.</summary>
        public virtual Guid Material
        {
            get { return _SceneNode?.StyleId ?? Guid.Empty; }
            set
            {
                if (_SceneNode == null)
                    return;
                // Guid.Empty clears the style ID of the node instead of storing an empty ID.
                _SceneNode.SetStyleId(value == Guid.Empty ? (Guid?)null : value);
                OnMaterialChanged();
            }
        }

        /// <summary>Called after the material was set.</summary>
        protected virtual void OnMaterialChanged()
        {
            MakeDirty();
        }

        /// <summary>User properties of the node.</summary>
        public virtual PropertyList Properties
        {
            // Without a node each call returns a new empty list, and the setter ignores the value.
            get { return _SceneNode != null ? _SceneNode.UserProperties : new PropertyList(); }
            set
            {
                if (_SceneNode != null)
                    _SceneNode.UserProperties = value;
            }
        }
        #endregion

        #region Identity and names
        /// <summary>Gives the renderable a new identifier.</summary>
        public void CreateNewID(bool force, bool deregister, string newid)
        {
            // An existing ID is kept unless force is set. A null newid gives a new GUID.
            if (!force && !string.IsNullOrEmpty(_ID))
                return;
            if (deregister)
                RenderableConfig.RenderableCache.Remove(this);
            _ID = newid ?? Guid.NewGuid().ToString();
        }

        /// <summary>Name (kept in the node).</summary>
        public virtual string Name
        {
            get { return _SceneNode != null ? _SceneNode.Name : _Name; }
            set { SetName(value); }
        }

        /// <summary>Stores the name (in the node when there is one).</summary>
        protected void SetName(string name)
        {
            if (_SceneNode != null)
                _SceneNode.Name = name;
            else
                _Name = name;
            MakeDirty();
            OnAfterNameChanged();
        }

        /// <summary>Called after the name changed.</summary>
        protected virtual void OnAfterNameChanged()
        {
        }

        /// <summary>Names the renderable by <see cref="GetGeneratedName"/>, unless the name generator supplies a name.</summary>
        public virtual void GenerateName()
        {
            string name = GetGeneratedName();
            // The generator may replace the proposed name through ref.
            RenderableNameGenerator.Instance.OnNameNeeded(this, ref name);
            Name = name;
        }

        /// <summary>The name a new renderable gets.</summary>
        protected virtual string GetGeneratedName(string defaultName = null)
        {
            return defaultName ?? GetName();
        }

        /// <summary>The base of generated names: the type name.</summary>
        protected virtual string GetName()
        {
            return GetType().Name;
        }

        /// <summary>Names of the renderable and all its parents, separated by '/'.</summary>
        public string FullPath
        {
            get
            {
                IRenderable p = Parent;
                // A renderable without a name uses its ID, for example "root/Line".
                string own = Name ?? _ID;
                return p == null ? own : p.FullPath + "/" + own;
            }
        }

        /// <summary>Returns the name.</summary>
        public override string ToString()
        {
            return Name ?? GetType().Name;
        }
        #endregion

        #region Tree
        /// <summary>Parent: the renderable of the parent node, or the parent set without node.</summary>
        public IRenderable Parent
        {
            get
            {
                SceneNode p = _SceneNode?.Parent;
                return p != null ? p.Renderable : _parent;
            }
        }

        /// <summary>Renderables of the sub nodes and the children without node.</summary>
        public override IEnumerable<IRenderable> Children
        {
            get
            {
                // Node children come first, then those kept without a node. A new list is
                // returned, so callers may change the tree while they iterate.
                IEnumerable<IRenderable> fromNodes = _SceneNode == null
                    ? Enumerable.Empty<IRenderable>()
                    : _SceneNode.SubNodes.Select(n => (IRenderable)n.Renderable);
                return fromNodes.Concat(_children).ToList();
            }
        }

        /// <summary>Number of direct children.</summary>
        public int ChildCount
        {
            get { return Children.Count(); }
        }

        /// <summary>Number of all descendants.</summary>
        public int ChildAllCount
        {
            // Counts every descendant: two children with one child each give 4.
            get { return Children.Sum(c => 1 + c.ChildAllCount); }
        }

        /// <summary>Replaces the children.</summary>
        public void SetChildren(RenderableList list)
        {
            ClearChildrenOnly();
            foreach (IRenderable c in list ?? new RenderableList())
                AddChildOnly(c);
        }

        /// <summary>Adds a child: its node becomes a sub node of this node.</summary>
        /// <returns>False if the child is null, this renderable itself, or already a child.</returns>
        public virtual bool Add(IRenderable node)
        {
            if (node == null || node == this || Contains(node))
                return false;
            if (AddingCancelled(node))
                return false;
            // The child leaves its old parent before it is attached here.
            IRenderable old = node.Parent;
            if (old != null)
                old.Remove(node);
            if (RenderableConfig.Generate_names && string.IsNullOrEmpty(node.Name))
                node.GenerateName();
            AddChildOnly(node);
            // Registering and marking happen only in an attached tree. A detached subtree is
            // registered when it gets attached.
            if (Attached)
            {
                node.Register();
                node.ForEach(c => c.Register());
                MarkForDrawing(node);
                node.ForEach(MarkForDrawing);
                node.Update(false, true, false);
            }
            MakeDirty();
            return true;
        }

        /// <summary>Marks a renderable drawn into its segment (not by a node) for a complete redraw.</summary>
        private static void MarkForDrawing(IRenderable r)
        {
            // Node-backed renderables are skipped, because the node draws them.
            if (!(r is BaseRenderable_New))
                r._needUpdate = RenderableUpdateType.All;
        }

        /// <summary>Adds a child to the tree only.</summary>
        public void AddChildOnly(IRenderable what)
        {
            SceneNode child = (what as BaseRenderable_New)?.Node;
            // The node tree is used only when both sides have a node. Otherwise the child goes
            // into _children.
            if (_SceneNode != null && child != null)
                _SceneNode.Add(child);
            else
                _children.Add(what);
            what.SetParent(this);
        }

        /// <summary>Adds children.</summary>
        public void AddRange(IEnumerable<IRenderable> nodes)
        {
            foreach (IRenderable n in nodes.ToList())
                Add(n);
        }

        /// <summary>Removes a child (its node leaves this node).</summary>
        public virtual void Remove(IRenderable node)
        {
            if (node == null)
                return;
            SceneNode child = (node as BaseRenderable_New)?.Node;
            // The non-short-circuit | tries both lists, so a child held in either list is removed.
            bool removed = (_SceneNode != null && child != null && _SceneNode.Remove(child)) | _children.Remove(node);
            if (!removed)
                return;
            if (node.Attached)
            {
                GraphicsLibrary lib = GraphicsLibrary.Instance;
                // Descendants are deregistered before the child itself.
                node.ForEach(c => lib._Remove(c));
                lib._Remove(node);
            }
            node.SetParent(null);
            MakeDirty();
        }

        /// <summary>Removes children.</summary>
        public void Remove(IEnumerable<IRenderable> children)
        {
            foreach (IRenderable c in children.ToList())
                Remove(c);
        }

        /// <summary>Removes all children.</summary>
        public void ClearChildren()
        {
            Remove(Children.ToList());
        }

        /// <summary>Empties the child lists without deregistering.</summary>
        public void ClearChildrenOnly()
        {
            // Children leave both lists without deregistering from the graphics library.
            if (_SceneNode != null)
            {
                foreach (SceneNode n in _SceneNode.SubNodes.ToList())
                    _SceneNode.Remove(n);
            }
            foreach (IRenderable c in _children)
                c.SetParent(null);
            _children.Clear();
        }

        /// <summary>Removes all children and the own geometries.</summary>
        public void Clear_All()
        {
            ClearChildren();
            DeleteContent(false);
        }

        /// <summary>Moves a child of this renderable under another parent.</summary>
        public void MoveRenderable(IRenderable ParentNew, IRenderable what)
        {
            SceneNode child = (what as BaseRenderable_New)?.Node;
            if (_SceneNode != null && child != null)
                _SceneNode.Remove(child);
            _children.Remove(what);
            ParentNew.AddChildOnly(what);
            MakeDirty();
        }

        /// <summary>Runs the action on all descendants (depth first, this renderable excluded).</summary>
        public override void ForEach(Action<IRenderable> action)
        {
            foreach (IRenderable c in Children)
            {
                action(c);
                c.ForEach(action);
            }
        }

        /// <summary>Runs the action on the direct children only.</summary>
        public void ForEachExcl(Action<IRenderable> action)
        {
            foreach (IRenderable c in Children)
                action(c);
        }

        /// <summary>Runs the predicate on all descendants; a false result skips the descendants of that child.</summary>
        public void ForEach_Ex(Predicate<IRenderable> action)
        {
            foreach (IRenderable c in Children)
            {
                if (action(c))
                    c.ForEach_Ex(action);
            }
        }
        #endregion

        #region Registration and update
        /// <summary>Registers the renderable in the graphics library, under the internal ID of its node when it has one.</summary>
        public void Register()
        {
            GraphicsLibrary lib = GraphicsLibrary.Instance;
            // A _gsId of 0 means unassigned. The node's internal ID is preferred, and a new
            // negative key is used only without one.
            if (_gsId == 0)
                _gsId = _SceneNode != null && _SceneNode.InternalId != 0 ? _SceneNode.InternalId : NewKey(lib);
            lib._Register(this, _gsId);
            if (RenderableConfig.InitialRegisterInHash)
                RenderableConfig.RenderableCache.Add(this);
        }

        /// <summary>A key not used in the graphics library yet, for renderables without node.</summary>
        private static long NewKey(GraphicsLibrary lib)
        {
            // The key counts down past keys already in use, so keys handed out here never collide
            // in the library.
            do
            {
                __lastKey--;
            }
            while (lib.Contains(__lastKey));
            return __lastKey;
        }

        /// <summary>The pending update.</summary>
        public RenderableUpdateType _needUpdate
        {
            get { return _needUpdateFlags; }
            set { _needUpdateFlags = value; }
        }

        /// <summary>
        /// Performs the pending update: geometries are created again, flags written into the node;
        /// the node carries the matrix itself.
        /// </summary>
        public override void Update(bool recurse, bool recurseChildren, bool doDirty)
        {
            // Inside an edit batch, nothing runs, including recursion; EndEdit catches up.
            if (_editDepth > 0)
                return;
            RenderableUpdateType type = _needUpdateFlags;
            // Without a node the flags stay pending.
            if (type != RenderableUpdateType.None && _SceneNode != null)
            {
                // The flags are cleared before the work, so flags set during it stay pending for
                // the next update.
                _needUpdateFlags = RenderableUpdateType.None;
                if ((type & RenderableUpdateType.Geometry) != 0)
                {
                    FillGeometries();
                    // Key points are reset after the rebuild so that they are computed again from
                    // the new geometries.
                    _KeyPoints = null;
                }
                if ((type & RenderableUpdateType.Properties) != 0)
                    SyncFlagsToNode();
                _SceneNode.RaiseAfterUpdate();
                if (doDirty)
                    MakeDirty();
                if (__raiseevents && RenderableConfig.RaiseUpdateEvent)
                    Updated?.Invoke(this, EventArgs.Empty);
            }
            // Recursion goes only down to children and only up to the parent, so calls never
            // bounce back and forth.
            if (recurseChildren)
            {
                foreach (IRenderable c in Children)
                    c.Update(false, true, doDirty);
            }
            if (recurse && Parent != null)
                Parent.Update(true, false, doDirty);
        }

        /// <summary>Opens the segment of the renderable in the graphics library.</summary>
        public void Open()
        {
            GraphicsLibrary.Instance.OpenSegment(this);
        }

        /// <summary>Removes the geometries of the node.</summary>
        public void DeleteContent(bool open)
        {
            if (_SceneNode == null)
                return;
            GeometryUpdated_Unhook();
            _SceneNode.Geometries.Clear();
        }

        /// <summary>Whether the node has no geometry.</summary>
        public bool IsEmpty()
        {
            return _SceneNode == null || _SceneNode.Geometries.Count == 0;
        }

        /// <summary>Tesselates the drawn geometry into shells.</summary>
        public void Tesselate()
        {
            GraphicsLibrary.Instance.Tesselate(this);
        }

        /// <summary>Makes the renderable a passive decoration: not selectable, not highlightable, not in the tree.</summary>
        public void MortifyRenderable(bool visible)
        {
            _Selectable = false;
            _Highlightable = false;
            _TreeNodeVisible = false;
            _disabledActions = RenderableActionType.All;
            SyncFlagsToNode();
            Visible = visible;
        }
        #endregion

        #region Appearance
        /// <summary>Colour: the diffuse colour and alpha of the style.</summary>
        public virtual FlexColor Color
        {
            get
            {
                Style s = Style;
                // The style's diffuse colour wins over _Color, and a missing alpha counts as 1.
                if (s == null || !s.Diffuse.HasValue)
                    return _Color;
                return new FlexColor(s.Diffuse.Value, s.Alpha ?? 1f);
            }
            set
            {
                // _Color is stored even with a node, so it remains the fallback if the style has
                // no diffuse colour.
                _Color = value;
                if (_SceneNode != null)
                    Style = GetStyleByColor(value);
                MakeDirty();
            }
        }

        /// <summary>The named colour last set; setting it sets <see cref="Color"/>.</summary>
        public FlexNamedColor ColorNamed
        {
            get { return _colorNamed; }
            set
            {
                _colorNamed = value;
                FlexColor c;
                // An unknown named colour is still stored but leaves Color unchanged.
                if (FlexColor.Colors.TryGetValue(value, out c))
                    Color = c;
            }
        }

        /// <summary>Colour command for the property grid.</summary>
        public virtual RendColor ColorCMD
        {
            get { return new RendColor(this); }
        }

        /// <summary>Transparency (0 opaque .. 1 invisible), kept as the style alpha.</summary>
        public float Transparency
        {
            get { return _transparency; }
            set
            {
                _transparency = value;
                if (_SceneNode != null)
                    Style = (Style ?? new Style(Name ?? GetType().Name) { IsInternalStyle = true }).ChangeAlpha(1f - value, true);
            }
        }

        /// <summary>Visibility of the node.</summary>
        public virtual bool Visible
        {
            // Without a node the renderable counts as visible.
            get { return _SceneNode == null || _SceneNode.IsVisible; }
            set
            {
                if (_SceneNode != null)
                    _SceneNode.IsVisible = value;
            }
        }

        /// <summary>The graphics types the renderable draws.</summary>
        public GRAPH_TYPE ContentType
        {
            get { return _ContentType; }
            set { _ContentType = value; }
        }

        /// <summary>Drawing priority.</summary>
        public int RenderPriority
        {
            get { return _renderPriority; }
            set { _renderPriority = value; }
        }

        /// <summary>Whether the renderable is left out of the structure (tree, selection).</summary>
        public bool IgnoreNode
        {
            get { return _ignoreNode; }
            set { _ignoreNode = value; }
        }

        /// <summary>Called before the control colours the renderable; true if it coloured itself.</summary>
        public bool OnChangingColor(FlexColor color, bool set)
        {
            return false;
        }

        /// <summary>Called after the control coloured the renderable.</summary>
        public void OnChangedColor(FlexColor color, bool set)
        {
        }
        #endregion

        #region Selection
        /// <summary>Whether the renderable may be selected.</summary>
        public virtual bool Selectable
        {
            get { return _Selectable; }
            set
            {
                _Selectable = value;
                SyncFlagsToNode();
            }
        }

        /// <summary>Whether the renderable may be highlighted.</summary>
        public virtual bool Highlightable
        {
            get { return _Highlightable; }
            set
            {
                _Highlightable = value;
                SyncFlagsToNode();
            }
        }

        /// <summary>Whether the renderable shows in the tree view.</summary>
        public virtual bool TreeNodeVisible
        {
            get { return _TreeNodeVisible; }
            set
            {
                _TreeNodeVisible = value;
                SyncFlagsToNode();
            }
        }

        /// <summary>Whether selecting this renderable selects its parent.</summary>
        public bool TransferSelection
        {
            get { return _TransferSelectionAct; }
            set
            {
                _TransferSelectionAct = value;
                SyncFlagsToNode();
            }
        }
        #endregion

        #region Actions
        #endregion

        #region Dirty tracking and editing
        /// <summary>Starts a batch of changes: updates wait for <see cref="EndEdit"/>.</summary>
        public void BeginEdit()
        {
            _editDepth++;
        }

        /// <summary>Ends a batch of changes and performs the pending update.</summary>
        public void EndEdit()
        {
            // The depth never drops below 0. The update runs only when the outermost EndEdit is
            // reached and something is pending.
            if (_editDepth > 0)
                _editDepth--;
            if (_editDepth == 0 && _needUpdateFlags != RenderableUpdateType.None)
                Update(false, false, true);
        }
        #endregion

        #region Bounds and transform
        /// <summary>Bounding box of this renderable and its children (local coordinates).</summary>
        public virtual Box BoundingBox
        {
            get { return this.ComputeBoundingBox(); }
        }

        /// <summary>Bounding box of the drawing in the node's coordinates, as the renderer knows it.</summary>
        public virtual Box BoundingBoxLocal
        {
            get { return Attached ? GraphicsLibrary.Instance.GetBoundingBoxLocal(this) : Box.Invalid; }
        }

        /// <summary>Bounding sphere around <see cref="BoundingBox"/>.</summary>
        public virtual Sphere BoundingSphere
        {
            get
            {
                Box b = BoundingBox;
                if (!b.IsValid())
                    return Sphere.Invalid;
                // The radius is half the box diagonal: a box from (0,0,0) to (2,2,1) has diagonal
                // 3 and radius 1.5.
                return new Sphere(b.Center, (b.max - b.min).Length * 0.5f);
            }
        }

        /// <summary>Whether the renderable counts for the bounding box of the scene.</summary>
        public virtual bool UseForBoundingBox
        {
            get { return Visible; }
        }

        /// <summary>Net transform of the node.</summary>
        public virtual Matrix4Transform Transform
        {
            get
            {
                // Without a node the transform is the identity, and setting it is ignored.
                if (_SceneNode == null)
                    return new Matrix4Transform(Matrix4.Identity);
                return new Matrix4Transform(_SceneNode.NetMatrix);
            }
            set
            {
                if (_SceneNode == null)
                    return;
                SceneNode p = _SceneNode.Parent;
                // The given matrix is the world matrix. It is made local by applying the inverse
                // of the parent's net matrix first.
                Matrix4 local = p != null ? p.NetMatrix.Inverse() * value.Matrix : value.Matrix;
                SetNodeMatrix(local);
            }
        }

        /// <summary>Sets the local matrix of the node.</summary>
        protected void SetNodeMatrix(Matrix4 m)
        {
            if (_SceneNode == null)
                return;
            // The node stores translation, rotation and scale as separate parts.
            _SceneNode.SetMatrix(m.Translation, m.Rotation, m.Scale);
            MakeDirty();
        }

        /// <summary>Translation of the node.</summary>
        public virtual Vector3 Translation
        {
            get { return _SceneNode != null ? _SceneNode.Translation : Vector3.Zero; }
            set
            {
                if (_SceneNode == null)
                    return;
                _SceneNode.Translation = value;
                MakeDirty();
            }
        }

        /// <summary>Scale of the node.</summary>
        public virtual Vector3 Scale
        {
            get { return _SceneNode != null ? _SceneNode.Scale : Vector3.Ones; }
            set
            {
                if (_SceneNode == null)
                    return;
                _SceneNode.Scale = value;
                MakeDirty();
            }
        }

        /// <summary>Origin of the renderable in world coordinates.</summary>
        public virtual Point3 Origin
        {
            get { return NetOrigin; }
        }

        /// <summary>Origin of the renderable in world coordinates (the translation of the net matrix).</summary>
        public Point3 NetOrigin
        {
            get { return _SceneNode != null ? _SceneNode.NetMatrix * Point3.Zero : Point3.Zero; }
        }

        /// <summary>Applies the matrix after the local matrix of the node.</summary>
        public virtual void TransformBy(Matrix4 m)
        {
            if (_SceneNode == null)
                return;
            SetNodeMatrix(m * _SceneNode.Matrix);
        }
        #endregion

        #region Key points
        /// <summary>Fills <see cref="_KeyPoints"/> (node coordinates); the base renderable has the origin.</summary>
        protected override void CreateKeyPoints()
        {
            // The list is reused, so the base leaves it empty.
            if (_KeyPoints == null)
                _KeyPoints = new List<Point3>();
            else
                _KeyPoints.Clear();
        }

        /// <summary>Transform from key point coordinates to world coordinates: the net matrix of the node.</summary>
        protected override Matrix4 KeyPointsTransform
        {
            get { return _SceneNode != null ? _SceneNode.NetMatrix : Matrix4.Identity; }
        }

        /// <summary>Creates a key point renderable; the 3D key point by default.</summary>
        protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
        {
            return new KeyPoint_NEW(position, parent, index, _renderableParams);
        }
        #endregion

        #region Life cycle hooks
        /// <summary>Called before the renderable is deleted by the user: the node is marked deleted.</summary>
        public virtual void BeforeDelete()
        {
            if (_SceneNode != null)
                _SceneNode.IsDeleted = true;
        }

        /// <summary>Called after a deletion was undone: the node is no longer deleted.</summary>
        public virtual void AfterDeleteUndo()
        {
            if (_SceneNode != null)
                _SceneNode.IsDeleted = false;
        }

        /// <summary>Removes the renderable from its parent and the graphics library and disposes it with its node.</summary>
        public void Destroy()
        {
            IRenderable p = Parent;
            // Leaving the parent already deregisters the renderable. A root is deregisters
            // directly only when attached.
            if (p != null)
                p.Remove(this);
            else if (Attached)
                GraphicsLibrary.Instance._Remove(this);
            // Only children without a node are destroyed here, one by one, before the node itself
            // is disposed.
            foreach (IRenderable c in _children.ToList())
                c.Destroy();
            DisposeWithNode(true);
        }

        /// <summary>Releases links and event handlers.</summary>
        public override void Dispose()
        {
            GeometryUpdated_Unhook();
            base.Dispose();
            // Subscribers are dropped after the base dispose.
            Updated = null;
        }
        #endregion

        #region Serialization
        /// <summary>Restores the runtime state after the renderable was read.</summary>
        public virtual void AfterDeserialize()
        {
            // Defaults for runtime fields that are not serialized. A missing ID gets a new GUID.
            if (_children == null)
                _children = new RenderableList();
            _CurrentContent = GRAPH_TYPE.NONE;
            __raiseevents = true;
            _qualityEnabled = true;
            _raiseEventOnDataModified = true;
            _selectableType = SelectionType.Entity;
            if (string.IsNullOrEmpty(_ID))
                _ID = Guid.NewGuid().ToString();
            // files written before the node held the data: the loader names the context of the new node
            if (_SceneNode == null && LoadingContext.GetLoadingContextFunc != null)
                CreateNode(LoadingContext.GetLoadingContextFunc());
        }

        /// <summary>Kind of object on the clipboard.</summary>
        public virtual FlexClipboard.Type ClipBoardObjectType
        {
            get { return FlexClipboard.Type.R3D; }
        }

        /// <summary>Clones the renderable with new IDs.</summary>
        public override IRenderable Clone(out Dictionary<string, string> vocab)
        {
            List<BaseRenderable_New> clones = new CloneRndr<BaseRenderable_New>().Clone(new List<BaseRenderable_New> { this }, true, out vocab);
            // Null when the cloner returns nothing.
            return clones.Count > 0 ? clones[0] : null;
        }
        #endregion

        #region STEP, BRep and safety data
        /// <summary>Key of the STEP data.</summary>
        public override string StepGUID
        {
            get { return _STEPguid; }
            set { _STEPguid = value; }
        }

        /// <summary>BRep names.</summary>
        public override List<string> BRepList
        {
            get { return _exportList; }
            set { _exportList = value; }
        }

        /// <summary>The extra binary data: the imported shell of the node as the shell loader reads it back (a leading 0 when there is none).</summary>
        public override byte[] FillSafetyData()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                ImportedShellGeometry shell = ImportedShell();
                // The layout is an int flag, 1 or 0, and with a shell four arrays: vertices,
                // indices, normals, texture coordinates.
                w.Write(shell != null ? 1 : 0);
                if (shell != null)
                {
                    CopyShellArray(shell.VerticeR, w, 3);
                    CopyShellArray(shell.IndicesR, w, 1);
                    CopyShellArray(shell.NormalsR, w, 3);
                    CopyShellArray(shell.TexCoordsR, w, 3);
                    // The readers are released after their data is copied.
                    shell.DisposeReaders();
                }
                w.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>The imported shell of the node with its data ready to read, or null.</summary>
        private ImportedShellGeometry ImportedShell()
        {
            if (_SceneNode == null)
                return null;
            foreach (IGeometryReference gr in _SceneNode.Geometries.OfType<IGeometryReference>())
            {
                // The first shell with readable data is used. Readers that are not ready are
                // activated through the node's loader.
                if (gr.GetSharedGeometry(_SceneNode) is ImportedShellGeometry shell
                    && (shell.VerticeR != null || (_SceneNode.Loader != null && shell.Activate(_SceneNode))))
                    return shell;
            }
            return null;
        }

        /// <summary>Copies an array of a shell geometry (its count of numbers, then the numbers) as its count of items of the given size and the numbers.</summary>
        private static void CopyShellArray(BinaryReader r, BinaryWriter w, int itemSize)
        {
            // A null reader writes a count of 0 and no data.
            int n = r != null ? r.ReadInt32() : 0;
            // The count is written in items and the data as 4-byte numbers: 9 numbers with item
            // size 3 write 3, then 36 bytes.
            w.Write(n / itemSize);
            if (n > 0)
                w.Write(r.ReadBytes(4 * n));
        }

        /// <summary>Writes the extra binary data to a stream.</summary>
        public virtual void FillSafetyData(Stream where)
        {
            byte[] b = FillSafetyData();
            where.Write(b, 0, b.Length);
        }

        /// <summary>Nothing to restore: the loader of the node reads the data written by <see cref="FillSafetyData()"/>.</summary>
        public virtual void LoadFromSafetyData(byte[] userdata)
        {
        }

        /// <summary>Writes the renderable with its children to a file.</summary>
        public void WriteFlp(string filename, bool CleanSTEPInfo)
        {
            var csm = new ControlSceneManager(this, false);
            csm.CleanSTEPInfo = CleanSTEPInfo;
            IFlexWriter fw = FileManager.OpenUpdate(filename, FlexStreamFileType.Instances, false);
            // When the file cannot be opened, nothing is written and no error is raised.
            if (fw == null)
                return;
            csm.Save(fw, "MainStruct", true, false);
            FileManager.FinalizeWriterStream(fw);
        }
        #endregion
    }
}
