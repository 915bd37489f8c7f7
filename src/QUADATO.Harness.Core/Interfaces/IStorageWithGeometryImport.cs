namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// A storage whose parts may hold imported 3D geometry.
    /// </summary>
    public interface IStorageWithGeometryImport
    {
        /// <summary>Whether the imported 3D geometry of the part has been stored.</summary>
        bool StorageIs3DGeometryImported(int fid);
    }
}
