/*
 * Represents a node that stands for another node, held in DuplicatedNode, and gets a new Guid of
 * its own. It registers in the loading context's node cache, or skips registration when the
 * context is null.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.LoadContext;
using System;

namespace QUADATO.Harness.Graphics.Geometrics
{
	public class SceneNodeDuplicate : SceneNode
    {

        public SceneNodeDuplicate(LoadingContext context) : base(Guid.NewGuid())
        {
            if (context != null)
            {
                context.NodeCache.Register(this);
            }
        }

        public SceneNode DuplicatedNode { get; set; }
    }
}
