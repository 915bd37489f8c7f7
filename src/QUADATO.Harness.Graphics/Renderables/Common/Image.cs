/*
 * Wraps an image held by the graphics library and carries it through serialization. The image
 * comes either from a local file path or from bytes restored by deserialization, and Create hands
 * whichever is present to the library. Before serialization, the library's current bytes for this
 * image are compressed into a string field, which is cleared again afterwards. After
 * deserialization, that string is decompressed into the byte buffer that the next Create sends to
 * the library.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    [Serializable, SerializedClass("r_image")]
    public class Image : BaseRenderable_NI
    {
        /// <summary>
        /// Serialized image data.
        /// </summary>
        [Serialized("data")] protected string __serdata;

        /// <summary>
        /// Image bytes.
        /// </summary>
        [NonSerialized]
        private byte[] _data;

        /// <summary>
        /// Local image file path
        /// </summary>
        [NonSerialized]
        private string _filename;

        public int RefCount { get; set; }

        public Image()
        {
            _ContentType = GRAPH_TYPE.DEFAULT;
        }

        public Image(long key) : this()
        {
            GraphicsLibrary.Instance._Register(this, key);
        }

        public Image(string filename)
            : this()
        {
            _filename = filename;
        }

        /// <summary>
        /// Asked from the graphics library on each read, so it reflects the library's copy and not
        /// the Data bytes.
        /// </summary>
        public int Width
        {
            get
            {
                return GraphicsLibrary.Instance.GetImageWidth(this);
            }
        }

        public int Height
        {
            get
            {
                return GraphicsLibrary.Instance.GetImageHeight(this);
            }
        }

        public byte[] Data
        {
            get { return _data; }
        }

        protected override void Create()
        {
            base.Create();

            // A file path takes precedence over bytes, and with neither, nothing is sent to the
            // library. The path is cleared afterwards, so a later Create can only fall back to the
            // bytes, if any.
            if (!string.IsNullOrEmpty(_filename))
            {
                GraphicsLibrary.Instance.InsertImage(_Name, Point3.Zero, _filename);
            }
            else if (_data != null)
            {
                GraphicsLibrary.Instance.SetImageData(this, _Name, _data);
            }
            _filename = null;
        }

        /// <summary>
        /// The empty override skips whatever the base class does before Create.
        /// </summary>
        protected override void BeforeCreate() { }

        public override void BeforeSerialize()
        {
            base.BeforeSerialize();
            __serdata = Zipper.Compress64(GraphicsLibrary.Instance.GetImageData(this));
        }

        public override void AfterSerialize()
        {
            base.AfterSerialize();
            __serdata = null;
        }

        public override void BeforeDeserialize()
        {
            base.BeforeDeserialize();
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            _data = Zipper.Decompress64(__serdata);
            __serdata = null;
        }
    }
}
