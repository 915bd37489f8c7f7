/*
 * Root scene node that records which nodes report modifications, through its NotifyModifyChanged
 * callback, in a set that callers read and clear. DirtyChanged fires only when Process_Dirty is
 * enabled, and only on a node's first report since the last clear, provided the node lies under a
 * scene or shows an R3DCenterPlanes renderable. Dispose detaches the callback and empties the set
 * before base disposal, then raises Disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;

namespace QUADATO.Harness.Graphics.Geometrics
{
    public class SceneNodeTreeManager:SceneNode
    {
        private HashSet<SceneNode> _changeSet;

        public event EventHandler Disposed;
        public event EventHandler DirtyChanged;

        public SceneNodeTreeManager(string name) : base(Guid.NewGuid())
        {
            this.Name = name;
            this.NotifyModifyChanged = OnNotifyModifyChanged;
            this._changeSet = new();
        }

        /// <summary>
        /// Determines if the current tree contains a RootSceneNode and if so, if it IsPartOfScene
        /// </summary>
        public static bool IsUnderScene(SceneNode node)
        {
            // The node itself counts, so the nearest RootSceneNode at or above it decides. With
            // none found, the result is false.
            SceneNode current = node;

            while (current is not null)
            {
                if(current is RootSceneNode rsn)
                {
                    return rsn.IsPartOfScene;
                }

                current = current.Parent;
            }

            return false;
        }

        public bool HasChangedItems => _changeSet?.Count != 0;
        public IEnumerable<SceneNode> ChangedNodes => _changeSet;
        public void ClearChangeSetEx() => _changeSet.Clear();

        private void OnNotifyModifyChanged(SceneNode node)
        {
            // Duplicates return early, so a node already in the set raises no further DirtyChanged
            // until ClearChangeSetEx runs.
            if (_changeSet is null || _changeSet.Contains(node))
                return;

            _changeSet.Add(node);

            if (RenderableConfig.Process_Dirty)
            {
                if(IsUnderScene(node) || node?.Renderable is R3DCenterPlanes)
                {
                    DirtyChanged.Fire(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnAfterInternalIdChanged() { }
        protected override void OnBeforeInternalIdChanged() { }

        /// <summary>
        /// Disposed fires only after base disposal has finished.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.NotifyModifyChanged = null;
            _changeSet.Clear();
            base.Dispose(disposing);
            Disposed.Fire(this, EventArgs.Empty);
        }
    }
}
