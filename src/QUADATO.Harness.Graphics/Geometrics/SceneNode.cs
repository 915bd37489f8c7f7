using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Linq.Expressions;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Renderables.Common;
using static QUADATO.Harness.Graphics.Renderables.Lib3D.R3DNonOrientedControlPointLib;
using static QUADATO.Harness.Graphics.Renderables.Lib3D.R3DPolycylinderBendChecking;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Input;
using QUADATO.Harness.Core.Serialization.Interfaces;



namespace QUADATO.Harness.Graphics.Geometrics
{
	/// <summary>
	/// Tree node holding a transform, geometries referenced by id through LoadingContext caches, a
	/// style, subnodes and a renderable. Its Is*Changed flags describe changes since the last
	/// ClearChanges/ClearGeometryChanges.
	/// </summary>
	[DebuggerDisplay("{DebuggerDisplay}")]
	[SerializedClass("node")]
	public class SceneNode : DisposableIdentifiable, IFlexSerializable, ICustomSerializable, IValueHolderSupport, IDisposeImplementation, IMetaGeometryProvider,INameable,IParentOf<SceneNode>, IChildOf<SceneNode>,IDebuggerDisplayable
	{
		#region Static
		[Serialized("userProperties", ShouldAskForSer = true)]
		PropertyList _userProperties = new PropertyList();

		[Serialized("vis", true)][DefaultValue(true)]
		private bool _isVisible = true;
		#endregion

		#region Serialized fields

		/// <summary>
		/// Renderable type 
		/// used with custom renderer to determinate 
		/// how to render this node in the composition manager
		/// </summary>
		[Serialized("rt")]
		protected RENDERABLE_TYPE _renderableType;


		[Serialized("nodes", ShouldAskForSer = true)]
		protected SceneNodeCollection _nodes;

		/// <summary>
		/// provide by user with no major function 
		/// and dirty data store
		/// </summary>
		[Serialized("name", true)]
		protected string _name;

		/// <summary>
		/// Ponter to the style
		/// General style used for rendering this component
		/// Can be assigned to more than one renderable 
		/// can be styleLine, styleFace or combination
		/// </summary>
		[Serialized("styl")]
		protected Guid? _styleId = null;
		private Style _style;

		// old id, used to reregister ID with LoadContext
		Guid _oldID;

		/// <summary>
		/// Pointer to all geometries of this component
		/// </summary>
		[Serialized("geoms")]
		protected GuidList _geometryIds;

		/// <summary>
		/// Built lazily from _geometryIds; see InitGeometries.
		/// </summary>
		private ObservableClearableCollection<Geometry> _geometries;
		/// <summary>
		/// Matrix Operation order is translation after orientation
		/// </summary>
		[Serialized("tr")]
		protected ValueHolderLightVector _translation;
		/// <summary>
		/// Matrix Operation order is translation after orientation 
		/// </summary>
		[Serialized("ori")]
		protected ValueHolderLightVector _rotation;

		[Serialized("sc", ShouldAskForSer = true)]
		protected ValueHolderLightVector _scale; // new - prepared for matrix4


		[Serialized("flags")]
		protected SceneNodeFlags _flags;

		/// <summary>
		/// Stamped in BeforeSerialize and checked in AfterDeserialize for format conversions.
		/// </summary>
		[Serialized("version")]
		protected int _version; // compatibility reason

		/// <summary>
		/// When Value is not GRAPH_TYPE.DEFAULT it overrides settings of SceneController.
		/// This is useful to be able to show only some groups of geometries within a node containing more than one.
		/// </summary>
		[NonSerialized]
		private GRAPH_TYPE _contentVisibilityOverride;
		#endregion

		[NonSerialized]
		private Matrix4 _matrix;

		[NonSerialized]
		private BaseRenderable_New _rnd;

		public event EventHandler Created;

		public event EventHandler AfterUpdate;

		public RENDERABLE_TYPE RenderableType
		{
			get { return _renderableType; }
			set { _renderableType = value; }
		}

		public ObservableClearableCollection<Geometry> Geometries
		{
			get
			{
				// The first access resolves the stored ids, which needs LoadingContext whenever
				// ids are present.
				if (_geometries == null)
				{
					InitGeometries();
				}
				return _geometries;
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{ 
				_name = value;
				OnPropertyChanged("Name");
			}
		}

		/// <summary>
		/// Yaw,pitch, dolt order (y,x,z)
		/// </summary>
		public Vector3 Orientation
		{
			get { return _rotation; }
			set
			{
				this.FillVHV(value, null, ref _rotation);
				SetMatrix();
				IsMatrixChanged = true;
				OnPropertyChanged("Orientation");
			}
		}

		public Vector3 Translation
		{
			get { return _translation; }
			set
			{
				this.FillVHV(value, null, ref _translation);
				SetMatrix();
				IsMatrixChanged = true;
				OnPropertyChanged("Translation");
			}
		}

		public Vector3 Scale
		{
			get { return _scale; }
			set
			{
				// Only Scale skips equal values. Orientation and Translation always rebuild the
				// matrix and raise change.
				if (value == _scale) return;
				this.FillVHV(value, null, ref _scale);
				IsMatrixChanged = true;
				SetMatrix(); 
				OnPropertyChanged("Scale");
			}
		}

		public ValueHolderLightVector Orientation_V3
		{
			get { return _rotation; }
			set
			{
				_rotation = value;
				SetMatrix();
				IsMatrixChanged = true;
				OnPropertyChanged("Orientation");
			}
		}

		public ValueHolderLightVector Translation_V3
		{
			get { return _translation; }
			set
			{
				_translation = value;
				SetMatrix();
				IsMatrixChanged = true;
				OnPropertyChanged("Translation");
			}
		}

		public ValueHolderLightVector Scale_V3
		{
			get { return _scale; }
			set
			{
				if ((Vector3)value == (Vector3)_scale) return;
				_scale = value;
				IsMatrixChanged = true;
				SetMatrix();
				OnPropertyChanged("Scale");
			}
		}

		public Matrix4 NetMatrix
		{
			get
			{
				// if it has parent - return combined matrix, else just local matrix
				if (_parent != null)
				{
					// The parent transform is applied after the local one. The chain is walked up
					// on every call.
					return _parent.NetMatrix * Matrix;
				}
				return Matrix;
			}
		}

		public Matrix4 Matrix
		{
			get { return _matrix; }
			set
			{
				_matrix = value;
				// The new matrix is decomposed back into the translation, rotation and scale
				// holders.
				UpdateFromMatrix();
			}
		}

		/// <summary>
		/// returns transformation Orientation-scale-translation
		/// </summary>
		public Matrix4Transform MatrixTransform
		{
			get { return new Matrix4Transform(Translation, Orientation, Scale); }
			set
			{
				// A matrix-built or component-invalid transform is taken as a matrix and
				// decomposed. Otherwise the matrix is rebuilt from its components, which are also
				// stored.
				if (value.FromMatrix || !value.AreComponentsValid())
				{
					_matrix = value.Matrix;
					UpdateFromMatrix();
				}
				else
				{
					SetMatrix(value.Translation, value.Rotation, value.Scale, true);
				}
			}
		}

		/// <summary>
		/// Like NetMatrix but with scale left out at every level. Translation is applied after
		/// rotation.
		/// </summary>
		public Matrix4 GetNetMatrixWithoutScale()
		{
			Matrix4 finalMatrix = Matrix4.FromTranslation(_translation) * Matrix4.FromRotation(_rotation);
			if (_parent != null)
			{
				return _parent.GetNetMatrixWithoutScale()*finalMatrix;
			}
			return finalMatrix;
		}

		#region Matrix transformation and Connectors
		private void SetMatrix()
		{
			SetMatrix(_translation, _rotation, _scale, false);
		}

		public void SetMatrix(Vector3 pos, Vector3 ori, Vector3 scale)
		{
			SetMatrix(pos, ori, scale, true);
		}

		/// <summary>
		/// update=false is used when the holders already hold these values, so they are not
		/// rewritten.
		/// </summary>
		private void SetMatrix(Vector3 pos, Vector3 ori, Vector3 scale, bool update)
		{
			if (update)
			{
				this.FillVHV(pos, null, ref _translation);
				this.FillVHV(ori, null, ref _rotation);
				this.FillVHV(scale, null, ref _scale);
			}
			_matrix = Matrix4.FromTransform(pos, ori, scale);
			IsMatrixChanged = true;
			OnPropertyChanged("Matrix");
		}

		private void UpdateFromMatrix()
		{
			this.FillVHV(_matrix.Translation, null, ref _translation);
			const float PI2 = 2 * (float) Math.PI;
			// Float % keeps the sign of the dividend: 7 becomes about 0.717 and -7 about -0.717,
			// so angles stay within (-2π, 2π).
			this.FillVHV(_matrix.Rotation % PI2, null, ref _rotation);
			this.FillVHV(_matrix.Scale, null, ref _scale);
			IsMatrixChanged = true;
			OnPropertyChanged("Matrix");
		}

		public SceneNodeCollection SubNodes
		{
			get { return _nodes; }
		}

		/// <summary>
		/// Depth-first, each parent before its children. Recursion depth equals tree depth.
		/// </summary>
		public IEnumerable<SceneNode> SubNodesFlat
		{
			get
			{
				foreach (SceneNode ch in _nodes)
				{
					yield return ch;
					foreach (var c in ch.SubNodesFlat)
						yield return c;
				}
			}
		}

		public IEnumerable<SceneNode> Children
		{
			get { return SubNodes; }
		}

		#endregion

		#region Renderable

		private void InitRenderable()
		{
			// Name generation is off while the renderable is created, then the previous setting is
			// restored. A later RenderableType change does not recreate an existing renderable.
			bool old = RenderableConfig.Generate_names;
			RenderableConfig.Generate_names = false;
			_rnd = Singleton<RenderableFactory>.Instance.CreateRenderable(RenderableType);
            _rnd.SetID(ID.ToString("N"));// for debugging
			_rnd.Node = this;
			_rnd.SyncFlagsToNode();
			RenderableConfig.Generate_names = old;
			
		}

		public BaseRenderable_New Renderable
		{
			get
			{
				if (_rnd == null)
					InitRenderable();
				return _rnd;
			}
			set
			{
				_rnd = value;
				// Keeps the back link from renderable to node consistent.
				if (_rnd != null && _rnd.Node != this)
					_rnd.Node = this;
			}
		}
		#endregion

		#region Style

		public Style Style
		{
			get
			{
				// get via Id, cache the item and don't set item as modified (cache is just a convenient storage here, not some special wizardy)
				if (_style == null && _styleId != null)
				{
					InitStyle();
				}

				return _style;
			}
			set
			{
				if (_style == value) return;

				// Holds the replaced style until ClearGeometryChanges resets it.
				OriginalStyle = _style;
				if (_style != null)
				{
					_style.PropertyChanged -= _style_PropertyChanged;
				}

				// The cache returns a shared equal instance, so nodes with the same style share
				// one object. The handler moves with the style so its changes mark this node.
				value = value==null?null:LoadingContext.StyleCache.FindOrCreateStyle(value);

				_style = value;
				_styleId = value?.ID;
				if (_style != null)
				{
					_style.PropertyChanged += _style_PropertyChanged;
				}
				OnPropertyChanged("Style");
				IsStyleChanged = true;
			}
		}

		/// <summary>
		/// May return unclear info! null might also mean that no style id is specified, or specified id is null
		/// </summary>
		public Guid? StyleId
		{
			get 
			{
				return _styleId ?? (_style?.ID);
			}
		}

		void _style_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{			
			IsStyleChanged = true;
			OnPropertyChanged("Style");
		}

		public Style NetStyle
		{
			get
			{
				SceneNode current = this;
				while (current != null)
				{
					// A root or tree manager ends the walk with its own style, even when that is
					// null.
					if ((current is RootSceneNode) || (current is SceneNodeTreeManager))
						return current.Style;
					if (current.Style != null)
						return current.Style;
					current = current.Parent;
				}
				return null;
			}
		}
		#endregion

		[NonSerialized] private SceneNode _parent;
		
		/// <summary>
		/// user loader or that of parent. 
		/// Null is no loader present -> data has to be generated.
		/// </summary>
		public ISceneLoader Loader
		{
			get
			{
				// Falls back to the nearest ancestor with its own loader. It is null when none
				// exists.
				if (Parent == null && _loader == null) return null;
				return _loader!=null ? _loader : Parent.Loader;	
			}
			set
			{
				_loader = value; 
			}
		}

		[NonSerialized]
		private ISceneLoader _loader;

		[NonSerialized]
		private LoadingContext _loadingContext;

		public SceneNode Parent
		{
			get { return _parent;}
		}

		public IEnumerable<SceneNode> Parents
		{
			get
			{
				SceneNode p = Parent;
				while (p != null)
				{
					yield return p;
					p = p.Parent;
				}
			}
		}

		public bool IsUsingSharedStyle
		{
			get
			{
				// Decided by the enum name: every type not starting with "r2", including None and
				// all r3 types, counts as shared.
				return (!_renderableType.ToString().StartsWith("r2"));
			}
		}
		
		public SceneNodeFlags Flags
		{
			get { return _flags; }
			set
			{
				_flags = value;
				OnPropertyChanged("Flags");
			}
		}

		public bool HasFlag(SceneNodeFlags f)
		{
			return Core.Utils.Utils.TestFlag((int)_flags, (int)f);
		}

		public bool IsBreakingSerialization
		{
			get
			{
				return HasFlag(SceneNodeFlags.BreakSerialization);
			}
		}

		public bool IsInScene
		{
			get
			{
				SceneNode c = this;
				while (c != null)
				{
					if (c is RootSceneNode || c is SceneNodeTreeManager)
						return true;
					c = c.Parent;
				}
				return false;
			}
		}

		public bool IsDeleted { get; set; }

		public bool IsMoved { get; private set; }
		
		public LoadingContext LoadingContext
		{
			get { return _loadingContext; }
			set { _loadingContext = value; }
		}

		/// Live-dynamic, non-serialized content visibility override property. Use it when you need to show certain content groups only.
		public GRAPH_TYPE ContentVisibilityOverride
		{
			get
			{
				return _contentVisibilityOverride;
			}
			set
			{
				_contentVisibilityOverride = value;
			}
		}
		public bool LightsOff { get; set; }

		#region Static
		public static SceneNode CreateNewNode(LoadingContext context)
		{
			return CreateNewNode(Guid.NewGuid(), context);
		}

		static SceneNode CreateNewNode(Guid id, LoadingContext context)
		{
			var n = new SceneNode(id);
			// Registered in the node cache only when a context is given.
			context?.NodeCache.Register(n);
			return n;
		}

		public static SceneNode CreateNewNode(string name, LoadingContext context)
		{
			var n = CreateNewNode(context);
			n._name = name;
			return n;
		}

        public static SceneNode CreateNewNode(string name, Guid id, LoadingContext context)
        {
            var n = CreateNewNode(id, context);
            n._name = name;
            return n;
        }
		#endregion

		/// <summary>
		/// Only the value holders are set up here. Deserialization relies on AfterDeserialize to
		/// run Init.
		/// </summary>
		protected SceneNode()
		{
			InitValueHolders();	
		}

		protected SceneNode(Guid id) : this()
		{
			_id = id;
			Init();
			this.LogConstructor();
		}

		private SceneNode(bool initializeRenderable) : this(Guid.NewGuid())
		{
			if (initializeRenderable)
				InitRenderable();
		}

		#region Disposing

		private bool _disposed;

		//for debug
		public string DebuggerDisplay
		{
			get
			{
				return
					"{0} {1} [{2}] M={3} Id={4}".FormatMe(Name, RenderableType, InternalId,
						base.IsModified, ID);
			}
		}

		public Action<Object> DisposeImplementation { get; set; }

		public override bool IsDisposed => _disposed;

		public bool IsDisposing { get; private set; } = false;

		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				this.ExecuteDisposeImplementation(disposing);
				if (disposing)
				{
					IsDisposing = true;
					// Cleared for the whole subtree first, so teardown raises no modify
					// notifications.
					NotifyModifyChanged = null;
					// Detaching while IsDisposing is true keeps the parent's collection handler
					// from listing this node as deleted.
					if (_parent != null)
					{
						if (_parent._deletedNodes != null) _parent._deletedNodes.Remove(this);
						_parent.SubNodes.Remove(this);
					}

					if (_nodes != null)
					{
						_nodes.CollectionChanged -= _nodes_CollectionChanged;
						// Iterates a copy, because each child removes itself from _nodes while it
						// disposes.
						_nodes.ToArray().ForEach(sn => sn.Dispose());
						_nodes.Clear();
					}
					if (_geometries != null)
					{
						_geometries.CollectionChanged -= _geometries_CollectionChanged;
						foreach (Geometry n in _geometries)
						{
							if (n == null)
								RedPillMod.Fail("dev.user",
									"Geometry is null because of null deserializer. ", false);
							else
							{
								LoadingContext?.GeometryCache.Remove(n.ID);
								if (n != null) n.Dispose();
							}
						}
						_geometries.Clear();
						_geometries = null;
					}

					// Setting Style to null unsubscribes the style handler.
					if (_style != null)
						Style = null;
					OriginalStyle = null;
					if (_rnd != null)
					{
						_rnd.DisposeWithNode(false);
						_rnd = null;
					}
					_nodes = null;
				}
				// Runs even when disposing is false, so the cache never keeps a disposed node.
				if (_loadingContext != null)
					LoadingContext.NodeCache.Remove(ID);

				Created = null;
				AfterUpdate = null;
				_disposed = true;
			}
			base.Dispose(disposing);
			IsDisposing = false;
		}

		#endregion

		#region Init 

		private void InitValueHolders()
		{
			// Scale and translation use the length unit, and rotation uses the angle unit, from
			// settings.
			_scale = new ValueHolderLightVector(1, 1, 1, Settings.GetUnits().Length);
			_translation = new ValueHolderLightVector(0, 0, 0,Settings.GetUnits().Length);
			_rotation = new ValueHolderLightVector(0, 0, 0, Settings.GetUnits().Angle);
		}

		/// <summary>
		/// Runs from the id constructor and from AfterDeserialize. It ends with _isModified false;
		/// AfterDeserialize sets it back afterwards.
		/// </summary>
		private void Init()
		{
			if (_nodes == null)
			{
				_nodes = new SceneNodeCollection();				
			}
			
			_nodes.CollectionChanged += _nodes_CollectionChanged;
			// Deserialized children get their parent here, without raising Add events.
			_nodes.ForEach(n => n._parent = this);
		
			SetMatrix();

			_isModified = false;
		}

		/// <summary>
		/// This usualy happend after deserialization. This is the time to initialize any child objects.
		/// Warning! This method should not reset changes flags to false (like in normall Init method).
		/// This could happen after deserialization, when we want to configure node to make it change-noticable by following code. 
		/// </summary>
		public void InitRecursive(bool renumberGeoms, Dictionary<Guid, Guid> renumberDict, Dictionary<Guid, Guid> mergedStyles)
		{
			// LoadingContext must already be set; it is dereferenced unconditionally.
			if (LoadingContext.NodeCache[_id] == null)
				LoadingContext.NodeCache.Register(this);

			if (renumberGeoms && _geometryIds != null)
			{
				// Every stored geometry id must be a key in renumberDict, or the indexer throws
				// KeyNotFoundException.
				_geometryIds = new GuidList(_geometryIds.Select(id => renumberDict[id]));
			}
			InitGeometries();
			
			// merge styles
			if ((mergedStyles != null) && (_styleId != null) && mergedStyles.ContainsKey(_styleId.Value))
			{
				_styleId = mergedStyles[_styleId.Value];
			}
			InitStyle();
			SubNodes.ForEach(n => n.InitRecursive(renumberGeoms,renumberDict,mergedStyles));
		}

		private void InitGeometries()
		{
			if (_geometries != null) return;
			if (_geometryIds != null && _geometryIds.Count > 0)
			{				
				_geometries = new ObservableClearableCollection<Geometry>();
				// Subscribed before AddRange so each loaded geometry gets its AfterModified
				// handler through the Add event.
				_geometries.CollectionChanged += _geometries_CollectionChanged;
				_geometries.AddRange(LoadingContext.GeometryCache.Find(_geometryIds, GetSerializerFromLoader));
			}
			else
			{
				_geometries = new ObservableClearableCollection<Geometry>();
				_geometries.CollectionChanged += _geometries_CollectionChanged;
			}
		}

		private void AddGeomHandlers(IEnumerable<Geometry> geoms)
		{
			foreach (Geometry g in geoms)
			{
				if (g == null)
					RedPillMod.Fail("dev.user", "Geometry is null because of invalid part, has null deserializer. ", false);
				else
					g.AfterModified += g_AfterModified;
			}
		}

		private void RemoveGeomHandlers(IEnumerable<Geometry> geoms)
		{
			foreach (Geometry g in geoms)
			{
				if (g != null) g.AfterModified -= g_AfterModified;
			}
		}

		private void g_AfterModified(object sender, EventArgs e)
		{		
			IsGeometryChanged = true;
			OnAfterModified();
		}


		public void SetStyleId(Guid? styleId)
		{
			// Clearing Style first unsubscribes and records OriginalStyle. The id set next is
			// resolved lazily by the Style getter.
			Style = null;
			_styleId = styleId;
			OnPropertyChanged("Style");
			IsStyleChanged = true;
		}

	    internal void InitStyle(Guid styleId)
	    {
	        SetStyleId(styleId);
	        InitStyle();
	    }

    	/// <summary>
		/// Initialize style after deserialization
		/// </summary>
		private void InitStyle()
		{
			if (_style == null && _styleId != null)
			{
				_style = LoadingContext.StyleCache.Find(_styleId, GetSerializerFromLoader);
					
				if (_style != null)
				{
					_style.PropertyChanged += _style_PropertyChanged;
				}
			}
		}


        protected override void OnBeforeInternalIdChanged()
        {
            // Internal id 0 means no cache key was registered.
            if (_internalId != 0 && LoadingContext != null)
                LoadingContext.NodeCache.UnRegisterKey(_internalId);
        }
		 protected override void OnAfterInternalIdChanged()
		{
			if (_rnd != null)
			    _rnd.GS_ID = InternalId;
			// Re-registered under the new key only once the node is created.
			if (IsCreated) // cache key may have changed here !!!, defence lines
				LoadingContext.NodeCache.RegisterKey(this, _internalId);
			if (IsCreated && Created != null)
			{
				Created(this, EventArgs.Empty);
			}
		}

		protected override void OnBeforeIdChanged()
		{
			_oldID = ID;
		}

		 protected override void OnAfterIdChanged()
		{		
			if (_oldID == _id) return;
			if (LoadingContext == null) return;

				// The new id is registered before the old entry is removed.
				LoadingContext.NodeCache.Register(this);
				LoadingContext.NodeCache.Remove(_oldID);

			if (IsCreated) // cache key may have changed here !!!, defence lines
				LoadingContext.NodeCache.RegisterKey(this, InternalId);
		}

		void _geometries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// A Reset counts as a change only if items were actually cleared, so clearing an empty
			// collection is silent.
			if (e.Action != NotifyCollectionChangedAction.Reset || _geometries.HasClearedItems)
			{
				OnPropertyChanged("Geometries");
				IsGeometryCountChanged = true;
			}
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddGeomHandlers(e.NewItems.Cast<Geometry>());
					// Re-adding a geometry removed earlier takes it off the deleted list, so it is
					// not reported as both deleted and present.
					if (_deletedGeometries != null)
						e.NewItems.Cast<Geometry>().Where(g => _deletedGeometries.Contains(g)).ToArray().ForEach(g => _deletedGeometries.Remove(g));
					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Reset:
					IEnumerable<Geometry> old = e.Action == NotifyCollectionChangedAction.Reset
						? _geometries.ClearedItems
						: e.OldItems == null ? null : e.OldItems.Cast<Geometry>();
					if (old != null)
					{
						RemoveGeomHandlers(old);
						if (_deletedGeometries == null)
						{
							_deletedGeometries = new List<Geometry>(old);
						}
						else
						{
							_deletedGeometries.AddRange(old);
						}
					}
					// Releases the held cleared items once they are recorded.
					_geometries.ClearClearedItems();
					break;
			}
		}

		void _nodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action != NotifyCollectionChangedAction.Reset || _nodes.HasClearedItems)
			{
				OnPropertyChanged("Nodes");
				IsSubnodesChanged = true;
			}
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					e.NewItems.Cast<SceneNode>().ForEach(n =>
					{
						n.OnAddNode(this);
						if (_deletedNodes != null && _deletedNodes.Contains(n))
							_deletedNodes.Remove(n);
					});
					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Reset:
					IEnumerable<SceneNode> old = e.Action == NotifyCollectionChangedAction.Reset
						? _nodes.ClearedItems : e.OldItems == null ? null : e.OldItems.Cast<SceneNode>();
					if (old != null)
					{
						// Only created nodes that are not being disposed are recorded as deleted.
						// The list is kept only when this node itself is created.
						var disposedNodes = old.Where(n => n.IsCreated && !n.IsDisposing).ToList();
						
						old.ForEach(n => n.OnRemoveNode());
						if (IsCreated)
						{
							if (_deletedNodes == null) _deletedNodes = new List<SceneNode>(disposedNodes);
							else _deletedNodes.AddRange(disposedNodes);
						}
						_nodes.ClearClearedItems();
					}
					break;
			}
		}

		private void OnAddNode(SceneNode parent)
		{
			// True only when an already created node gets a different parent.
			IsMoved = parent != _parent && IsCreated;
			_parent = parent;
			// The moved subtree takes the new parent's notifier. A pending modification is
			// reported through the NotifyModifyChanged setter.
			AllSubNodesWithThis().ForEach(n => n.NotifyModifyChanged = parent.NotifyModifyChanged);

			bool mod = Geometries.Any(g => g.IsModified);
			IsGeometryChanged |= mod;
		}

		private void OnRemoveNode()
		{
			_parent = null;
			AllSubNodesWithThis().ForEach(n =>
			{
				n.NotifyModifyChanged = null;
				// A detached subtree is flagged as fully changed, so re-attaching it anywhere
				// redraws everything.
				n._isModified = n.IsMatrixChanged = n.IsGeometryChanged = n.IsStyleChanged = n.IsGeometryCountChanged = true;
			});
		}
		#endregion

		#region Click callbacks

		private List<Geometry> _deletedGeometries;

		private List<SceneNode> _deletedNodes;

		/// <summary>
		/// Returns true, when anything about this node's Matrix is changed.
		/// Methods AfterUpdate and ClearChanges of all components that
		/// are interested in this info must be updated to support that!!
		/// </summary>
		public bool IsMatrixChanged { get; private set; }

		/// <summary>
		/// Returns true, when anything about this node's style is changed.
		/// Methods AfterUpdate and ClearChanges of all components that
		/// are interested in this info must be updated to support that!!
		/// </summary>
		public bool IsStyleChanged { get; private set; }

		/// <summary>
		/// Returns true, when anything about this node's geometries is changed.
		/// Methods AfterUpdate and ClearChanges of all components that
		/// are interested in this info must be updated to support that!!
		/// </summary>
		public bool IsGeometryChanged { get; private set; }

		public bool IsGeometryCountChanged { get; private set; }

		/// <summary>
		/// Indicates change in subnode count
		/// Methods AfterUpdate and ClearChanges of all components that
		/// are interested in this info must be updated to support that!!
		/// </summary>
		public bool IsSubnodesChanged { get; private set; }

		public bool HasDeletedGeometries
		{
			get { return _deletedGeometries != null && _deletedGeometries.Count > 0; }
		}

		public bool HasDeletedSubNodes
		{
			get { return _deletedNodes != null && _deletedNodes.Count > 0; }
		}

		public IEnumerable<Geometry> DeletedGeometries
		{
			get { return _deletedGeometries; }
		}

		public IEnumerable<SceneNode> DeletedNodes
		{
			get { return _deletedNodes; }
		}

		/// <summary>
		/// In-object storage pointer to the original style
		/// This is read only paramter and first need to be set
		/// </summary>
		public Style OriginalStyle { get; private set; }

		/// <summary>
		/// Changes must be cleared everywhere
		/// </summary>
		public override void ClearChanges()
		{
			// Unlike ClearGeometryChanges, this also resets IsSubnodesChanged.
			ClearGeometryChanges();
			IsSubnodesChanged = false;
		}

		/// <summary>
		/// Changes must be cleared in graphics controller only
		/// </summary>
		public void ClearGeometryChanges()
		{
			base.ClearChanges();
			IsGeometryCountChanged = IsVisibilityChanged = IsGeometryChanged = IsStyleChanged = IsMatrixChanged = false;
			if (_deletedGeometries != null) _deletedGeometries.Clear();
			if (_deletedNodes != null) _deletedNodes.Clear();
			OriginalStyle = null;
		}

		protected override void OnAfterModified()
		{
			base.OnAfterModified();
			RaiseOnModifyChanged();
		}
		#endregion

		#region On Modify Changed 

		private Action<SceneNode> _notifyModifyChanged;

		protected Action<SceneNode> NotifyModifyChanged
		{
			get { return _notifyModifyChanged;}
			set
			{
				// A modification made while no notifier was attached is reported once, when the
				// first notifier is set.
				bool parkCall = _isModified && _notifyModifyChanged == null && value != null;

				_notifyModifyChanged = value;
				if (parkCall)
				{
					RaiseOnModifyChanged();
				}
				if (_nodes != null)
				{
					_nodes.ForEach(n => n.NotifyModifyChanged = value);
				}
			}
		}

		public void RaiseOnModifyChanged()
		{
			if (NotifyModifyChanged != null)
				NotifyModifyChanged(this);
		}
		#endregion

		#region Helpers 

		public IEnumerable<SceneNode> AllSubNodes()
		{
			// Skips the first element yielded, which is this node.
			return SubNodes.Count <= 0 ? new SceneNode[] {} : AllSubNodesWithThis().Skip(1);
		}

		/// <summary>
		/// Iterative pre-order. Children are pushed in reverse so they pop in their original order:
		/// [a,b,c] is pushed c,b,a and a comes out first. Disposed nodes are yielded but not
		/// descended.
		/// </summary>
		public IEnumerable<SceneNode> AllSubNodesWithThis()
		{
			// Simulation of recursive call
			Stack<SceneNode> stack = new Stack<SceneNode>();
			stack.Push(this);
			while (stack.Count != 0)
			{
				SceneNode current = stack.Pop();
				yield return current;
				// Push subroutines to stack
				if (current.IsDisposed == false && current.SubNodes.Count > 0)
					current.SubNodes.Reverse().ForEach(r => stack.Push(r));
				//reverse in order to make goOut recursive call first..
			}
		}

		/// <summary>
		/// When breakSearchOnLevel is true, that node and its whole subtree are left out.
		/// </summary>
		public void FillAllSubNodes(LinkedList<SceneNode> l, Predicate<SceneNode> breakSearchOnLevel)
		{
			// Simulation of recursive call
			Stack<SceneNode> stack = new Stack<SceneNode>();
			stack.Push(this);
			while (stack.Count != 0)
			{
				SceneNode current = stack.Pop();
				// on break condition, we exclude current node from list and their childs
				if (breakSearchOnLevel(current)) { continue; }
				l.AddLast(current);
				// Push subroutines to stack
				if (current.IsDisposed == false && current.SubNodes.Count > 0)
					current.SubNodes.Reverse().ForEach(r => stack.Push(r));
				//reverse in order to make goOut recursive call first..
			}
		}

		public void ApplyParentTransform(Matrix4 transform)
		{
			// Matrix4 order is translation after orientation 
			var node = transform*(Matrix4.FromTranslation(Translation)*
			                      Matrix4.FromRotation(Orientation));
			this.FillVHV(node.Rotation, null, ref _rotation);
			this.FillVHV(node.Translation, null, ref _translation);
			SetMatrix();
		}

		public void TranslateBy(Vector3 t)
		{
			Translation += t;
		}

		public void RotateBy(Vector3 r, Point3 c)
		{
			// Matrix4 order is translation after orientation 
			if (c == Translation)
			{
				// The pivot equals the translation, so only the orientation changes.
				Matrix4 node = Matrix4.FromRotation(r)*(Matrix4.FromTranslation(Translation)* Matrix4.FromRotation(Orientation));
				this.FillVHV(node.Rotation, null, ref _rotation);
				SetMatrix();
				return;
			}
			// Rotation about c, T(c)·R(r)·T(-c), is applied after the node's current transform.
			var node2 = Matrix4.FromTranslation(c.ToVector3())*
			            (Matrix4.FromRotation(r)*Matrix4.FromTranslation(-c.ToVector3()))*
			            (Matrix4.FromTranslation(Translation)*
			             Matrix4.FromRotation(Orientation));

			this.FillVHV(node2.Rotation, null, ref _rotation);
			this.FillVHV(node2.Translation, null, ref _translation);
			SetMatrix();
		}

		public void ScaleBy(Vector3 s, Point3 c)
		{
			Scale *= s;
		}
		#endregion

		#region Serialization
		public void BeforeSerialize()
		{
			// Ids are rebuilt from the live collection, with null entries dropped.
			if (_geometries != null)			
				_geometryIds = new GuidList(_geometries.WhereNotNull().Select(g => g.ID));
		    if (_dataDict != null)
		    {
		        // Null data entries are removed so they are not written.
		        var keyValues = _dataDict.Where(kv => kv.Value == null).Select(kv => kv.Key);
		        var random = keyValues.ToArray();
		        if (random.Length != 0)
		        {
		            random.ForEach(id => { _dataDict.Remove(id); });
		        }
		    }
		    _version = ApplicationInfo.CompatibilityRndrVersionInt;
		}

		public void AfterSerialize()
		{
			// Ids exist only during serialization; the live collection stays the source
			// afterwards.
			if (_geometryIds == null) return;
			_geometryIds.Clear();
			_geometryIds = null;
		}

		public void BeforeDeserialize()
		{
		}

		public void AfterDeserialize()
		{
			Init();
			// Everything is flagged as changed so the first update draws the whole node.
			// Visibility is flagged only when hidden.
			IsGeometryChanged = true;
			IsStyleChanged = true;
			IsMatrixChanged = true;
			_isModified = true;
			IsSubnodesChanged = SubNodes.Count > 0;
			IsVisibilityChanged = !IsVisible;
            // convert old unserialized dedicated holders to new one fancy unified way
		    if (_data != null)
		    {
		        // Matched by type name string, so renaming these types stops the conversion.
		        switch (_data.GetType().Name)
		        {
		            case "KeyPointLink":
		                SetData(_data, SceneNodeDataType.KeypoinLink);
		                break;
		            case "API_Part":
		                SetData(_data, SceneNodeDataType.ApiPart);
		                break;
		            case "PinMappingData":
		                SetData(_data, SceneNodeDataType.PinMappingData);
		                break;
		            case "FlatPathND":
		                SetData(_data, SceneNodeDataType.FlatPath);
		                break;
		            case "FlatSuperPinData":
		                SetData(_data, SceneNodeDataType.FlatSuperPin);
		                break;
		            case "ImageNodeData":
		                SetData(_data, SceneNodeDataType.Image3D);
		                break;
		        }

		        if (_data is ControlPointND) SetData(_data, SceneNodeDataType.ControlPoint);
		        if (_data is PCylinderBCdata) SetData(_data, SceneNodeDataType.PolyCylinder);
		    }
		    // Only format 9000: handle nodes lose their style id.
		    if (_version == 9000)
		    {
		        if (_renderableType == RENDERABLE_TYPE.r3_handle ||
		            RenderableType == RENDERABLE_TYPE.r3_mainhandle)
		            _styleId = null;
		    }


            // Older files get the Selectable and Highlightable flags.
            if (_version < 7000)
			{
				Flags |= SceneNodeFlags.Selectable | SceneNodeFlags.Highlightable;
            }
		}

		public bool ShouldSerialize(string fieldName)
		{
			if (fieldName == "_nodes")
			{
				// Children are not written when BreakSerialization is set.
				return !IsBreakingSerialization;
			}
			if (fieldName == "userProperties")
			{
				// User properties are written only when non-empty.
				return !UserProperties.IsEmpty();
			}
			return true;
		}

		[NonSerialized]
		public bool IsVisibilityChanged;

		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				_isVisible = value;
				IsVisibilityChanged = true;
				OnPropertyChanged("IsVisible");
			}
		}

		public bool HasData(SceneNodeDataType type)
		{
			if (_dataDict == null) return false;
			return _dataDict.ContainsKey(type);
		}

		/// <summary>
		/// This need to be safe call
		/// This function should be not called just when need, not only use shared object instance
		/// E.G.: When inserting any component, it can be accessed while PreCalculating jobs are being preformed and the shared data structure can be shared, but may not exist yet
		/// 
		/// May return null
		/// </summary>
		public T GetData<T>(SceneNodeDataType type)
		{
			if (_dataDict == null) return default(T);
			object o = _dataDict.TryGet(type);
			if (o == null) return default(T);
			// Throws InvalidCastException when the stored object is not a T.
			return (T) o;
		}

		public void ClearData()
		{
			if (_dataDict == null) return;
			_dataDict.Clear();
			_dataDict = null;
		}

		public void SetData(object d, SceneNodeDataType type)
		{
			// A null value removes the entry. PropertyChanged is raised even when nothing was
			// stored or removed.
			if (_dataDict == null && d == null) return;
			if (_dataDict == null) _dataDict = new Dictionary<SceneNodeDataType, object>();
			if (d == null && _dataDict.ContainsKey(type)) _dataDict.Remove(type);
			else if (d != null) _dataDict[type] = d;
			OnPropertyChanged("Data");
		}

		public SceneNode Copy(Dictionary<Guid,Guid> renumberDictionary)
		{
			var contextSN = LoadingContext.NodeCache;
			var contextGeom = LoadingContext.GeometryCache;
			// Clones via serialization, then gives each cloned node fresh geometries and a fresh
			// id.
			var cc = Core.Utils.Utils.MemoryClone(this, SerializeFormat.FlexMemory);
			cc._loader = _loader;
			foreach (var source in cc.AllSubNodesWithThis())
			{
				source._geometryIds.Clear();
				source.Geometries.Clear();

				// Must be looked up before AssignGuid, which replaces source.ID.
				var targetNode = contextSN.Find(source.ID, null);

				AssignGuid(source, contextSN, renumberDictionary);
				// load geometries - no need of touch/copy of medatada because of meta-metadata layer 
				source.Geometries.AddRange(targetNode.Geometries.Select(g => g.Copy(contextGeom, renumberDictionary)));
				source._loader = targetNode._loader;
			}
			return cc;
		}

		public void MoveToContext(LoadingContext cntxt)
		{
			// Uses the old context, so this must run before LoadingContext is reassigned.
			LoadingContext.NodeCache.Remove(ID);
			cntxt.NodeCache.Register(this);
			var gContextOld = LoadingContext.GeometryCache;
			LoadingContext = cntxt;
			var gContextNew = cntxt.GeometryCache;
			foreach (var g in Geometries)
			{
				gContextOld.Remove(g.ID);
				gContextNew.Register(g);
				g.LoadingContext = cntxt;					
			}
			foreach (var n in SubNodes)
			{
				n.MoveToContext(cntxt);
			}
		}

		public void Renumber(Dictionary<Guid,Guid> renumberDictionary)
		{
			Guid newGUID = Guid.NewGuid();
			// Maps old id to new for callers remapping references. Without a context the field is
			// set directly.
			renumberDictionary[_id] = newGUID;
			if (_loadingContext == null) _id = newGUID;
			else ID = newGUID;
		}

		private static void AssignGuid(SceneNode n, SceneNodeManager ctx, Dictionary<Guid, Guid> renumberDictionary)
		{
			Guid newGUID = Guid.NewGuid();
			if (renumberDictionary != null)
			{
				renumberDictionary[n.ID] = newGUID;
			}
			// Set on the field. Register adds the new id but does not remove an entry under the
			// old one.
			n._id = newGUID;
			// previously was registered for this id, but id is trying to be peristent over sessions. This newGUID is new in this session, so register it
			ctx.Register(n); // renumbered nodes may be registered again
        }
		#endregion

		#region Serialization +++
		public ISceneNodeDeSerializer GetSerializerFromLoader()
		{
			// Returns null when no SceneLoader is found up the chain. Otherwise the loader is
			// activated for this node's context first.
			SceneLoader l = Loader as SceneLoader;
			if (l == null) return null; // safety clause
			l.Activate(LoadingContext);
			return l.Serializer;
		}
		#endregion

		public bool HasOwnLoader
		{
			get { return _loader != null; }
		}

		/// <summary>
		/// Relese memory consuming loader after cache regeneration.
		/// </summary>
		public void ReleaseOwnLoader()
		{
			// Only a loader owned by this node is disposed. Afterwards Loader falls back to the
			// parent's.
			if (!HasOwnLoader)
				return;

			_loader.Dispose();
			_loader = null;
			Log.WriteVerbose($"Disposed loader for {Name}");
		}

		public void RaiseAfterUpdate()
		{
			AfterUpdate?.Invoke(this,EventArgs.Empty);
		}
		[Serialized("metag")]
		BREPMetaGeometryData _metaGeometry;

		private CustomMetaGeometryData _metaGeometry1;

		public IMetaGeometryData MetaGeometry
		{
			get
			{
				// Priority: BREP data, then custom data, then the first geometry implementing
				// IMetaGeometryData. Geometries are not loaded for this.
				return (IMetaGeometryData) _metaGeometry 
					?? (IMetaGeometryData) _metaGeometry1
					?? _geometries.EmptyIfNull().OfType<IMetaGeometryData>().FirstOrDefault();
			}
			set
			{
				// Any value that is not one of these types clears both fields.
				_metaGeometry = value as BREPMetaGeometryData;
				_metaGeometry1 = value as CustomMetaGeometryData;
			}
		}
		#region Data
		/// /// DONT USE DATA HOLDER IF NOT NECESSARY, USE PSEUDOGEOMETRY INSTEAD :)
		[Serialized("data")]
		[Obsolete("uz nepouzivat! ")]
		protected object _data;

		[Serialized("cdata")]
		protected Dictionary<SceneNodeDataType, object> _dataDict;

		public PropertyList UserProperties // must be public for serialize :)
		{
			get { return _userProperties; }
			set
			{
				_userProperties = value;
				RaisePropertyChanged("userProperties");
			}
		}

		#endregion

		// Convenience methods for all-clear nodes
		public void Add(SceneNode n)
		{
			// Duplicates are ignored.
			if (!SubNodes.Contains(n)) SubNodes.Add(n);
		}

		public bool Remove(SceneNode n)
		{
			return SubNodes.Remove(n);
		}

		public void Add(Geometry g)
		{
			if (!Geometries.Contains(g)) Geometries.Add(g);
		}

		public bool Remove(Geometry g)
		{
			return Geometries.Remove(g);
		}

		// specialized (optimized) methods
		public static void MoveGeometry(Geometry g, SceneNode from, SceneNode to)
		{
			from.Remove(g);
			// Taken off the source's deleted list, so a move is not reported as a deletion.
			from._deletedGeometries.Remove(g);
			to.Add(g);
			g.OnGeometryMoved();
		}

		public void DebugDisplayTree()
		{
			Disp(1,SubNodes);
		}

		private void Disp(int level, IEnumerable<SceneNode> nodes)
		{
			if (nodes == null) return;
			foreach (var node in nodes)
			{
				string l = new string(' ', level);
				Trace.WriteLine("{0} {1} [{2}] g:{3} s:{4}".FormatMe(l, node.Name, node.RenderableType, node.Geometries.Count, node.Style));
				Trace.WriteLine("{0} _ {1}".FormatMe(l,node.Matrix.ToString().Replace(Environment.NewLine, "||")));
				if (node.Geometries.Count>0)
					Trace.WriteLine("{0} Geometries :[{1}]".FormatMe(l, node.Geometries.Select(g=> g.GetType().Name).Aggregate((a,b)=> a + ", " + b)));
				Disp(level + 1, node.SubNodes);
			}
		}

		#region ToString overrides
		public override string ToString()
		{
			return "'{0}'\t{1}\t[{2}]\tr:{3}\tg:{4}\n{5}Has style:{6}\t GUID:'{7}'"
				.FormatMe(Name,ID,InternalId,RenderableType,Geometries.Count,Matrix,(StyleId!=null),StyleId.ToString());
		}
		#endregion
	}
}
