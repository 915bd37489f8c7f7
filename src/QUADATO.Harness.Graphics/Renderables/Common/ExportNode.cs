using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// A Node structure to be used in export of low level graphic structure of 3D objects
    /// </summary>
    public abstract class ExportNode
    {
        #region abstract methods
        /// <summary>
        /// The graphic node this <see cref="ExportNode"/> is referring to.
        /// </summary>
        public abstract SceneNode Node { get; }
        /// <summary>
        /// The subnodes of this structure is referring to.
        /// </summary>
        public abstract IEnumerable<ExportNode> SubNodes { get; }

        /// <summary>
        /// The name will be used to create Structure Node
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Only scale unit geometries by transformation matrix of corresponding node if true
        /// </summary>
        public abstract bool CanUseScale { get; }

        /// <summary>
        /// If this node should be included in Coordinate System Node (STEP and IGES use CS instead of NET_INST, Set to false for native export).
        /// </summary>
        public abstract bool ExportCS { get; }

        public abstract PropertyList Properties { get; }
        public abstract Vector3 Translation { get; }
        public abstract Vector3 Orientation { get; }
        public abstract Vector3 Scale { get; }
        #endregion

        #region virtual methods

        /// <summary>
        /// A structure node will be included if this function returns true.
        /// </summary>
        /// <returns></returns>
        public virtual bool HasExportStructureNode(SceneNode node)
        {
            // True only for the two group kinds that carry a non-empty name or at least one user
            // property. A null UserProperties makes the lifted comparison false, so an unnamed
            // group without properties gets no structure node.
            return (node.RenderableType == RENDERABLE_TYPE.r_f_group || node.RenderableType == RENDERABLE_TYPE.r3_group) && (!string.IsNullOrEmpty(node.Name) || node.UserProperties?.Count > 0);
        }

        /// <summary>
        /// If this function returns true the attributes of this SceneNode should be transferred to the corresponding geometry instead of transferring it to CS or NETINST nodes.
        /// </summary>
        /// <returns></returns>
        public abstract bool HasExportAttributesToGeometry(SceneNode node);

        public abstract bool ChildExportCS(IRenderable child);

        public abstract bool MergeWithParent { get; }
        #endregion

        #region utility methods

        /// <summary>
        /// Only scale unit geometries by transformation matrix of corresponding node if true
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool CanScale(SceneNode node)
        {
            // True for the group, rend, entity and shell kinds in the r_f family, and for the
            // group and shell kinds in the r3 family.
            return (node.RenderableType == RENDERABLE_TYPE.r_f_group) ||
                   (node.RenderableType == RENDERABLE_TYPE.r_f_rend) ||
                   (node.RenderableType == RENDERABLE_TYPE.r_f_entity) ||
                   (node.RenderableType == RENDERABLE_TYPE.r_f_shell) ||
                   (node.RenderableType == RENDERABLE_TYPE.r3_group) ||
                   (node.RenderableType == RENDERABLE_TYPE.r3_shell);
        }
        #endregion


    }

    /// <summary>
    /// Represents one IRenderable node of the graphics structure.
    /// </summary>
    public class ExportRenderableNode : ExportNode
    {
        private readonly SceneNode _sceneNode;
        private readonly bool _exportStructureNode;

        /// <summary>
        /// Base node for the graphics structure.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="exportStructureNode"></param>
        public ExportRenderableNode(SceneNode node, bool exportStructureNode = false)
        {
            // The node must not be null. Name, Properties, the transform members and the type
            // checks all dereference it without a check.
            _sceneNode = node;
            _exportStructureNode = exportStructureNode;
        }

        #region overrides
        public override SceneNode Node => _sceneNode;

        public override bool HasExportStructureNode(SceneNode node)
        {
            // The constructor flag defaults to false, so without it no structure node is produced
            // even when the base rule would allow one.
            return _exportStructureNode && base.HasExportStructureNode(node);
        }
        /// <summary>
        /// Always returns UserProperties of Scene Node as PropertyList (or an empty one if NULL)
        /// </summary>
        public override PropertyList Properties
        {
            // When UserProperties is null, each call returns a new empty list that is not stored
            // on the scene node, so additions made to it are lost.
            get { return _sceneNode.UserProperties ?? new PropertyList(); }
        }
        /// <summary>
        /// Always returns empty set
        /// </summary>
        public override IEnumerable<ExportNode> SubNodes { get { return Enumerable.Empty<ExportNode>(); } }

        public override string Name
        {
            get
            {
                // Pins are named by their full pin name rather than by the scene node name.
                if (Node.Renderable is R3DPin)
                    return ((R3DPin)Node.Renderable).FullPinName;
                return _sceneNode.Name;
            }
        }

        /// <summary>
        /// Can Use scale for groups or entities.
        /// </summary>
        public override bool CanUseScale
        {
            // Unlike the static CanScale, r3_shell is not included here, so the two can disagree
            // for that type.
            get { return Node.RenderableType == RENDERABLE_TYPE.r_f_group || Node.RenderableType == RENDERABLE_TYPE.r3_group ||
                Node.RenderableType == RENDERABLE_TYPE.r_f_rend || Node.RenderableType == RENDERABLE_TYPE.r_f_entity || Node.RenderableType == RENDERABLE_TYPE.r_f_shell; }
        }

        /// <summary>
        /// Never merge with parent
        /// </summary>
        public override bool MergeWithParent => false;

        /// <summary>
        /// Always returns Translation of Scene Node
        /// </summary>
        public override Vector3 Translation => _sceneNode.Translation;
        /// <summary>
        /// Always returns Orientation of Scene Node
        /// </summary>
        public override Vector3 Orientation => _sceneNode.Orientation;
        /// <summary>
        /// Always returns Scale of Scene Node
        /// </summary>
        public override Vector3 Scale => _sceneNode.Scale;

        /// <summary>
        /// Always returns false (export CS only for native export).
        /// </summary>
        public override bool ExportCS
        {
            get { return false; }
        }

        /// <summary>
        /// Don't transfer attributes of shells to geometry, they are reversed and might destroy the view
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool HasExportAttributesToGeometry(SceneNode node)
        {
            // The result depends only on this node's own renderable; the node argument does not
            // change it.
            return !(Node.Renderable is R3DBaseShell);
        }

        /// <summary>
        /// If child uses CS return false (native export).
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public override bool ChildExportCS(IRenderable child)
        {
            return false;
        }
        #endregion

    }
}
