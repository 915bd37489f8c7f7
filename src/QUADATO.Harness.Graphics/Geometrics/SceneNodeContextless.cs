/*
 * Provides a scene node that is built without a loading context and gets a fresh Guid when
 * constructed. It overrides both internal-id hooks with empty bodies, so the base class hooks do
 * not run when InternalId changes.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.LoadContext;
using System;

namespace QUADATO.Harness.Graphics.Geometrics
{
	public class SceneNodeContextless : SceneNode
    {

        /// <summary>
        /// The only way outside subclasses can create an instance, because the constructor is
        /// protected.
        /// </summary>
        public static SceneNodeContextless CreateNewNode(string name)
        {
            SceneNodeContextless node = new SceneNodeContextless() { Name = name };
            return node;
        }

        #region construction and destruction

        protected SceneNodeContextless() : base(Guid.NewGuid())
        {
        }

        protected override void OnAfterInternalIdChanged()
        {
   
        }

        protected override void OnBeforeInternalIdChanged()
        {
         
        }


        #endregion

    }
}
