/*
 * Stream adapters that move chunk data between the flex readers and writers, the shared scene
 * buffer and serializer code. A common base keeps bytes in a memory stream and rejects seeking,
 * resizing and, unless overridden, reading and writing. The file reader copies a whole chunk into
 * memory up front. The file writer collects writes in memory and hands them to the writer in
 * blocks on disposal. The storage reader is a window over a buffer it does not own.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Core.Serialization.Managers;
using System;
using System.IO;
using QUADATO.Harness.Core.Serialization.Interfaces;

namespace QUADATO.Harness.Graphics.Serializers.Implementation
{
    abstract class BaseGeometryStream : Stream
    {
        protected FlexMemoryStream _m;
        /// <summary>
        /// One 8192-byte (0x2000) buffer shared by all instances of every subclass.
        /// </summary>
        protected static byte[] BUFFER = new byte[SIZE];
        protected const int SIZE = 0x2000;
        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }

        public override bool CanWrite { get { return true; } }

        /// <summary>
        /// Position is passed to the memory stream even though CanSeek reports false.
        /// </summary>
        public override long Position { set { _m.Position = value; } get { return _m.Position; } }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("no read in write only stream");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("no Write in read only stream");
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// InnerDispose runs before base disposal so subclasses can choose whether the memory
        /// stream is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            InnerDispose();
            base.Dispose(disposing);
        }

        protected virtual void InnerDispose()
        {   
            if (_m != null) _m.Dispose();
            _m = null;
        }

        public override long Length
        {
            get
            {
                return _m.Length;
            }
        }

        public BaseGeometryStream()
        {
            this._m = new FlexMemoryStream();
        }

        public BaseGeometryStream(FlexMemoryStream mi)
        {
            this._m = mi;
        }
    }

    class SerializerIFileStreamRO : BaseGeometryStream
    {
        /// <summary>
        /// If the chunk has no header entry, nothing is copied and the stream stays empty, so Read
        /// returns 0.
        /// </summary>
        public SerializerIFileStreamRO(IFlexReader r, string chunk)
        {
            //read whole chunk data to arary
            var fe = r.GetHeaderEntry(chunk);
            if (fe != null)
            {
                var l = r.BeginReadBuffer(chunk);
                // l is the length reported by BeginReadBuffer; only that many bytes of the
                // returned array are copied.
                this._m.Write(r.ReadChunk(chunk), 0, l);
                r.EndReadBuffer();
                this._m.Position = 0;
            }
        }        
       
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_m == null) return 0;//disposed
            return this._m.Read(buffer, offset, count);
        }        
    }

    class SerializerIFileStreamWR : BaseGeometryStream
    {
        private IFlexWriter _w;
        private string _chunk;
       
        public SerializerIFileStreamWR(IFlexWriter w, string chunk)
        {
            this._w = w;
            this._chunk = chunk;
        }

        /// <summary>
        /// Bytes stay in memory until disposal; nothing reaches the writer earlier.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            this._m.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            // After the first disposal base InnerDispose sets _m to null, so a second Dispose
            // writes nothing again.
            if (this._m == null) return;
            if (this._m == null || this._m.Length == 0)
            {
                // An empty stream is written as null chunk content.
                _w.Write(_chunk, null, false);
            }
            else
            {
                this._m.Position = 0;
                _w.BeginUpdateChunk(_chunk, (int)this.Length);
                int read = -1;
                // Copies in blocks of SIZE bytes; for example 20000 bytes go as 8192, 8192 and
                // then 3616, which ends the loop because it is below SIZE.
                do
                {
                    read = this._m.Read(BUFFER, 0, SIZE);
                    if (read <= 0) break;
                    _w.UpdateChunk(_chunk, BUFFER, read);
                }
                while (read == SIZE);
                _w.EndUpdateChunk(_chunk);
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Read-only view of len bytes starting at pos inside a buffer shared with other views.
    /// </summary>
    class SerializerISTDStreamRO : BaseGeometryStream
    {
        int _pos;
        int _len;
        int _bytesRead;

        public SerializerISTDStreamRO(FlexMemoryStream mi, int pos, int len) : base(mi)
        {
            this._pos = pos;
            this._len = len;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (this._m == null) return -1;            
            if (this._bytesRead >= this._len) return 0;
            // The buffer position is reset on every call because other views over the same buffer
            // move it.
            this._m.Position = this._pos + this._bytesRead;
            int readed = 0;
            // Caps the read at the bytes left in the window. For example, with len 50 and count 32
            // the first call returns 32, the second 18 and the third 0.
            if ((this._bytesRead + count) > this._len)
            {
                readed = this._m.Read(buffer, offset, (this._len - this._bytesRead));
            }
            else
            {
                readed = this._m.Read(buffer, offset, count);
            }
            this._bytesRead += readed;
            return readed; 
        }

        public override long Length
        {
            get
            {
                return this._len;
            }
        }

        /// <summary>
        /// Left empty so disposing one view does not dispose the shared buffer that the serializer
        /// owns.
        /// </summary>
        protected override void InnerDispose()
        {

        }
    }
}
