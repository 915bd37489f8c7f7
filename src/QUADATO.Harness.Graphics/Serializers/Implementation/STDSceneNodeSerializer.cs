/*
 * Exposes one scene's chunks in chunk storage as streams, keyed by chunk name. Writes open a new
 * stream over the storage for each call. Reads wait until the first call that needs stored data.
 * That call loads every chunk's bytes into one shared memory buffer plus a name-to-position map.
 * Each read stream is then a bounded window over that buffer. Deleting a resource goes straight to
 * storage and drops the name from the cached name set.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Core.Serialization.Managers;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace QUADATO.Harness.Graphics.Serializers.Implementation
{
    class STDSceneNodeSerializer : SceneNodeSerializer
    {
        #region Fields
        /// <summary>
        /// Holds every chunk's bytes back to back. Each read stream shares it and only the
        /// serializer disposes it.
        /// </summary>
        private FlexMemoryStream _data;
        /// <summary>
        /// Maps a chunk name to its offset and length inside _data.
        /// </summary>
        private Dictionary<string, PositionInfo> _dataPositions;
        //Storage
        private IStorageRead _storage;
        //Scene id
        private int _fid;

        /// <summary>
        /// Names from both chunk listings, built once by Load and later reduced only by
        /// FreeResource.
        /// </summary>
        private HashSet<string> _chunks;

        private bool _loaded = false;
        #endregion

        #region Private
        /// <summary>
        /// Null when the storage is read-only, since the cast then fails.
        /// </summary>
        IStorage StorageWrite { get { return (this._storage as IStorage); } }

        /// <summary>
        /// Runs once; every read, listing and delete calls it first so _data, _dataPositions and
        /// _chunks are filled before use.
        /// </summary>
        void Load()
        {
            if (_loaded) return;
            _chunks = new HashSet<string>();
            // Both values of the flag are queried and merged. The set drops names that appear in
            // both listings.
            _chunks.AddRange(_storage.StorageGetAllChunks(_fid, false));
            _chunks.AddRange(_storage.StorageGetAllChunks(_fid, true));
            _storage.StorageFillAllChunks(_fid, ref _data, ref _dataPositions);
            _loaded = true;
        }
        #endregion

        #region Internal Implementation
        internal STDSceneNodeSerializer(IStorageRead storage, int fid, string prefix) : base(prefix)
        {
            this._storage = storage;
            this._fid = fid;            
        }

        protected override Stream GetWriteStream(string name)
        {
            return new SerializerISTDStreamWR(StorageWrite, _fid, name);
        }

        protected override Stream GetReadStream(string name)
        {
            Load();
            PositionInfo posln;
            if (_dataPositions.TryGetValue(name, out posln))
            {
                // No copy is made; the returned stream reads in place from the shared buffer.
                return new SerializerISTDStreamRO(this._data, posln.Position, posln.Length);
            }
            else
            {
                // Callers receive null, not an exception, for an unknown name.
                return null;
            }
        }

        protected override Stream GetSharedWriteStream(string name)
        {
            return new SerializerISTDStreamWR(StorageWrite, _fid, name);
        }

        protected override IEnumerable<string> GetAllResourceNames()
        {
            Load();
            return _chunks;
        }

        /// <summary>
        /// Passes null content for the name to storage, then forgets the name locally. It does
        /// nothing in storage when the storage is read-only.
        /// </summary>
        protected override void FreeResource(string name)
        {
            Load();
            (StorageWrite)?.StorageSaveImmediately(_fid, name, null, true);
            _chunks.Remove(name);
        }

        protected override Stream GetSharedReadStream(string name)
        {
            Load();
            PositionInfo posln;
            if (_dataPositions.TryGetValue(name, out posln))
            {
                return new SerializerISTDStreamRO(this._data, posln.Position, posln.Length);
            }
            else
            {
                return null;
            }
        }
        protected override bool SharedResourceExists(string name)
        {
            Load();
            // For cached storage the answer comes from the storage rather than from _chunks. A
            // chunk in the cache reports false; otherwise the result is whether it is in permanent
            // storage.
            if(_storage is ICachedStorage)
            {
                var cs = (_storage as ICachedStorage);
                return cs.IsChunkCached(_fid, name) ? false : cs.IsChunkInPermanentStorage(_fid, name);
            }
            return _chunks.Contains(name);
        }            

        public override void Dispose()
        {
            base.Dispose();
            // Before Load has run, _data and _dataPositions were never filled, so there is nothing
            // to release.
            if (_loaded)
            {
                this._dataPositions.Clear();
                this._dataPositions = null;
                this._data.Dispose();
                this._data = null;
            }
        }
        #endregion
    }
   
}
