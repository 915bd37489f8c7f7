/*
 * Serves as the base for loaders that read a saved scene through an ISceneNodeDeSerializer and
 * hand the resulting nodes and renderables to a scene. The usual order is LoadData, then
 * AddToScene. LoadData activates the loader so the subclass can set up _serializer, then either
 * delegates old-format data to the subclass or deserializes the nodes directly. AddToScene appends
 * the loaded top-level renderables, runs validators and records the starting renderable IDs.
 * _nodes and _rnd are the state that loading fills, and Dispose clears them and disposes the
 * serializer.
 */
namespace QUADATO.Harness.Graphics.Serializers
{
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Common.Extensions;
    using QUADATO.Harness.Core.Common;
    using QUADATO.Harness.Core.Extensions;
    using QUADATO.Harness.Core.Interfaces;
    using QUADATO.Harness.Graphics;
    using QUADATO.Harness.Graphics.Geometrics;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
    using QUADATO.Harness.Graphics.GraphicsControls;
    using QUADATO.Harness.Graphics.Interfaces;
    using QUADATO.Harness.Graphics.LoadContext;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class SceneLoader : ISceneLoader, IDisposable
    {
        protected ISceneNodeDeSerializer _serializer;
        protected List<IRenderable> _rnd;
        protected List<SceneNode> _nodes;
        private SerializerLifetime _lifetime;

        protected SceneLoader()
        {
            this.ForceRenumber = false;
        }

        public void AddToScene(IRenderable scene, IGraphicsControl ctrl)
        {
            bool repaired;
            this.AddToScene(scene, out repaired, ctrl);
        }

        /// <summary>
        /// repaired reports whether any IDataValidator in the scene changed its data. Renderables
        /// stays null until loading has filled _rnd, and in that case nothing is appended.
        /// </summary>
        public void AddToScene(IRenderable scene, out bool repaired, IGraphicsControl ctrl = null)
        {
            if (this.Renderables != null)
            {
                scene.AddRange(this.Renderables);
            }
            repaired = this.CheckAndRepair(scene);
            this.StartRenderables = new List<string>();
            // For each renderable the scene visits, its ID is recorded in StartRenderables and
            // Dirty is set to ForceRenumber, so a renumbered load leaves them marked dirty. Groups
            // get the control as owner.
            scene.ForEach(delegate (IRenderable B) {
                this.StartRenderables.Add(B.ID);
                B.Dirty = this.ForceRenumber;
                if (B is IRenderableGroup)
                {
                    (B as IRenderableGroup).Owner = ctrl;
                }
            });
            // Only a BaseRenderable_New scene gets a back-reference to this loader on its node.
            if (scene is BaseRenderable_New)
            {
                (scene as BaseRenderable_New).Node.Loader = this;
            }
        }

        protected abstract void CreateSerializer();
        public void LoadData(SerializerLifetime regiserLifetime, bool register, LoadingContext context)
        {
            this._lifetime = regiserLifetime;
            this.Activate(context);
            if (this.IsOldVersion())
            {
                // The context is exposed through the static LoadingContext.GetLoadingContextFunc
                // only while HandleOldVersion runs, and it is set back to null afterwards.
                LoadingContext.GetLoadingContextFunc = () => context;
                this.IsNonInclude = true;
                this.HandleOldVersion(context);
                LoadingContext.GetLoadingContextFunc = null;
            }
            else
            {
                // When renumbering, dict receives old-to-new Guid pairs. They are copied into
                // RndRenumberDict in "N" hex form, the string map handed to each Renumber call.
                Dictionary<Guid, Guid> dict = new Dictionary<Guid, Guid>();
                this._nodes = this._serializer.Deserialize(context, this.ForceRenumber, dict, true, true);
                if (this.ForceRenumber)
                {
                    this.RndRenumberDict = new Dictionary<string, string>(dict.Count);
                    foreach (KeyValuePair<Guid, Guid> kvp in dict)
                    {
                        this.RndRenumberDict[kvp.Key.ToString("N")] = kvp.Value.ToString("N");
                    }
                }
                // This static switch turns off name generation for the walk, renumbering and
                // registration below, and turns it back on at the end.
                RenderableConfig.Generate_names = false;
                // Produces a flattened list of each top-level node's renderable followed by all of
                // its descendants.
                IRenderable[] result = this.GetAllRenderables(this.Nodes).ToArray();
                if (this.ForceRenumber)
                {
                    result.OfType<IRenumberable>().ForEach(delegate (IRenumberable r) {
                        r.Renumber(this.RndRenumberDict);
                    });
                }
                foreach (BaseRenderable_New item in from B in result.OfType<BaseRenderable_New>() select B)
                {
                    // Each renderable takes its Properties from its node's UserProperties.
                    item.Properties = item.Node.UserProperties;
                }
                if (register)
                {
                    result.ForEach(r => r.Register());
                }
                if (this.Nodes != null)
                {
                    // _rnd holds only the top-level renderables, one per node in Nodes.
                    this._rnd = (from B in this.Nodes select B.Renderable).Cast<IRenderable>().ToList<IRenderable>();
                }
                RenderableConfig.Generate_names = true;
            }
        }

        /// <summary>
        /// Old-format data yields an empty dictionary. Otherwise the settings come from the
        /// "Custom" section, which needs _serializer to be set by an earlier Activate.
        /// </summary>
        public Dictionary<string, object> LoadCustomSettings()
        {
            if (this.IsOldVersion())
            {
                return new Dictionary<string, object>();
            }
            return this._serializer.DeserializeCustomSettings("Custom");
        }

        /// <summary>
        /// Works without a prior load. If no serializer exists, it activates one and then disposes
        /// the whole loader at the end, which also clears any nodes and renderables.
        /// </summary>
        public void LoadCustomSettings(IGraphicsControl ctrl, LoadingContext ctx)
        {
            bool mustDispose = false;
            if (this._serializer == null)
            {
                mustDispose = true;
                this.Activate(ctx);
            }
            if (this.IsOldVersion())
            {
                this.LoadCustomSettingsOld(ctrl);
            }
            else
            {
                ctrl.LoadSettings(this._serializer.DeserializeCustomSettings("Custom"));
            }
            if (mustDispose)
            {
                this.Dispose();
            }
        }

        public bool IsRegistered { get; set; }

        public bool IsNonInclude { get; private set; }

        public IEnumerable<SceneNode> Nodes =>
            this._nodes;

        public IEnumerable<IRenderable> Renderables =>
            this._rnd;

        public ISceneNodeDeSerializer Serializer =>
            this._serializer;

        public bool ForceRenumber { get; set; }

        public Dictionary<string, string> RndRenumberDict { get; protected set; }

        public List<string> StartRenderables { get; protected set; }

        public SerializerLifetime Lifetime
        {
            get => 
                this._lifetime;
            set => 
                this._lifetime = value;
        }

        /// <summary>
        /// Null nodes give an empty sequence instead of throwing.
        /// </summary>
        private IEnumerable<IRenderable> GetAllRenderables(IEnumerable<SceneNode> nodes) => 
            ((nodes == null) ? new IRenderable[0] : (from n in nodes select n.Renderable).SelectMany<BaseRenderable_New, IRenderable>((Func<BaseRenderable_New, IEnumerable<IRenderable>>) (r => (r.ChildrenFlat<IRenderable>().Prepend<IRenderable>(r)))));

        public IEnumerable<SceneNode> GetAllNodes() => 
            this.Nodes.SelectMany<SceneNode, SceneNode>(r => r.AllSubNodesWithThis());

        /// <summary>
        /// Removes at most one top-level node whose ID matches, scanning from the end. Nested
        /// sub-nodes are not searched.
        /// </summary>
        public void RemoveNode(SceneNode node)
        {
            if (node != null)
            {
                for (int i = this._nodes.Count - 1; i >= 0; i--)
                {
                    if (this._nodes[i].ID == node.ID)
                    {
                        this._nodes.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// _nodes is cleared but the list is kept, while _rnd is cleared and then set to null.
        /// </summary>
        public virtual void Dispose()
        {
            if (this._rnd != null)
            {
                this._rnd.Clear();
            }
            if (this._nodes != null)
            {
                this._nodes.Clear();
            }
            if (this._serializer != null)
            {
                this._serializer.Dispose();
            }
            this._rnd = null;
        }

        public bool PrepareSharedGeometryReaders(SharedGeometryBase g) => 
            this._serializer.PrepareSharedGeometryReaders(g);

        /// <summary>
        /// Registration with the context is skipped for the OnRequest lifetime. Subclass overrides
        /// call this first and then build their serializer.
        /// </summary>
        public virtual void Activate(LoadingContext context)
        {
            if (this.Lifetime != SerializerLifetime.OnRequest)
            {
                context.RegisterSerializer(this, this.Lifetime, null);
            }
        }

        public void AfterSave()
        {
            this.IsNonInclude = false;
        }

        /// <summary>
        /// Uses |= so every validator runs, even after one has already reported a change.
        /// </summary>
        private bool CheckAndRepair(IRenderable scene)
        {
            bool modified = false;
            scene.ChildrenFlat<IRenderable>().OfType<IDataValidator>().ForEach(delegate (IDataValidator r) {
                modified |= r.ValidateData();
            });
            return modified;
        }

        public abstract bool IsNewWindow();
        protected abstract void HandleOldVersion(LoadingContext c);
        protected abstract void LoadCustomSettingsOld(IGraphicsControl ctrl);
        protected abstract bool IsOldVersion();
    }
}
