namespace QUADATO.Harness.Graphics.Interfaces
{
    /// <summary>
    /// Enumeration, for exporting symbols
    /// </summary>
    public enum SymbolOutputFormat
    {
        /// <summary>
        /// DXF Format for AutoCAD
        /// </summary>
        DXF = 0,
        /// <summary>
        /// DWG Format for AutoCAD
        /// 
        /// </summary>
        DWG,

        ///<summary>
        /// PDF Format, we only support PDF/A 2-b
        /// </summary>
        PDF,

        /// <summary>
        /// PS Format PostScript
        /// </summary> 
        PS,

        /// <summary>
        /// SVG is vector -no lossy compression
        /// </summary>
        SVG,

        /// <summary>
        /// BPM is a raster format see e.g. http://en.wikipedia.org/wiki/BMP_file_format'
        /// See Microsoft's version of the BMP format on MSDN
        /// http://msdn.microsoft.com/en-us/library/dd183381.aspx
        /// </summary>        
        BMP,

        /// <summary>
        /// TIFF is a raster format (no lossy compression) see e.g. http://en.wikipedia.org/wiki/Tagged_Image_File_Format
        /// </summary>
        TIFF,

        /// <summary>
        /// GIF is a raster format see e.g. http://en.wikipedia.org/wiki/GIF
        /// </summary>        
        GIF,

        /// <summary>
        /// Jpeg is a raster format (lossy compression) see e.g. http://en.wikipedia.org/wiki/JPEG
        /// </summary>
        JPEG,

        /// <summary>
        /// PNG is a raster format see e.g. http://en.wikipedia.org/wiki/Png
        /// </summary>
        PNG
    }
}
