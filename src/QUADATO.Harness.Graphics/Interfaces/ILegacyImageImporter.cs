/*
 * Imports an image from filename and flpFilename, returning a bool.
 */
using System;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface ILegacyImageImporter
    {
        bool ImportImage(String filename, String flpFilename);
    }
}
