/*
 * Builds top-level scene nodes that are named at creation and flagged as part of a scene or not.
 * The private constructor means CreateNewNode is the only way to make one.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.LoadContext;

namespace QUADATO.Harness.Graphics.Geometrics
{
	public class RootSceneNode : SceneNodeContextless
	{

        public static RootSceneNode CreateNewNode(string name, bool scene=false)
        {
            RootSceneNode node = new RootSceneNode() { Name = name,IsPartOfScene=scene };
            return node;
        }

        #region construction and destruction

        private RootSceneNode() : base()
        {
        }

        /// <summary>
        /// The setter is private, so the flag can only be set through the factory's initializer.
        /// </summary>
        public bool IsPartOfScene
        {
            get; private set;
        }

        #endregion

    }
}
