/*
 * Tidies a scene node tree after import. Simplify first dims bright ambient colours and gives
 * unstyled nodes a style. It then flags imported geometry references that share a geometry id, and
 * flattens the tree in up to four passes of SimplifyLevelUp. Each pass merges sibling nodes,
 * collapses nodes that have a single child and lifts plain nodes into their parents, moving
 * geometries, child nodes and meta geometry through MoveNodeContents. CleanNodeTree is a separate
 * step: it drops imported geometry that has no vertices, then removes nodes left with no children
 * and no geometry.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Geometrics
{
    public static class ImportNodeSimplifier
    {
        public static void AssignStyles(SceneNode node, Style defaultStyle)
        {
            AssignStyles(node.AllSubNodes().ToList(), node, defaultStyle);
        }

        private static bool ChildrenHaveNoStyle(SceneNode node)
            => node.AllSubNodes().All(n => n.Style is null);

        /// <summary>
        /// Visits the unstyled nodes among the given list plus those from the root's enumeration. A
        /// node with children takes its children's style only when every child style is equal by
        /// ambient, diffuse, specular and alpha colour; the first of them is used. A leaf node
        /// falls back to NetStyle, then to defaultStyle. A parent visited before its children can
        /// still see null child styles, and a null then counts as its own distinct entry.
        /// </summary>
        private static void AssignStyles(
            List<SceneNode> nodes,
            SceneNode root,
            Style defaultStyle)
        {
            var styledNow = nodes.Union(root.Enumerate()).Where(n => n.Style is null).ToList();

            var comp = new Harness.Graphics.LoadContext.StyleComparer()
            {
                Match = StyleContent.Color_Ambient | StyleContent.Color_Diffuse | StyleContent.Color_Specular | StyleContent.Color_Alpha
            };

            foreach (var node in styledNow)
            {
                if (node.SubNodes.Count > 0)
                {
                    var styles = node.SubNodes.Select(s => s.Style).Distinct(comp).ToList();
                    if (styles.Count == 1)
                    {
                        node.Style = styles[0];
                    }
                }
                else
                {
                    node.Style = node.NetStyle ?? defaultStyle;
                }
            }
        }

        /// <summary>
        /// A null argument never matches. Otherwise spaces are ignored, so "Part 1" equals "Part1".
        /// </summary>
        private static bool CompareNames(string a, string b)
        {
            if (a is null || b is null)
                return false;

            if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
                return true;

            return a.Replace(" ", "") == b.Replace(" ", "");
        }

        public static void Simplify(SceneNode node, Style defaultStyle, bool import = false)
        {
            var nodes = node.AllSubNodes().ToList();

            // Each style object is handled once even when many nodes share it. If any ambient
            // channel is above 0.6, all three channels are scaled by 0.4; for example (0.8, 0.5,
            // 0.2) becomes (0.32, 0.2, 0.08).
            foreach (var s in nodes.Select(n => n.Style).WhereNotNull().Distinct())
            {
                if (s.Ambient.HasValue)
                {
                    var ambient = s.Ambient.Value;
                    if (ambient.R > 0.6f || ambient.G > 0.6f || ambient.B > 0.6f)
                    {
                        float f = 0.4f;
                        ambient = new Harness.MathLib.Styling.Color3(ambient.R * f, ambient.G * f, ambient.B * f);
                        s.ChangeAmbient(ambient);
                    }

                }
            }

            AssignStyles(nodes, node, defaultStyle);

            {
                // References whose SharedGeometryId occurs more than once are marked as using
                // shared geometry; a reference with a unique id is left unchanged.
                var ir = nodes.SelectMany(n => n.Geometries).OfType<ImportedGeometryReference>().ToList();

                var groups = ir.ToLookup(g => g.SharedGeometryId);

                int sharedCount = 0;
                foreach (var group in groups.Where(a => a.Count() > 1))
                {
                    ++sharedCount;
                    foreach (var sg in group)
                    {
                        sg.UsesSharedGeometry = true;
                    }
                }
            }

            Log.WriteVerbose("Simplyfying SceneNode structure (ImportNodeSimplifier) ...");

            int passCount = 0;
            bool changed;

            // Passes repeat while a pass reports a change, capped at four. If the root's first
            // child has the same name as the root, that child is treated as the effective top and
            // only its children are simplified.
            do
            {
                passCount++;
                changed = false;
                var nfirst = node.SubNodes.FirstOrDefault();

                if (nfirst is SceneNode && nfirst.Name == node.Name)
                {
                    SimplifyLevelUp(nfirst.SubNodes, ref changed);
                }
                else
                {
                    SimplifyLevelUp(node.SubNodes, ref changed);
                }
            }
            while (changed && passCount < 4);

            Log.WriteVerbose("ImportNodeSimplifier passes: " + passCount);
        }

        /// <summary>
        /// The arrays are snapshots, so the source collections can be changed while they are
        /// copied. Meta geometry is merged first.
        /// </summary>
        private static void MoveNodeContents(SceneNode source, SceneNode target)
        {
            MoveMetaGeometry(source, target);

            foreach (var item in source.Geometries.ToArray())
            {
                source.Geometries.Remove(item);
                target.Geometries.Add(item);
            }
            foreach (var item in source.SubNodes.ToArray())
            {
                source.SubNodes.Remove(item);
                target.SubNodes.Add(item);
            }
        }

        /// <summary>
        /// A node can be dissolved into its parent only if it has an identity matrix, is unnamed
        /// (empty name or the Unnamed flag), and either has no style or uses the very same style
        /// object as its parent.
        /// </summary>
        private static bool CanMergeNodeUp(SceneNode node, SceneNode parent)
        {
            if (node.Matrix.IsIdentity())
            {
                if (string.IsNullOrEmpty(node.Name) || node.HasFlag(SceneNodeFlags.Unnamed))
                {
                    return node.Style is null || ReferenceEquals(node.Style, parent.Style);
                }
            }
            return false;
        }

        /// <summary>
        /// Works bottom-up. Children are simplified first, so a node's later checks see its already
        /// reduced subtree. Iteration runs over a snapshot because nodes are moved and disposed
        /// during the loop.
        /// </summary>
        private static void SimplifyLevelUp(IEnumerable<SceneNode> nodes, ref bool changed)
        {
            foreach (var node in nodes.ToArray())
            {
                if (node.SubNodes != null && node.SubNodes.Count > 0)
                {
                    SimplifyLevelUp(node.SubNodes, ref changed);

                    if (node.SubNodes != null && node.SubNodes.Count > 0)
                    {
                        // Only children with an identity matrix are grouped, keyed by style ID,
                        // with Guid.Empty for no style. Within a group, unnamed nodes are merged
                        // into the group's first node, which may itself be named.
                        var groups1 = node.SubNodes
                            .Where(n1 => n1.Matrix.IsIdentity())
                            .ToList()
                            .GroupBy(n => n.Style is null ? Guid.Empty : n.Style.ID);

                        foreach (var group in groups1)
                        {
                            var targetNode = group.First();

                            foreach (var sameNode in group)
                            {
                                if (!ReferenceEquals(targetNode, sameNode))
                                {
                                    if (string.IsNullOrEmpty(sameNode.Name) || sameNode.HasFlag(SceneNodeFlags.Unnamed))
                                    {
                                        MoveNodeContents(sameNode, targetNode);
                                        sameNode.Dispose();
                                    }
                                }
                            }
                        }
                    }

                    // A lone unnamed child with an identity matrix is absorbed when the parent has
                    // no style or shares the child's style object. An unstyled parent then
                    // inherits the child's style.
                    if (node.SubNodes != null && node.SubNodes.Count == 1)
                    {
                        var child = node.SubNodes[0];

                        if (child.Matrix.IsIdentity() && (string.IsNullOrEmpty(child.Name) || child.HasFlag(SceneNodeFlags.Unnamed)))
                        {
                            if (node.Style is null || ReferenceEquals(child.Style, node.Style))
                            {
                                changed = true;
                                MoveNodeContents(child, node);

                                if (node.Style is null)
                                    node.Style = child.Style;

                                child.Dispose();
                            }
                        }
                    }
                }

                // At the top level the parent is the simplified root or its same-named first
                // child.
                if (CanMergeNodeUp(node, node.Parent))
                {
                    changed = true;
                    MoveNodeContents(node, node.Parent);
                    node.Dispose();
                }
                else if (node.SubNodes != null && node.SubNodes.Count == 0)
                {
                    // Unnamed leaves that cannot be merged are hidden from the tree and pass their
                    // selection on; the flag check stops this from being reported as a change on
                    // every pass.
                    if (string.IsNullOrEmpty(node.Name) || node.HasFlag(SceneNodeFlags.Unnamed))
                    {
                        if (!node.HasFlag(SceneNodeFlags.TransferSelection | SceneNodeFlags.TreeInvisible))
                        {
                            changed = true;
                            node.Flags |= SceneNodeFlags.TransferSelection | SceneNodeFlags.TreeInvisible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the target has no meta geometry, the source's object is handed over whole. Otherwise
        /// the source lists are appended to the target's lists under the same keys, creating a list
        /// when a key is new.
        /// </summary>
        private static void MoveMetaGeometry(SceneNode n1, SceneNode n2)
        {
            var mg1 = n1.MetaGeometry;
            var mg2 = n2.MetaGeometry;

            if (mg1 is null)
                return;

            if (mg2 is null)
            {
                n2.MetaGeometry = mg1;
                n1.MetaGeometry = null;
                return;
            }

            var dic1 = mg1.Geometries;
            var dic2 = mg2.Geometries;

            foreach (var pair in dic1)
            {
                if (!dic2.TryGetValue(pair.Key, out var metaList))
                {
                    dic2.Add(pair.Key, metaList = new());
                }

                metaList.AddRange(pair.Value);
            }
        }

        public static void CleanNodeTree(SceneNode node)
        {
            // Collects each imported reference whose shared geometry, resolved for its own node,
            // has no vertices, together with the node that holds it.
            var removeGeoms = node.AllSubNodes().SelectMany(n => n.Geometries, (n, g) => new { n, g })
                .Where(a => a.g is ImportedGeometryReference && ((a.g as ImportedGeometryReference).GetSharedGeometry(a.n) as ImportedShellGeometry).HasNoVertices)
                .Select(a => new { node = a.n, geom = a.g })
                .ToList();

            // remove geoms
            foreach (var item in removeGeoms)
            {
                item.node.Geometries.Remove(item.geom);
            }

            // no import refs remaining > remove remaining geometries
            foreach (var item in removeGeoms)
            {
                // A node that lost a reference and has no imported references left has its
                // remaining geometries cleared, which makes it a candidate for removal below.
                if (!item.node.Geometries.OfType<ImportedGeometryReference>().Any())
                {
                    item.node.Geometries.Clear();
                }
            }

            List<SceneNode> removeNodes;
            // Repeats until a pass finds no node that has neither child nodes nor geometries.
            do
            {
                removeNodes = node.AllSubNodes()
                    .Where(n => n.SubNodes.Count == 0 && n.Geometries.Count == 0)
                    .ToList();

                foreach (var item in removeNodes)
                {
                    item.Dispose();
                }
            }
            while (removeNodes.Count != 0);
        }
    }

}
