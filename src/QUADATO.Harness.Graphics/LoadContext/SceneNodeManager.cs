/*
 * Adds a two-way map between long keys and node IDs on top of the scene node registry, and binds
 * nodes to the LoadingContext while they are registered. No deserialization hook is passed to the
 * base, so LoaderFunc finds nothing for scene nodes.
 */
namespace QUADATO.Harness.Graphics.LoadContext
{
    using Geometrics;
    using MathLib;
    using Serializers;
    using System.Collections.Generic;
    using System;
    public class SceneNodeManager : Manager<SceneNode>
    {
        Dictionary<long, Guid> _nodesByKey;
        Dictionary<Guid, long> _nodesByGL;

        public SceneNodeManager(LoadingContext context) : base(context, null)
        {
            _nodesByKey = new Dictionary<long, Guid>();
            _nodesByGL = new Dictionary<Guid, long>();
        }

        public SceneNode FindByKey(long k)
        {
            if (!_nodesByKey.ContainsKey(k)) return null;
            var id = _nodesByKey[k];
            // An unknown key yields null; a known one resolves through Find, which here only
            // checks the dictionary.
            return Find(id, null);
        }

        public void RegisterKey(SceneNode n, long key)
        {
            _nodesByKey[key] = n.ID;
            _nodesByGL[n.ID] = key;
        }

        public void UnRegisterKey(long key)
        {
            if (_nodesByKey.TryGetValue(key, out Guid id))
            {
                _nodesByKey.Remove(key);
                _nodesByGL.Remove(id);
            }
        }

        protected override void OnAdd(SceneNode value)
        {
            value.LoadingContext = this.LoadingContext;
            base.OnAdd(value);
        }

        protected override void OnRemove(Guid key, SceneNode value)
        {
            if (value is null) value = this[key];
            // The context is cleared only if it still points at this manager's context.
            if (value != null && value.LoadingContext == LoadingContext) value.LoadingContext = null;

            // _nodesByGL holds the long key for the node ID, and UnRegisterKey drops both
            // directions.
            if (_nodesByGL.TryGetValue(key, out var id))
            {
                UnRegisterKey(id);
            }

            base.OnRemove(key, value);
        }
    }
}
