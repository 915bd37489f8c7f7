/*
 * Holds the binary reader and writer streams for an imported mesh's vertices, indices, normals and
 * texture coordinates. GetBRTuple pairs each reader with its writer for SharedGeometryBase.
 * Vertices and indices are required, and normals and texture coordinates are added only when their
 * readers exist. DisposeReaders and DisposeWriters close whatever streams are open and null the
 * fields, so calling either again does nothing. ImportedGeometryReference points to a shared
 * ImportedShellGeometry and carries one flag.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using System;
using System.Collections.Generic;
using System.IO;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    [SerializedClass("g_imp")]
    public class ImportedShellGeometry : SharedGeometryBase
    {
        [NonSerialized]
        public bool HasNoVertices = false;
        public BinaryReader VerticeR, IndicesR, NormalsR, TexCoordsR;
        public BinaryWriter VerticeW, IndicesW, NormalsW, TexCoordsW;

        /// <summary>
        /// Sets the identity first, then runs OnAfterIdChanged so the base class sees the new id.
        /// </summary>
        public ImportedShellGeometry(Guid id) : base(false)
        {
            _id = id;
            OnAfterIdChanged();
        }

        internal ImportedShellGeometry() {}        
        /// <summary>
        /// Stores the internal id and marks the geometry as unmodified.
        /// </summary>
        public ImportedShellGeometry(long internalId) : base(true)
        {
            _internalId = internalId;
            _isModified = false;
        }

        public ImportedShellGeometry(bool importer) : base(true, importer) { }

        protected override bool HasGeometry()
        {
            return !HasNoVertices;
        }

        public override void DisposeReaders()
        {
            if (VerticeR != null)
                VerticeR.Dispose();
            if (IndicesR != null)
                IndicesR.Dispose();
            if (NormalsR != null)
                NormalsR.Dispose();
            if (TexCoordsR != null)
                TexCoordsR.Dispose();
            VerticeR = null;
            IndicesR = null;
            NormalsR = null;
            TexCoordsR = null;
        }

        public override void DisposeWriters()
        {
            // Each writer is flushed before it is closed so buffered data is written out; a null
            // writer is skipped.
            if (VerticeW != null)
            {
                VerticeW.Flush();
                VerticeW.Close();
            }
            if (IndicesW != null)
            {
                IndicesW.Flush();
                IndicesW.Close();
            }
            if (NormalsW != null)
            {
                NormalsW.Flush();
                NormalsW.Close();
            }
            if (TexCoordsW != null)
            {
                TexCoordsW.Flush();
                TexCoordsW.Close();
            }
            VerticeW = null;
            IndicesW = null;
            NormalsW = null;
            TexCoordsW = null;
        }

        /// <summary>
        /// This is an iterator, so HasNoVertices is set only when enumeration starts, not when the
        /// method is called. The pairs come out in the order vertices, indices, normals, texture
        /// coordinates. A pair's writer may be null while its reader is set.
        /// </summary>
        protected override IEnumerable<Tuple<BinaryReader, BinaryWriter>> GetBRTuple()
        {
            if(VerticeR == null || IndicesR == null)
            {
                HasNoVertices = true;
                yield break;
            }
            
            yield return new Tuple<BinaryReader, BinaryWriter>(VerticeR, VerticeW);
            yield return new Tuple<BinaryReader, BinaryWriter>(IndicesR, IndicesW);
            
            if (NormalsR != null)
            {
                yield return new Tuple<BinaryReader, BinaryWriter>(NormalsR, NormalsW);
            }
            if(TexCoordsR != null)
            {
                yield return new Tuple<BinaryReader, BinaryWriter>(TexCoordsR, TexCoordsW);
            }
        }
    }

    [SerializedClass("g_impr")]
    public class ImportedGeometryReference : GeometryReference<ImportedShellGeometry>
    {
        bool _usesSharedGeometry;

        /// <summary>
        /// Constructor for deserialization only
        /// </summary>
        private ImportedGeometryReference() { }

        public ImportedGeometryReference(ImportedShellGeometry reference) : base(reference) { }

        /// <summary>
        /// A plain flag with no change notification.
        /// </summary>
        public bool UsesSharedGeometry
        {
            get
            {
                return _usesSharedGeometry;
            }
            set
            {
                _usesSharedGeometry = value;
            }
        }
    }
}
