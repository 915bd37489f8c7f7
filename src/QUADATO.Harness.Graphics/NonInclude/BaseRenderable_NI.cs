using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library.Interfaces;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.NonInclude
{
    /// <summary>
    /// Base of the 2D (non-included, immediate-mode) renderables: a node of the renderable tree
    /// that draws itself into its own segment of the <see cref="GraphicsLibrary"/>.
    /// </summary>
    /// <remarks>
    /// <see cref="Update()"/> opens the segment, lets the subclass draw it in <see cref="Create"/>,
    /// and applies colour, matrix and visibility, as far as <see cref="_needUpdate"/> asks for.
    /// </remarks>
    [SerializedClass("br_ni")]
    public class BaseRenderable_NI : RenderableBase, IRenderable, IWithRemovedFields
    {
        #region Static
        /// <summary>Last key handed out to a renderable of this line.</summary>
        private static long __lastKey;

        /// <summary>Raised whenever a renderable asks for an update.</summary>
        public static event EventHandler UpdatePending;
        #endregion

        #region Serialized fields
        /// <summary>User name.</summary>
        [Serialized("name")]
        protected string _Name;

        /// <summary>Colour.</summary>
        [Serialized("color")]
        protected FlexColor _Color = FlexColor.Black;

        /// <summary>Transparency (0 opaque .. 1 invisible).</summary>
        [Serialized("transp")]
        protected float _transparency;

        /// <summary>Visibility.</summary>
        [Serialized("vis")]
        protected bool _visible = true;

        /// <summary>The graphics types the renderable draws.</summary>
        [Serialized("ctype")]
        protected GRAPH_TYPE _ContentType = GRAPH_TYPE.LINE;

        /// <summary>Drawing priority within the parent.</summary>
        [Serialized("prio")]
        protected int _RenderPriority;

        /// <summary>Writes and reads <see cref="RenderableBase._disabledActions"/> under its persistence key.</summary>
        [Serialized("disact")]
        private RenderableActionType DisabledActionsStored
        {
            get { return _disabledActions; }
            set { _disabledActions = value; }
        }

        /// <summary>Key of the STEP data of this renderable.</summary>
        [Serialized("stepguid")]
        protected string _stepGuid;

        /// <summary>BRep names.</summary>
        [Serialized("breps")]
        protected List<string> _brepList;

        /// <summary>Whether the renderable is drawn at all.</summary>
        [Serialized("ignore")]
        protected bool _ignoreNode;
        #endregion

        #region Runtime fields
        /// <summary>Pending update.</summary>
        [NonSerialized]
        private RenderableUpdateType _needUpdateFlags = RenderableUpdateType.All;

        /// <summary>Nesting depth of <see cref="BeginEdit"/>.</summary>
        [NonSerialized]
        private int _editDepth;
        #endregion

        #region Events
        /// <summary>Raised after the renderable was redrawn.</summary>
        public event EventHandler Updated;
        #endregion

        #region Constructors
        /// <summary>Creates an unregistered renderable.</summary>
        public BaseRenderable_NI()
        {
        }

        /// <summary>Creates a renderable registered under the given key of the graphics library.</summary>
        public BaseRenderable_NI(long refkey)
            : this()
        {
            _gsId = refkey;
            Register();
        }
        #endregion

        #region Identity and names
        /// <summary>Gives the renderable a new identifier.</summary>
        /// <param name="force">Also when it has one already.</param>
        /// <param name="deregister">Remove the old identifier from the renderable cache.</param>
        /// <param name="newid">The new identifier, null for a new GUID.</param>
        public void CreateNewID(bool force, bool deregister, string newid)
        {
            if (!force && !string.IsNullOrEmpty(_ID))
                return;
            if (deregister)
                RenderableConfig.RenderableCache.Remove(this);
            _ID = newid ?? Guid.NewGuid().ToString();
        }

        /// <summary>User name.</summary>
        public virtual string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                MakeDirty();
            }
        }

        /// <summary>Names the renderable after its type, unless the name generator supplies a name.</summary>
        public virtual void GenerateName()
        {
            string name = GetType().Name;
            RenderableNameGenerator.Instance.OnNameNeeded(this, ref name);
            _Name = name;
        }

        /// <summary>Names of the renderable and all its parents, separated by '/'.</summary>
        public string FullPath
        {
            get { return _parent == null ? (_Name ?? _ID) : _parent.FullPath + "/" + (_Name ?? _ID); }
        }

        /// <summary>Returns the name.</summary>
        public override string ToString()
        {
            return _Name ?? GetType().Name;
        }
        #endregion

        #region Tree
        /// <summary>Parent.</summary>
        public IRenderable Parent
        {
            get { return _parent; }
        }

        /// <summary>Direct children.</summary>
        public override IEnumerable<IRenderable> Children
        {
            get { return _children; }
        }

        /// <summary>Number of direct children.</summary>
        public int ChildCount
        {
            get { return _children.Count; }
        }

        /// <summary>Number of all descendants.</summary>
        public int ChildAllCount
        {
            get { return _children.Sum(c => 1 + c.ChildAllCount); }
        }

        /// <summary>Replaces the children.</summary>
        public void SetChildren(RenderableList list)
        {
            _children = list ?? new RenderableList();
            foreach (IRenderable c in _children)
                c.SetParent(this);
        }

        /// <summary>Adds a child (taking it from its former parent) and draws it when this renderable is attached.</summary>
        /// <returns>False if the child is null, this renderable itself, or already a child.</returns>
        public virtual bool Add(IRenderable node)
        {
            if (node == null || node == this || _children.Contains(node))
                return false;
            if (AddingCancelled(node))
                return false;
            if (node.Parent != null)
                node.Parent.Remove(node);
            if (RenderableConfig.Generate_names && string.IsNullOrEmpty(node.Name))
                node.GenerateName();
            _children.Add(node);
            node.SetParent(this);
            if (Attached)
            {
                node.Register();
                node.ForEach(c => c.Register());
                node._needUpdate = RenderableUpdateType.All;
                node.ForEach(c => c._needUpdate = RenderableUpdateType.All);
                node.Update(false, true, false);
            }
            MakeDirty();
            return true;
        }

        /// <summary>Adds a child to the list only: no parent change, no drawing.</summary>
        public void AddChildOnly(IRenderable what)
        {
            _children.Add(what);
            what.SetParent(this);
        }

        /// <summary>Adds children.</summary>
        public void AddRange(IEnumerable<IRenderable> nodes)
        {
            foreach (IRenderable n in nodes.ToList())
                Add(n);
        }

        /// <summary>Removes a child and its drawing.</summary>
        public virtual void Remove(IRenderable node)
        {
            if (node == null || !_children.Remove(node))
                return;
            if (node.Attached)
            {
                GraphicsLibrary lib = GraphicsLibrary.Instance;
                lib.Delete(node);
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

        /// <summary>Removes all children and their drawings.</summary>
        public void ClearChildren()
        {
            Remove(_children.ToList());
        }

        /// <summary>Empties the child list only: no drawing is touched.</summary>
        public void ClearChildrenOnly()
        {
            foreach (IRenderable c in _children)
                c.SetParent(null);
            _children.Clear();
        }

        /// <summary>Removes all children and the own drawing.</summary>
        public void Clear_All()
        {
            ClearChildren();
            if (Attached)
                DeleteContent(true);
        }

        /// <summary>Moves a child of this renderable under another parent, keeping its drawing.</summary>
        public void MoveRenderable(IRenderable ParentNew, IRenderable what)
        {
            if (what.Attached && ParentNew.Attached)
                GraphicsLibrary.Instance.MoveRenderableByKey(ParentNew, what);
            _children.Remove(what);
            ParentNew.AddChildOnly(what);
            MakeDirty();
        }

        /// <summary>Runs the action on all descendants (depth first, this renderable excluded).</summary>
        public override void ForEach(Action<IRenderable> action)
        {
            foreach (IRenderable c in _children.ToList())
            {
                action(c);
                c.ForEach(action);
            }
        }

        /// <summary>Runs the action on the direct children only.</summary>
        public void ForEachExcl(Action<IRenderable> action)
        {
            foreach (IRenderable c in _children.ToList())
                action(c);
        }

        /// <summary>Runs the predicate on all descendants; a false result skips the descendants of that child.</summary>
        public void ForEach_Ex(Predicate<IRenderable> action)
        {
            foreach (IRenderable c in _children.ToList())
            {
                if (action(c))
                    c.ForEach_Ex(action);
            }
        }
        #endregion

        #region Registration
        /// <summary>Registers the renderable in the graphics library, with a new key if it has none.</summary>
        public void Register()
        {
            GraphicsLibrary lib = GraphicsLibrary.Instance;
            if (_gsId == 0)
                _gsId = NewKey(lib);
            lib._Register(this, _gsId);
            if (RenderableConfig.InitialRegisterInHash)
                RenderableConfig.RenderableCache.Add(this);
        }

        /// <summary>A key not used in the graphics library yet.</summary>
        protected static long NewKey(GraphicsLibrary lib)
        {
            do
            {
                __lastKey++;
            }
            while (lib.Contains(__lastKey));
            return __lastKey;
        }
        #endregion

        #region Drawing
        /// <summary>The pending update.</summary>
        public RenderableUpdateType _needUpdate
        {
            get { return _needUpdateFlags; }
            set { _needUpdateFlags = value; }
        }

        /// <summary>Marks the given update as pending and performs it unless an edit is in progress.</summary>
        protected void _TryUpdate(RenderableUpdateType type)
        {
            _needUpdateFlags |= type;
            if (__raiseevents)
                UpdatePending?.Invoke(this, EventArgs.Empty);
            if (_editDepth == 0 && Attached)
                Update(false, false, true);
        }

        /// <summary>Marks the given update as pending and performs it at once.</summary>
        public void ForceUpdate(RenderableUpdateType type)
        {
            _needUpdateFlags |= type;
            Update(false, false, true);
        }

        /// <summary>Redraws a child completely.</summary>
        protected void _TryUpdateChild(IRenderable child)
        {
            if (child == null)
                return;
            child._needUpdate |= RenderableUpdateType.All;
            if (_editDepth == 0 && child.Attached)
                child.Update(false, true, true);
        }

        /// <summary>Performs the pending update.</summary>
        /// <param name="recurse">Update the parents afterwards.</param>
        /// <param name="recurseChildren">Update the descendants too.</param>
        /// <param name="doDirty">Mark the renderable dirty when something was redrawn.</param>
        public override void Update(bool recurse, bool recurseChildren, bool doDirty)
        {
            if (!Attached || _editDepth > 0)
                return;
            RenderableUpdateType type = _needUpdateFlags;
            if (type != RenderableUpdateType.None)
            {
                _needUpdateFlags = RenderableUpdateType.None;
                GraphicsLibrary lib = GraphicsLibrary.Instance;
                lib.OpenSegment(this);
                if ((type & RenderableUpdateType.Geometry) != 0)
                {
                    lib.DeleteGeometry(this, false);
                    if (!_ignoreNode)
                    {
                        BeforeCreate();
                        Create();
                        AfterCreate();
                    }
                    _KeyPoints = null;
                }
                if ((type & RenderableUpdateType.Matrix) != 0)
                    ApplyMatrix(lib);
                if ((type & (RenderableUpdateType.Properties | RenderableUpdateType.Geometry)) != 0)
                    ApplyProperties(lib);
                lib.CloseSegment();
                if (doDirty)
                    MakeDirty();
                if (__raiseevents && RenderableConfig.RaiseUpdateEvent)
                    Updated?.Invoke(this, EventArgs.Empty);
            }
            if (recurseChildren)
            {
                foreach (IRenderable c in _children.ToList())
                    c.Update(false, true, doDirty);
            }
            if (recurse && _parent != null)
                _parent.Update(true, false, doDirty);
        }

        /// <summary>Marks all children for a complete redraw and performs it.</summary>
        /// <param name="recurse">Redraw the descendants of the children too.</param>
        /// <param name="doDirty">Mark the redrawn children dirty.</param>
        protected void UpdateChildren(bool recurse, bool doDirty)
        {
            foreach (IRenderable c in _children.ToList())
            {
                c._needUpdate |= RenderableUpdateType.All;
                if (recurse)
                    c.ForEach(d => d._needUpdate |= RenderableUpdateType.All);
                c.Update(false, recurse, doDirty);
            }
        }

        /// <summary>Called before <see cref="Create"/>, with the segment open.</summary>
        protected virtual void BeforeCreate()
        {
        }

        /// <summary>Draws the renderable into its open segment.</summary>
        protected virtual void Create()
        {
            IRenderable_Create();
        }

        /// <summary>
        /// The drawing of the base renderable, for subclasses that skip their parents' drawing:
        /// the base renderable draws nothing of its own, its children draw into their own segments.
        /// </summary>
        protected void IRenderable_Create()
        {
        }

        /// <summary>Sets the segment matrix; the base renderable has none.</summary>
        protected virtual void ApplyMatrix(GraphicsLibrary lib)
        {
        }

        /// <summary>Sets colour, visibility and priority of the open segment.</summary>
        protected virtual void ApplyProperties(GraphicsLibrary lib)
        {
            GRAPH_TYPE type = _ContentType == GRAPH_TYPE.DEFAULT ? GRAPH_TYPE.ALL : _ContentType;
            if (!OnChangingColor(_Color, false))
                lib.SetColor(type, ColorWithTransparency);
            lib.SetVisibility(GRAPH_TYPE.ALL, _visible && !_ignoreNode);
            lib.SetPriority(_RenderPriority);
            UpdateParameters();
        }

        /// <summary>Sets further drawing attributes (line width, fill style) of the open segment.</summary>
        protected virtual void UpdateParameters()
        {
        }

        /// <summary>The colour with <see cref="Transparency"/> applied to its alpha.</summary>
        protected FlexColor ColorWithTransparency
        {
            get
            {
                if (_transparency <= 0f)
                    return _Color;
                return new FlexColor(_Color.R, _Color.G, _Color.B, _Color.A * (1f - _transparency));
            }
        }

        /// <summary>Opens the segment of the renderable in the graphics library.</summary>
        public void Open()
        {
            GraphicsLibrary.Instance.OpenSegment(this);
        }

        /// <summary>Deletes the drawn geometry of this renderable.</summary>
        /// <param name="open">Whether the library must open the segment itself.</param>
        public void DeleteContent(bool open)
        {
            GraphicsLibrary.Instance.DeleteGeometry(this, open);
        }

        /// <summary>Whether the segment holds no geometry.</summary>
        public bool IsEmpty()
        {
            return !Attached || GraphicsLibrary.Instance.IsEmpty(this);
        }

        /// <summary>Tesselates the drawn geometry into shells.</summary>
        public void Tesselate()
        {
            GraphicsLibrary.Instance.Tesselate(this);
        }

        /// <summary>Makes the renderable a passive decoration: not selectable, not highlightable, not in the tree.</summary>
        /// <param name="visible">Whether it stays visible.</param>
        public void MortifyRenderable(bool visible)
        {
            _Selectable = false;
            _Highlightable = false;
            _TreeNodeVisible = false;
            _disabledActions = RenderableActionType.All;
            Visible = visible;
        }
        #endregion

        #region Appearance
        /// <summary>Colour.</summary>
        public virtual FlexColor Color
        {
            get { return _Color; }
            set
            {
                _Color = value;
                MakeDirty();
                _TryUpdate(RenderableUpdateType.Properties);
            }
        }

        /// <summary>The colour all children share, or <see cref="FlexColor.Invalid"/> when they differ or there are none.</summary>
        protected FlexColor GetColorByChildren()
        {
            List<FlexColor> colors = _children.Select(c => c.Color).Distinct().ToList();
            return colors.Count == 1 ? colors[0] : FlexColor.Invalid;
        }

        /// <summary>Colour command for the property grid.</summary>
        public virtual RendColor ColorCMD
        {
            get { return new RendColor(this); }
        }

        /// <summary>Transparency (0 opaque .. 1 invisible).</summary>
        public float Transparency
        {
            get { return _transparency; }
            set
            {
                _transparency = value;
                _TryUpdate(RenderableUpdateType.Properties);
            }
        }

        /// <summary>Visibility.</summary>
        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                _TryUpdate(RenderableUpdateType.Properties);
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
            get { return _RenderPriority; }
            set
            {
                _RenderPriority = value;
                _TryUpdate(RenderableUpdateType.Properties);
            }
        }

        /// <summary>Whether the renderable is left out of drawing.</summary>
        public bool IgnoreNode
        {
            get { return _ignoreNode; }
            set
            {
                _ignoreNode = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Called before the control colours the renderable (selection, highlight, restore).
        /// </summary>
        /// <returns>True if the renderable coloured itself.</returns>
        public bool OnChangingColor(FlexColor color, bool set)
        {
            return OnChangingColorInternal(color, set);
        }

        /// <summary>Called after the control coloured the renderable.</summary>
        public void OnChangedColor(FlexColor color, bool set)
        {
            OnChangedColorInternal(color, set);
        }

        /// <summary>Colours the renderable itself; returns true if it did.</summary>
        protected virtual bool OnChangingColorInternal(FlexColor color, bool set)
        {
            return false;
        }

        /// <summary>Reacts on a colour change by the control.</summary>
        protected virtual void OnChangedColorInternal(FlexColor color, bool set)
        {
        }
        #endregion

        #region Selection
        /// <summary>Whether the renderable may be selected.</summary>
        public virtual bool Selectable
        {
            get { return _Selectable; }
            set { _Selectable = value; }
        }

        /// <summary>Whether the renderable may be highlighted.</summary>
        public virtual bool Highlightable
        {
            get { return _Highlightable; }
            set { _Highlightable = value; }
        }

        /// <summary>Whether the renderable shows in the tree view.</summary>
        public virtual bool TreeNodeVisible
        {
            get { return _TreeNodeVisible; }
            set { _TreeNodeVisible = value; }
        }

        /// <summary>Whether selecting this renderable selects its parent.</summary>
        public bool TransferSelection
        {
            get { return _TransferSelectionAct; }
            set { _TransferSelectionAct = value; }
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
            if (_editDepth > 0)
                _editDepth--;
            if (_editDepth == 0 && _needUpdateFlags != RenderableUpdateType.None)
                Update(false, false, true);
        }
        #endregion

        #region Bounds and transform
        /// <summary>Bounding box of the drawing in world coordinates.</summary>
        public virtual Box BoundingBox
        {
            get { return Attached ? GraphicsLibrary.Instance.GetBoundingBox(this) : Box.Invalid; }
        }

        /// <summary>Bounding box of the drawing in the segment's coordinates.</summary>
        public virtual Box BoundingBoxLocal
        {
            get { return Attached ? GraphicsLibrary.Instance.GetBoundingBoxLocal(this) : Box.Invalid; }
        }

        /// <summary>Bounding sphere of the drawing in world coordinates.</summary>
        public virtual Sphere BoundingSphere
        {
            get { return Attached ? GraphicsLibrary.Instance.GetBoundingSphere(this) : _bs; }
        }

        /// <summary>Whether the renderable counts for the bounding box of the scene.</summary>
        public virtual bool UseForBoundingBox
        {
            get { return _visible; }
        }

        /// <summary>The net transform; the base renderable has no matrix of its own and takes its parent's.</summary>
        public virtual Matrix4Transform Transform
        {
            get { return _parent != null ? _parent.Transform : new Matrix4Transform(Matrix4.Identity); }
            set { }
        }

        /// <summary>Translation; the base renderable has none.</summary>
        public virtual Vector3 Translation
        {
            get { return Vector3.Zero; }
            set { }
        }

        /// <summary>Transforms the children (the base renderable has no matrix of its own).</summary>
        public virtual void TransformBy(Matrix4 m)
        {
            foreach (IRenderable c in _children.ToList())
                c.TransformBy(m);
        }
        #endregion

        #region Key points
        /// <summary>Fills <see cref="_KeyPoints"/> (local coordinates); the base takes the drawn vertices if asked to.</summary>
        protected override void CreateKeyPoints()
        {
            if (_KeyPoints == null)
                _KeyPoints = new List<Point3>();
            else
                _KeyPoints.Clear();
            if (_vertexKeyPoints && Attached)
                _KeyPoints.AddRange(GraphicsLibrary.Instance.GetVerticesOfIncludedSegments(this));
        }

        /// <summary>Transform from key point coordinates to world coordinates.</summary>
        protected override Matrix4 KeyPointsTransform
        {
            get { return Transform.Matrix; }
        }

        /// <summary>Creates a key point renderable; 2D key point by default.</summary>
        protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
        {
            return new KeyPoint_NI(position, parent, index);
        }
        #endregion

        #region Life cycle hooks
        /// <summary>Called before the renderable is deleted by the user.</summary>
        public virtual void BeforeDelete()
        {
        }

        /// <summary>Called after a deletion was undone.</summary>
        public virtual void AfterDeleteUndo()
        {
        }

        /// <summary>Removes the renderable from its parent and the graphics library and disposes it with its children.</summary>
        public void Destroy()
        {
            if (_parent != null)
                _parent.Remove(this);
            else if (Attached)
            {
                GraphicsLibrary.Instance.Delete(this);
                GraphicsLibrary.Instance._Remove(this);
            }
            foreach (IRenderable c in _children.ToList())
                c.Destroy();
            Dispose();
        }

        /// <summary>Releases links and event handlers.</summary>
        public override void Dispose()
        {
            base.Dispose();
            Updated = null;
        }
        #endregion

        #region Serialization
        /// <summary>Restores the runtime state after the renderable was read.</summary>
        public virtual void AfterDeserialize()
        {
            if (_children == null)
                _children = new RenderableList();
            _needUpdateFlags = RenderableUpdateType.All;
            _CurrentContent = GRAPH_TYPE.NONE;
            _Selectable = true;
            _Highlightable = true;
            _TreeNodeVisible = true;
            _selectableType = SelectionType.Entity;
            __raiseevents = true;
            _qualityEnabled = true;
            _raiseEventOnDataModified = true;
            if (RenderableConfig.KeepOriginalLoadGUID == false && string.IsNullOrEmpty(_ID))
                _ID = Guid.NewGuid().ToString();
        }

        /// <summary>Kind of object on the clipboard.</summary>
        public virtual FlexClipboard.Type ClipBoardObjectType
        {
            get { return FlexClipboard.Type.NULL; }
        }

        /// <summary>Clones the renderable with new IDs.</summary>
        /// <param name="vocab">Old ID to new ID.</param>
        public override IRenderable Clone(out Dictionary<string, string> vocab)
        {
            List<BaseRenderable_NI> clones = new CloneRndr<BaseRenderable_NI>().Clone(new List<BaseRenderable_NI> { this }, true, out vocab);
            return clones.Count > 0 ? clones[0] : null;
        }
        #endregion

        #region STEP, BRep and safety data
        /// <summary>Key of the STEP data.</summary>
        public override string StepGUID
        {
            get { return _stepGuid; }
            set { _stepGuid = value; }
        }

        /// <summary>BRep names.</summary>
        public override List<string> BRepList
        {
            get { return _brepList; }
            set { _brepList = value; }
        }

        /// <summary>The drawing as bytes.</summary>
        public override byte[] FillSafetyData()
        {
            return GraphicsLibrary.Instance.Serialize(this);
        }

        /// <summary>Writes the drawing to a stream.</summary>
        public virtual void FillSafetyData(Stream where)
        {
            GraphicsLibrary.Instance.Serialize(this, where);
        }

        /// <summary>Restores the drawing from bytes written by <see cref="FillSafetyData()"/>.</summary>
        public virtual void LoadFromSafetyData(byte[] userdata)
        {
            if (userdata != null && userdata.Length > 0)
                GraphicsLibrary.Instance.Deserialize(this, userdata);
        }

        /// <summary>Writes the renderable with its children to a file.</summary>
        public void WriteFlp(string filename, bool CleanSTEPInfo)
        {
            var csm = new ControlSceneManager(this, false);
            csm.CleanSTEPInfo = CleanSTEPInfo;
            IFlexWriter fw = FileManager.OpenUpdate(filename, FlexStreamFileType.Instances, false);
            if (fw == null)
                return;
            csm.Save(fw, "MainStruct", true, false);
            FileManager.FinalizeWriterStream(fw);
        }
        #endregion
    }
}
