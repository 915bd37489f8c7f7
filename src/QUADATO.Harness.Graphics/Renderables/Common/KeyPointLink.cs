/*
 * Stores a serializable reference to a key point on another renderable: the linked ID, the key
 * point index, and a vertex in the link's local coordinates. During loading, GetLink first looks
 * the ID up in RenderableConfig, then reads it as a GUID and searches the load context's node
 * cache. GetKeyPointPosition turns the local vertex into world coordinates with the link's net
 * transform. For vertex-based links that have no vertex yet, it falls back to the index and caches
 * the result as a local vertex.
 */
using System;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Serializable data structure holding the information to link key points.
    /// </summary>
    [Serializable]
    [SerializedClass("kp_link")]
    public class KeyPointLink
    {
        [Serialized("lid", true)] protected string _linkId;
        /// <summary>
        /// -1 and Point3.Invalid mark an unset index and an unset vertex; IsValid accepts a link
        /// where either one is set.
        /// </summary>
        [Serialized("lindex", true)] protected int _linkIndex = -1;
        [Serialized("vertex", true)] protected Point3 _vertex = Point3.Invalid;

        public KeyPointLink()
        {
        }

        public KeyPointLink(IKeyPoint keyPoint)
        {
            _linkId = keyPoint.Link.ID;
            _linkIndex = keyPoint.LinkIndex;
            // Multiplying by the inverse net transform stores the center in the link's local
            // frame, so the point follows the link when it moves.
            _vertex = keyPoint.Link.GetNetTransform().Inverse() * keyPoint.Center;
        }

        public KeyPointLink(string linkId, int linkIndex, Point3 vertex)
        {
            _linkId = linkId;
            _linkIndex = linkIndex;
            _vertex = vertex;
        }

        /// <summary>
        /// Gets the RR link.
        /// </summary>
        /// <param name="context">The loading context containig all renderables already loaded.</param>
        /// <returns></returns>
        public IRenderable GetLink(LoadingContext context)
        {
            var renLink = RenderableConfig.Find(_linkId) ?? null;
            if (renLink == null) // no catalog part, find the instance
            {
                // An ID that is not found in the config and is not a GUID resolves to no link.
                if (!Guid.TryParse(_linkId, out var tmp)) return null;
                var node = context.NodeCache.Find(tmp, null) as SceneNode;
                if (node != null) renLink = node.Renderable;
            }

            return renLink;
        }

        /// <summary>
        /// Gets the key point position.
        /// </summary>
        /// <param name="context">The loading context containig all renderables already loaded.</param>
        /// <returns></returns>
        public Point3 GetKeyPointPosition(LoadingContext context)
        {
            var rlink = GetLink(context);
            if (rlink==null) return Point3.Invalid;

            if (rlink.VertexKeyPoints)
            {
                // A stored vertex wins over the index; only when it is missing is the index lookup
                // done and its result cached in _vertex.
                if (_vertex.IsValid()) 
                    return rlink.GetNetTransform() * _vertex;

                Point3 ret = rlink.GetKeyPointPosition(_linkIndex);
                _vertex = rlink.GetNetTransform().Inverse() * ret;
                return ret;
            }

            // Links that are not vertex-based are always resolved by index.
            return rlink.GetKeyPointPosition(_linkIndex);
        }

        public string LinkId => _linkId;
        public int LinkIndex => _linkIndex;
        public Point3 Vertex => _vertex;


        public bool IsValid(LoadingContext context)
        {
            if (GetLink(context)==null) return false;
            // The single | evaluates both sides, which gives the same result as an OR here.
            return _linkIndex >= 0 | _vertex.IsValid();
        }
    }
}
