using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library.Interfaces;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// The part that the 2D renderables (<see cref="NonInclude.BaseRenderable_NI"/>) and the 3D renderables
    /// (<see cref="BaseRenderable_New"/>) share: identity, selection and highlight flags and events, disabled
    /// actions, dirty tracking, key points, life cycle and persistence hooks, and loading data.
    /// </summary>
    public abstract class RenderableBase : IWithRemovedFields
    {
        #region Serialized fields
        /// <summary>Unique identifier.</summary>
        [Serialized("id", true)]
        protected string _ID;

        /// <summary>Part GUID and version this renderable comes from.</summary>
        [Serialized("partgv")]
        protected string _partGuidVer;
        #endregion

        #region Runtime fields
        /// <summary>Children.</summary>
        [NonSerialized]
        protected RenderableList _children = new RenderableList();

        /// <summary>Parent.</summary>
        [NonSerialized]
        protected IRenderable _parent;

        /// <summary>Key in the graphics library (0 when not registered).</summary>
        [NonSerialized]
        protected long _gsId;

        /// <summary>Actions the user may not perform.</summary>
        [NonSerialized]
        protected RenderableActionType _disabledActions;

        /// <summary>The graphics types the renderable holds now; NONE means the content type.</summary>
        [NonSerialized]
        protected GRAPH_TYPE _CurrentContent = GRAPH_TYPE.NONE;

        /// <summary>Whether the renderable may be selected.</summary>
        [NonSerialized]
        protected bool _Selectable = true;

        /// <summary>Whether the renderable may be highlighted.</summary>
        [NonSerialized]
        protected bool _Highlightable = true;

        /// <summary>Whether the renderable shows in the tree view.</summary>
        [NonSerialized]
        protected bool _TreeNodeVisible = true;

        /// <summary>Whether selecting this renderable selects its parent instead.</summary>
        [NonSerialized]
        protected bool _TransferSelectionAct;

        /// <summary>Whether moving this renderable moves its parent instead.</summary>
        [NonSerialized]
        protected bool _transferManeuvre;

        /// <summary>Selection priority, higher wins.</summary>
        [NonSerialized]
        protected int _SelectionPriority;

        /// <summary>What part of the renderable gets selected.</summary>
        [NonSerialized]
        protected SelectionType _selectableType = SelectionType.Entity | SelectionType.Plane | SelectionType.Edge | SelectionType.Vertex;

        /// <summary>Whether the renderable raises its events.</summary>
        [NonSerialized]
        protected bool __raiseevents = true;

        /// <summary>Key points in local coordinates.</summary>
        [NonSerialized]
        protected List<Point3> _KeyPoints;

        /// <summary>Whether the user may change the quality.</summary>
        [NonSerialized]
        private protected bool _qualityEnabled = true;

        /// <summary>Whether changes of the data raise events.</summary>
        [NonSerialized]
        private protected bool _raiseEventOnDataModified = true;

        /// <summary>STEP data.</summary>
        [NonSerialized]
        private protected StringList _stepList;

        /// <summary>Bounding sphere.</summary>
        [NonSerialized]
        private protected Sphere _bs;

        /// <summary>Whether the vertices of the drawing serve as key points.</summary>
        [NonSerialized]
        private protected bool _vertexKeyPoints;

        /// <summary>The ID the renderable had in the file it was loaded from.</summary>
        [NonSerialized]
        protected string _OriginalGUIDForLoad;

        /// <summary>Unsaved changes.</summary>
        [NonSerialized]
        private bool _dirty;

        [NonSerialized]
        private bool _ownCalculateKeyPoints;

        [NonSerialized]
        private bool _delayedKeyPoints;


        [NonSerialized]
        private StreamPosition _clipBoardTag;

        [NonSerialized]
        private RenderableSubEntity _subEntity;

        [NonSerialized]
        private object _tag;

        [NonSerialized]
        private ILibPool _libPool;

        [NonSerialized]
        private int _loadStorageID = -1;

        [NonSerialized]
        private IStorageRead _storage;

        [NonSerialized]
        private IFlexReader _readerStream;

        [NonSerialized]
        private byte[] _safetyData;

        [NonSerialized]
        private int _safetyDataPos;

        /// <summary>Keys of fields that older files hold and this version reads differently.</summary>
        [NonSerialized]
        private RemovedFieldHandler _removedFieldHandler = new RemovedFieldHandler();
        #endregion

        #region Events
        /// <summary>Raised when the renderable got highlighted.</summary>
        public event EventHandler Highlighted;

        /// <summary>Raised when the highlight was removed.</summary>
        public event EventHandler DeHighlighted;

        /// <summary>Raised when the renderable got selected.</summary>
        public event EventHandler Selected;

        /// <summary>Raised when the renderable got deselected.</summary>
        public event EventHandler DeSelected;

        /// <summary>Raised when <see cref="Dirty"/> changes.</summary>
        public event EventHandler DirtyChanged;
        #endregion

        #region Constructors
        /// <summary>Gives the renderable a new GUID and its initial disabled actions.</summary>
        protected RenderableBase()
        {
            _ID = Guid.NewGuid().ToString();
            SetDisabledActions();
        }
        #endregion

        #region Identity and tree
        /// <summary>Unique identifier.</summary>
        public string ID
        {
            get { return _ID; }
        }

        /// <summary>Sets the identifier.</summary>
        public void SetID(string newID)
        {
            _ID = newID;
        }

        /// <summary>Gives the renderable a new GUID.</summary>
        public void CreateNewIDOnly()
        {
            _ID = Guid.NewGuid().ToString();
        }

        /// <summary>Whether the renderable is registered in the graphics library.</summary>
        public bool Attached
        {
            get { return _gsId != 0; }
        }

        /// <summary>Key in the graphics library.</summary>
        public long GS_ID
        {
            get { return _gsId; }
            set { _gsId = value; }
        }

        /// <summary>Sets the parent without touching the parent's children.</summary>
        public void SetParent(IRenderable parent)
        {
            _parent = parent;
        }

        /// <summary>Raises <see cref="NamedEvents.CONTAINEROBJECTADDED"/> before the child is added; true when a handler cancelled it.</summary>
        protected bool AddingCancelled(IRenderable child)
        {
            return Singleton<EventProvider>.Instance.InvokeBefore(NamedEvents.CONTAINEROBJECTADDED, this, new object[] { child });
        }

        /// <summary>The direct children.</summary>
        public abstract IEnumerable<IRenderable> Children { get; }

        /// <summary>Whether the renderable is a direct child.</summary>
        public bool Contains(IRenderable node)
        {
            return Children.Contains(node);
        }

        /// <summary>Runs the action on all descendants (depth first, this renderable excluded).</summary>
        public abstract void ForEach(Action<IRenderable> action);

        /// <summary>All descendants matching the predicate.</summary>
        public List<IRenderable> FindAll(Predicate<IRenderable> match)
        {
            var result = new List<IRenderable>();
            ForEach(r =>
            {
                if (match(r))
                    result.Add(r);
            });
            return result;
        }

        /// <summary>Whether any descendant matches.</summary>
        public bool Exists(Predicate<IRenderable> match)
        {
            foreach (IRenderable c in Children)
            {
                if (match(c) || c.Exists(match))
                    return true;
            }
            return false;
        }

        /// <summary>Whether all descendants match.</summary>
        public bool TrueForAll(Predicate<IRenderable> match)
        {
            return !Exists(r => !match(r));
        }

        /// <summary>Collects this renderable and all descendants with their IDs.</summary>
        public void GetAllRenderables(Dictionary<IRenderable, string> rndrs)
        {
            rndrs[(IRenderable)this] = _ID;
            foreach (IRenderable c in Children)
                c.GetAllRenderables(rndrs);
        }
        #endregion

        #region Drawing
        /// <summary>Performs the pending update of this renderable and its descendants.</summary>
        public void Update()
        {
            Update(false, true, true);
        }

        /// <summary>Performs the pending update.</summary>
        /// <param name="recurse">Update the parents afterwards.</param>
        /// <param name="recurseChildren">Update the descendants too.</param>
        /// <param name="doDirty">Mark the renderable dirty when something was updated.</param>
        public abstract void Update(bool recurse, bool recurseChildren, bool doDirty);

        /// <summary>Called after the renderable drew or filled its content.</summary>
        protected virtual void AfterCreate()
        {
        }

        /// <summary>Closes the segment opened by <c>Open</c>.</summary>
        public void Close()
        {
            GraphicsLibrary.Instance.CloseSegment();
        }

        /// <summary>Size factor of manipulators and key points for the given setting.</summary>
        protected virtual float ToManScaleRatio(CommonSettings.ManipSize manSize)
        {
            switch (manSize)
            {
                case CommonSettings.ManipSize.Small:
                    return .5f;
                case CommonSettings.ManipSize.Half:
                    return .75f;
                case CommonSettings.ManipSize.High:
                    return 1.5f;
                case CommonSettings.ManipSize.Large:
                    return 2f;
                default:
                    return 1f;
            }
        }

        /// <summary>The graphics types the renderable holds now; NONE means the content type.</summary>
        public GRAPH_TYPE CurrentContent
        {
            get { return _CurrentContent; }
            set { _CurrentContent = value; }
        }
        #endregion

        #region Selection
        /// <summary>Whether moving this renderable moves its parent.</summary>
        public bool TransferManeuvre
        {
            get { return _transferManeuvre; }
            set { _transferManeuvre = value; }
        }

        /// <summary>What part of the renderable gets selected.</summary>
        public SelectionType SelectableType
        {
            get { return _selectableType; }
            set { _selectableType = value; }
        }

        /// <summary>Selection priority.</summary>
        public int SelectionPriority
        {
            get { return _SelectionPriority; }
            set { _SelectionPriority = value; }
        }

        /// <summary>The selected sub-entity (face, edge, vertex).</summary>
        public RenderableSubEntity SubEntity
        {
            get { return _subEntity; }
            set { _subEntity = value; }
        }

        /// <summary>Called when the renderable got selected.</summary>
        public virtual void OnSelect()
        {
            Selected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Called when the renderable got deselected.</summary>
        public virtual void OnDeselect()
        {
            DeSelected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Called when the renderable got highlighted.</summary>
        public virtual void OnHighlight()
        {
            Highlighted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Called when the highlight was removed.</summary>
        public virtual void OnDeHighlight()
        {
            DeHighlighted?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Actions
        /// <summary>Actions the user may not perform.</summary>
        public virtual RenderableActionType DisabledActions
        {
            get { return _disabledActions; }
            set { _disabledActions = value; }
        }

        /// <summary>Sets the initial <see cref="_disabledActions"/>; called by the constructor.</summary>
        protected virtual void SetDisabledActions()
        {
            _disabledActions = RenderableActionType.None;
        }

        private bool IsEnabled(RenderableActionType action)
        {
            return (_disabledActions & action) == 0;
        }

        private void SetEnabled(RenderableActionType action, bool enabled)
        {
            if (enabled)
                _disabledActions &= ~action;
            else
                _disabledActions |= action;
        }

        /// <summary>Whether the user may move the renderable.</summary>
        public bool TranslateEnabled
        {
            get { return IsEnabled(RenderableActionType.Translate); }
            set { SetEnabled(RenderableActionType.Translate, value); }
        }

        /// <summary>Whether the user may rotate the renderable.</summary>
        public bool RotateEnabled
        {
            get { return IsEnabled(RenderableActionType.Rotate); }
            set { SetEnabled(RenderableActionType.Rotate, value); }
        }

        /// <summary>Whether the user may scale the renderable.</summary>
        public bool ScaleEnabled
        {
            get { return IsEnabled(RenderableActionType.Scale); }
            set { SetEnabled(RenderableActionType.Scale, value); }
        }

        /// <summary>Whether the user may delete the renderable.</summary>
        public bool DeleteEnabled
        {
            get { return IsEnabled(RenderableActionType.Delete); }
            set { SetEnabled(RenderableActionType.Delete, value); }
        }

        /// <summary>Whether the user may change the quality.</summary>
        public bool QualityEnabled
        {
            get { return _qualityEnabled && IsEnabled(RenderableActionType.Quality); }
            set
            {
                _qualityEnabled = value;
                SetEnabled(RenderableActionType.Quality, value);
            }
        }

        /// <summary>Whether the property of the given name shows in the property grid.</summary>
        public virtual bool ShowProperty(string name)
        {
            return true;
        }
        #endregion

        #region Dirty tracking
        /// <summary>Unsaved changes.</summary>
        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                if (_dirty == value)
                    return;
                _dirty = value;
                if (__raiseevents)
                    DirtyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Marks the renderable dirty when dirty processing is on.</summary>
        protected void MakeDirty()
        {
            if (RenderableConfig.Process_Dirty)
                Dirty = true;
        }

        /// <summary>Whether changes of the data raise events.</summary>
        public bool RaiseEventOnDataModified
        {
            get { return _raiseEventOnDataModified; }
            set { _raiseEventOnDataModified = value; }
        }
        #endregion

        #region Bounds
        /// <summary>Bounding sphere.</summary>
        public Sphere BS
        {
            get { return _bs; }
            set { _bs = value; }
        }
        #endregion

        #region Key points
        /// <summary>Whether the renderable computes its key points itself.</summary>
        public bool OwnCalculateKeyPoints
        {
            get { return _ownCalculateKeyPoints; }
            set { _ownCalculateKeyPoints = value; }
        }

        /// <summary>Whether key points are computed only once their absolute positions are known.</summary>
        public bool DelayedKeyPoints
        {
            get { return _delayedKeyPoints; }
            set { _delayedKeyPoints = value; }
        }

        /// <summary>Whether the vertices of the drawing serve as key points.</summary>
        public virtual bool VertexKeyPoints
        {
            get { return _vertexKeyPoints; }
            set { _vertexKeyPoints = value; }
        }

        /// <summary>Fills <see cref="_KeyPoints"/> (local coordinates).</summary>
        protected abstract void CreateKeyPoints();

        /// <summary>Transform from key point coordinates to world coordinates.</summary>
        protected abstract Matrix4 KeyPointsTransform { get; }

        /// <summary>Creates a key point renderable.</summary>
        protected abstract IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index);

        /// <summary>Computes the key points and returns them in local coordinates.</summary>
        public virtual List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            CreateKeyPoints();
            return new List<Point3>(_KeyPoints);
        }

        /// <summary>Offsets of key point groups in <see cref="PrepareKeyPoints"/>; none by default.</summary>
        public virtual List<int> PrepareKeyPointsOffsets(FMouseEventArgs e)
        {
            return new List<int>();
        }

        /// <summary>The key point of the given index in world coordinates.</summary>
        public virtual Point3 GetKeyPointPosition(int index)
        {
            if (_KeyPoints == null)
                CreateKeyPoints();
            return KeyPointsTransform * _KeyPoints[index];
        }

        /// <summary>All key points in world coordinates.</summary>
        public List<Point3> GetKeyPointsPositions(FMouseEventArgs e)
        {
            Matrix4 m = GetKeyPointsTransform();
            return PrepareKeyPoints(e).Select(p => m * p).ToList();
        }

        /// <summary>Transform from key point coordinates to world coordinates.</summary>
        public Matrix4 GetKeyPointsTransform()
        {
            return KeyPointsTransform;
        }

        /// <summary>Creates a key point renderable for the given position.</summary>
        public IKeyPoint GetNewKeyPointInstance(Point3 position, IRenderable parent, int index)
        {
            return GetNewKeyPoint(position, parent, index);
        }
        #endregion

        #region Life cycle hooks
        /// <summary>Called after the renderable and its children were added to the tree on load.</summary>
        public virtual void AfterEstablished()
        {
        }

        /// <summary>Called after the whole scene was loaded and registered.</summary>
        public virtual void AfterFullLoad()
        {
        }

        /// <summary>Called on the clone after <c>Clone()</c>.</summary>
        public virtual void AfterClone(IRenderable orig)
        {
        }

        /// <summary>Called after the renderable was deleted by the user.</summary>
        public virtual void AfterDelete()
        {
        }

        /// <summary>Called before a deletion is undone.</summary>
        public virtual void BeforeDeleteUndo()
        {
        }

        /// <summary>Called before the tree structure is saved.</summary>
        public virtual void BeforeStructureSerialize()
        {
        }

        /// <summary>Called after the tree structure was saved.</summary>
        public virtual void AfterStructureSerialize()
        {
        }

        /// <summary>Releases links and event handlers.</summary>
        public virtual void Dispose()
        {
            _children.Clear();
            _parent = null;
            _KeyPoints = null;
            Highlighted = null;
            DeHighlighted = null;
            Selected = null;
            DeSelected = null;
            DirtyChanged = null;
        }
        #endregion

        #region Serialization
        /// <summary>Called before the renderable is written.</summary>
        public virtual void BeforeSerialize()
        {
        }

        /// <summary>Called after the renderable was written.</summary>
        public virtual void AfterSerialize()
        {
        }

        /// <summary>Called before the renderable is read.</summary>
        public virtual void BeforeDeserialize()
        {
        }

        /// <summary>Whether the field of the given persistence name is written.</summary>
        public virtual bool ShouldSerialize(string fieldName)
        {
            return true;
        }

        /// <summary>Position of the renderable in the clipboard stream.</summary>
        public StreamPosition ClipBoardTag
        {
            get { return _clipBoardTag; }
            set { _clipBoardTag = value; }
        }

        /// <summary>Clones the renderable (with its children) through the persistence.</summary>
        public IRenderable Clone()
        {
            Dictionary<string, string> vocab;
            return Clone(out vocab);
        }

        /// <summary>Clones the renderable with new IDs.</summary>
        /// <param name="vocab">Old ID to new ID.</param>
        public abstract IRenderable Clone(out Dictionary<string, string> vocab);

        /// <summary>Handler of the fields that older files hold and this version reads differently.</summary>
        public IVersionDeserializer RemovedFieldHandler
        {
            get { return _removedFieldHandler ?? (_removedFieldHandler = new RemovedFieldHandler()); }
        }

        /// <summary>Any object attached by the user.</summary>
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        #endregion

        #region STEP and safety data
        /// <summary>STEP data.</summary>
        public StringList StepList
        {
            get { return _stepList; }
            set { _stepList = value; }
        }

        /// <summary>Key of the STEP data.</summary>
        public abstract string StepGUID { get; set; }

        /// <summary>BRep names.</summary>
        public abstract List<string> BRepList { get; set; }

        /// <summary>Whether the renderable has BRep data.</summary>
        public bool HasBrep()
        {
            List<string> breps = BRepList;
            return breps != null && breps.Count > 0;
        }

        /// <summary>The ID the renderable had in the file it was loaded from.</summary>
        public string OriginalGUIDForLoad
        {
            get { return _OriginalGUIDForLoad; }
            set { _OriginalGUIDForLoad = value; }
        }

        /// <summary>Loads the STEP data stored under <see cref="StepGUID"/>.</summary>
        public void LoadStepData(IFlexReader rdr)
        {
            string stepGuid = StepGUID;
            if (rdr == null || string.IsNullOrEmpty(stepGuid))
                return;
            byte[] b = rdr.ReadChunk(stepGuid + ControlSceneManager.RENDERABLE_STEP_SUFFIX);
            if (b != null && b.Length > 0)
                _stepList = (StringList)FileManager.DeserializeObject(b);
        }

        /// <summary>Loads the STEP data stored under <see cref="StepGUID"/> from a library storage.</summary>
        public void LoadStepData(int fid, ILibraryProviderRead std)
        {
            string stepGuid = StepGUID;
            if (std == null || string.IsNullOrEmpty(stepGuid))
                return;
            IStorageRead storage = std.StorageRead;
            byte[] b = storage?.StorageGetDataBuffer(fid, stepGuid + ControlSceneManager.RENDERABLE_STEP_SUFFIX);
            if (b != null && b.Length > 0)
                _stepList = (StringList)FileManager.DeserializeObject(b);
        }

        /// <summary>Part GUID and version.</summary>
        public string PartGUIDVer
        {
            get { return _partGuidVer; }
            set { _partGuidVer = value; }
        }

        /// <summary>Library pool the renderable was loaded from.</summary>
        public ILibPool LibPool
        {
            get { return _libPool; }
            set { _libPool = value; }
        }

        /// <summary>Storage ID the renderable was loaded from; -1 when it was not loaded from a storage.</summary>
        public int LoadStorageID
        {
            get { return _loadStorageID; }
            set { _loadStorageID = value; }
        }

        /// <summary>Storage the renderable was loaded from.</summary>
        public IStorageRead Storage
        {
            get { return _storage; }
            set { _storage = value; }
        }

        /// <summary>Stream the renderable was loaded from.</summary>
        public IFlexReader ReaderStream
        {
            get { return _readerStream; }
            set { _readerStream = value; }
        }

        /// <summary>Whether extra binary data (the drawing or the node) is saved with the renderable.</summary>
        public virtual bool GenerateSafetyData
        {
            get { return false; }
        }

        /// <summary>The extra binary data as bytes.</summary>
        public abstract byte[] FillSafetyData();

        /// <summary>Starts writing the extra data in pieces.</summary>
        /// <returns>The total size.</returns>
        public int BeginFillSafetyData()
        {
            _safetyData = FillSafetyData() ?? new byte[0];
            _safetyDataPos = 0;
            return _safetyData.Length;
        }

        /// <summary>Copies the next piece of the extra data into the buffer.</summary>
        /// <returns>False when everything was copied.</returns>
        public bool FillSafetyData(byte[] buffer, out int len)
        {
            len = 0;
            if (_safetyData == null || _safetyDataPos >= _safetyData.Length)
                return false;
            len = Math.Min(buffer.Length, _safetyData.Length - _safetyDataPos);
            Array.Copy(_safetyData, _safetyDataPos, buffer, 0, len);
            _safetyDataPos += len;
            return true;
        }

        /// <summary>Ends writing the extra data in pieces.</summary>
        public void EndFillSafetyData()
        {
            _safetyData = null;
            _safetyDataPos = 0;
        }
        #endregion
    }
}
