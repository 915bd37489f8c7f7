using QUADATO.Harness.Core.Common;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// A storage that tells which part a file id belongs to.
    /// </summary>
    public interface IStorageWithFidMap
    {
        /// <summary>The part of the file id, or <see cref="GUIDVer.Empty"/> for an unknown id.</summary>
        GUIDVer GetGuidVerFromFid(int fid);
    }
}
