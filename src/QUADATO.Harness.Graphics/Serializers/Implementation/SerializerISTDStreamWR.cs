/*
 * A write-only stream that collects everything in the base class's memory buffer and sends it to
 * an IStorage under a file id and chunk name only when disposed. An empty buffer is saved
 * immediately with null data. Otherwise the data goes out as a begin/save/end sequence in pieces
 * of at most SIZE bytes.
 */
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Serializers.Implementation;

namespace QUADATO.Harness.Graphics.Serializers.Implementation
{
    internal class SerializerISTDStreamWR : BaseGeometryStream
    {
        private IStorage _w;
        private int _fid;
        private string _chunk;

        public SerializerISTDStreamWR(IStorage p, int fid, string chunk)
            : base()
        {
            _w = p;
            _chunk = chunk;
            _fid = fid;
        }

        /// <summary>
        /// Writes only accumulate in memory; nothing reaches storage until Dispose.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            _m.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            // Without a buffer nothing is saved and base.Dispose is not called.
            if (_m == null) return;
            if (_m == null || _m.Length == 0)
            {
                _w?.StorageSaveImmediately(_fid, _chunk, null, false);
            }
            else
            {

                // Rewinds so the copy loop reads from the first byte written.
                _m.Position = 0;
                _w?.StorageBeginSave(_fid, _chunk, (int)Length);
                int read = -1;
                // Example: with 2.5×SIZE bytes, the reads return SIZE, SIZE and 0.5×SIZE, and the
                // short read ends the loop after saving. With exactly 2×SIZE bytes, the third read
                // returns 0 and breaks before any save.
                do
                {
                    read = _m.Read(BUFFER, 0, SIZE);
                    if (read <= 0)
                        break;
                    _w.StorageSave(_fid, _chunk, BUFFER, read);
                } while (read == SIZE);
                _w?.StorageEndSave(_fid, _chunk);
            }

            base.Dispose(disposing);
        }
    }
}
