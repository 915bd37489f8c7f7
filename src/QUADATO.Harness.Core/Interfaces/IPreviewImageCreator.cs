using System.Collections.Generic;
using System.Drawing;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// Creates preview images of the parts in a storage.
    /// </summary>
    public interface IPreviewImageCreator
    {
        /// <summary>The preview image of the part opened as <paramref name="fid"/>, or null.</summary>
        Image CreateImage(IStorageRead storage, int fid);

        /// <summary>Identifiers of the renderables left out of the previews.</summary>
        IEnumerable<string> RenderablesToHide { get; set; }
    }
}
