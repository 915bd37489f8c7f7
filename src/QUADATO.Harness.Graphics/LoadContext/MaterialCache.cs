/*
 * Caches, per style ID, the material GUID and the material-studio GUIDVer read from scene nodes.
 * LoadMaterialCacheFromNodes only adds style IDs not yet cached and logs how many it added, while
 * SetCachedValue overwrites any entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics;

namespace QUADATO.Harness.Graphics.LoadContext
{
    using MaterialInst = Tuple<Guid, GUIDVer>;

    internal class MaterialCache
    {
        Dictionary<Guid, MaterialInst> _matStyles;

        public MaterialCache()
        {
            _matStyles = new Dictionary<Guid, MaterialInst>();
        }

        public void SetCachedValue(Guid styleId, MaterialInst materialId)
        {
            _matStyles[styleId] = materialId;
        }

        public MaterialInst GetMaterialId(Guid styleId) => _matStyles.TryGet(styleId);

        public void LoadMaterialCacheFromNodes(IEnumerable<SceneNode> nodes)
        {

            // Only nodes with Material data and a style ID count, one per style ID, and only those
            // whose style is not cached yet.
            var missingMaterials = GetNodesWithUniqueStyles(nodes).WhereNot(n => _matStyles.ContainsKey(n.StyleId.Value)).ToArray();

            // When there is nothing to add, no log entry is written either.
            if (missingMaterials.Length == 0) return;

            Common.Log.Write($"Realoaded LoadMaterialCacheFromNodes with {missingMaterials.Length} nodes, material dict contains {_matStyles.Count} materials");
            // Each new entry pairs the node's Material and MaterialStudio data.
            _matStyles.SetRange(missingMaterials.Select(n => new KeyValuePair<Guid, MaterialInst>(n.StyleId.Value, new MaterialInst(n.GetData<Guid>(SceneNodeDataType.Material), n.GetData<GUIDVer>(SceneNodeDataType.MaterialStudio)))));
        }

        private IEnumerable<SceneNode> GetNodesWithUniqueStyles(IEnumerable<SceneNode> nodes) => nodes.Where(n => n.HasData(SceneNodeDataType.Material) && n.StyleId.HasValue).Distinct(n => n.StyleId.Value);

        public void Clear() => _matStyles.Clear();
    }
}
