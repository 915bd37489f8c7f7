/*
 * Images are converted to standalone Bitmap objects, wrapped in BitmapImage and registered with
 * this cache. CreateImage does the conversion and registration. CreateInternalImage and
 * CreateFromFile first look for an existing entry by name, and for files also by last-modified
 * time, then call CreateImage only on a miss and tag the result.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Utils;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.Graphics.Textures;

namespace QUADATO.Harness.Graphics.LoadContext
{
    public class BitmapImageManager : Manager<BitmapImage>
    {
        internal BitmapImageManager(LoadingContext ctx, Func<ISceneNodeDeSerializer, Func<Guid, BitmapImage>> getSharedDeserMethod)
            : base(ctx, getSharedDeserMethod)
        {
        }

        /// <summary>
        /// Takes ownership of bmp: it is disposed here, so callers must not use it afterwards. A
        /// null input returns null and registers nothing.
        /// </summary>
        public BitmapImage CreateImage(Image bmp)
        {
            if (bmp == null)
                return null;
            // Convert Image to Bitmap

            Bitmap result;
            using (var strim = new MemoryStream())
            {
                // Saving as PNG and reading back gives a Bitmap whatever Image subtype came in.
                bmp.Save(strim, ImageFormat.Png); //to stream
                bmp.Dispose(); //dispose original image
                // A Bitmap read from a stream needs that stream to stay open, so a second copy is
                // made before the MemoryStream is disposed.
                using (var fromStream = new Bitmap(strim)) //create from stream
                    result = new Bitmap(fromStream); //copy, independent of the stream
            }


            var img = new BitmapImage(result);
            Register(img);
            return img;
        }

        public BitmapImage GetImageByFilename(String filename)
        {
            // Linear scan that returns the first match, or null when no registered image has this
            // FileName.
            return Values.FirstOrDefault(i => i.FileName == filename);
        }

        public BitmapImage CreateInternalImage(Image bmp, String searchName)
        {
            BitmapImage img = GetImageByFilename(searchName);
            if (img != null)
            {
                Common.Log.WriteVerbose("BitmapImageManager: Bitmap already defined ('{0}')".FormatMe(searchName));
                return img;
            }

            img = CreateImage(bmp);
            img.FileName = searchName;
            img.IsInternalImage = true;
            return img;
        }

        public BitmapImage CreateFromFile(string path)
        {
            if (!IOTools.Exists(path))
                throw new ArgumentException("path must exist");
            // Both path and timestamp must match, so a file edited on disk is loaded again as a
            // new image. The older entry stays registered.
            DateTime dt = IOTools.GetLastModifiedDate(path);
            //find the bitmapImage from the collection
            BitmapImage result = Values.FirstOrDefault(i => i.FileName == path && i.LastModified == dt);

            if (result != null)
                return result;

            // Image.FromFile keeps the file locked until the image is disposed, and CreateImage
            // disposes it right after copying.
            Image bmp = Image.FromFile(path);
            result = CreateImage(bmp);
            result.FileName = path;
            result.LastModified = dt;

            return result;
        }
    }
}
