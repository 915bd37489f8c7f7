using QUADATO.Harness.Core.Library.Interfaces;
using QUADATO.Harness.Core.Library.Managers;

namespace QUADATO.Harness.Core.LibEntities
{
    /// <summary>
    /// A library entity whose 3D graphics were imported into its part.
    /// </summary>
    public interface ILibEntityWithQuadatoImport
    {
        /// <summary>Saves the list of appearances the imported graphics use into the part opened as <paramref name="fid"/>.</summary>
        void SaveUsedMaterials(AppearanceList appList, int fid, ILibraryProvider provider);
    }
}
