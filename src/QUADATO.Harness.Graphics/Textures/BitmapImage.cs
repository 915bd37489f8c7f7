using System;
using System.Drawing;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics;

namespace QUADATO.Harness.Graphics.Textures
{
    /// <summary>
    /// A bitmap used by textures. The description is serialized; the pixels are saved separately as PNG
    /// (see the scene node serializer) and put into <see cref="Bitmap"/> on load.
    /// </summary>
    [SerializedClass("bmpimage")]
    public class BitmapImage : AutoDisposableIdentifiable
    {
        [NonSerialized]
        private Bitmap _bitmap;

        /// <summary>File the image was read from, or a search name of an internal image.</summary>
        [Serialized("file")]
        public string FileName;

        /// <summary>Last modification time of <see cref="FileName"/> when the image was read.</summary>
        [Serialized("modified")]
        public DateTime LastModified;

        /// <summary>Whether the image belongs to the program (not written with the scene).</summary>
        [NonSerialized]
        public bool IsInternalImage;

        /// <summary>Whether the image is already written.</summary>
        [NonSerialized]
        public bool IsSaved;

        /// <summary>Creates an image without pixels (deserialization).</summary>
        public BitmapImage()
        {
        }

        /// <summary>Creates an image with a new ID for the given bitmap.</summary>
        public BitmapImage(Bitmap bitmap)
        {
            ID = Guid.NewGuid();
            _bitmap = bitmap;
        }

        /// <summary>The pixels.</summary>
        public Bitmap Bitmap
        {
            get { return _bitmap; }
            set { _bitmap = value; }
        }

        /// <summary>Releases the bitmap.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _bitmap != null)
            {
                _bitmap.Dispose();
                _bitmap = null;
            }
            base.Dispose(disposing);
        }
    }
}
