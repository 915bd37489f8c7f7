/*
 * Builds a tree of ID/flag nodes that mirrors a scene-node hierarchy. Each node is keyed by the
 * scene node's Guid as 32 hex digits without hyphens (format "N") and carries a bit mask that
 * classifies the node. Create makes a root named "ROOT" with flag -1, and FillGuidStructure walks
 * the input depth-first, adding one child per scene node and recursing into its SubNodes.
 */
namespace QUADATO.Harness.Graphics.Serializers
{
    using QUADATO.Harness.Core.Common;
    using QUADATO.Harness.Graphics.Geometrics;
    using System.Collections.Generic;

    internal class IDFlagTreeNodeCreator
    {
        public static ID_flag_TreeNode Create(IEnumerable<SceneNode> rl)
        {
            ID_flag_TreeNode t = new ID_flag_TreeNode("ROOT", -1);
            // Counts every node visited at every depth. Create discards the final count.
            int cnt = 0;
            FillGuidStructure(rl, t, ref cnt);
            return t;
        }

        private static void FillGuidStructure(IEnumerable<SceneNode> rl, ID_flag_TreeNode t, ref int cnt)
        {
            foreach (SceneNode node in rl)
            {
                // The bits are ORed together. Bit 1 (tree-invisible or transfer-selection) can
                // combine with one type bit. Example: a tree-invisible r3_handle gets 1 | 0x40 =
                // 0x41, and an r3_grid with no flags gets 2.
                int flg = 0;
                if (node.HasFlag(SceneNodeFlags.TreeInvisible) || node.HasFlag(SceneNodeFlags.TransferSelection))
                {
                    flg |= 1;
                }
                if ((node.RenderableType == RENDERABLE_TYPE.r3_grid) || ((node.RenderableType == RENDERABLE_TYPE.r3_rgrid) || (node.RenderableType == RENDERABLE_TYPE.r3_suppplane)))
                {
                    flg |= 2;
                }
                if ((node.RenderableType == RENDERABLE_TYPE.r3_ep) || ((node.RenderableType == RENDERABLE_TYPE.r3_epl) || (node.RenderableType == RENDERABLE_TYPE.r3_endpointhemispherelib)))
                {
                    flg |= 4;
                }
                if (node.RenderableType == RENDERABLE_TYPE.r3_support)
                {
                    flg |= 8;
                }
                if (node.RenderableType == RENDERABLE_TYPE.r3_coordpt)
                {
                    flg |= 0x20;
                }
                if (node.RenderableType == RENDERABLE_TYPE.r3_handle)
                {
                    flg |= 0x40;
                }
                if (node.RenderableType == RENDERABLE_TYPE.r3_mainhandle)
                {
                    flg |= 0x80;
                }
                if (node.RenderableType == RENDERABLE_TYPE.r3_mountingpoint)
                {
                    flg |= 0x100;
                }
                ID_flag_TreeNode node2 = new ID_flag_TreeNode(node.ID.ToString("N"), flg);
                t.AddChild(node2);
                cnt++;
                // Recursion hangs each child's subtree under its own new node, so the output keeps
                // the input's nesting.
                FillGuidStructure(node.SubNodes, node2, ref cnt);
            }
        }
    }
}
