/*
 * Holds scene nodes in two forms: an observable collection and a plain list serialized under
 * "nodesl". The light list is built by copying any sequence of nodes.
 */
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Collections;
using System.Collections.Generic;


namespace QUADATO.Harness.Graphics.Geometrics
{
    [SerializedClass("nodes")]
    public class SceneNodeCollection : ObservableClearableCollection<SceneNode>
    {

        /// <summary>
        /// Exposes the inherited HardClear to code in the same assembly.
        /// </summary>
        internal void HardClearInt()
        {
            HardClear();
        }

        /// <summary>
        /// Returns new "de-collectionized" list.
        /// </summary>
        /// <returns></returns>
        public List<SceneNode> ToList()
        {
            // Copies the current items, so later changes to the collection do not reach the
            // returned list.
            return new List<SceneNode>(this);
        }

    }


    [SerializedClass("nodesl")]
    public class SceneNodeCollectionLight : List<SceneNode>
    {
        private SceneNodeCollectionLight()
        {
            //deserialization
        }

        public SceneNodeCollectionLight(IEnumerable<SceneNode> data):base(data)
        {
            
        }
    }
}
