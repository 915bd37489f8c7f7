using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Serializers;
using System;
using System.Collections.Generic;
using System.IO;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Base
{
    /// <summary>
    /// The shared geometry base class
    /// </summary>
    public abstract class SharedGeometryBase : Geometry, IDisposeImplementation
    {
        /// <summary>
        /// Set only by the three-argument constructor. When it is true, Save returns without
        /// copying anything.
        /// </summary>
        public readonly bool CreatedInImporter;

        private bool _isSaved = false;

        public bool IsSaved { get { return _isSaved; } set { _isSaved = value; } }

        /// <summary>
        /// Gets or sets the dispose implementation
        /// </summary>
        public Action<object> DisposeImplementation { get; set; }

        protected SharedGeometryBase() { }
        protected SharedGeometryBase(bool init) : base(init) { }
        protected SharedGeometryBase(bool init, bool importer) : base(init) { CreatedInImporter = importer; }

        /// <summary>
        /// Dispose the gemetry readers
        /// </summary>
        public abstract void DisposeReaders();
        
        /// <summary>
        /// Dispose the geometry writers
        /// </summary>
        public abstract void DisposeWriters();
        
        /// <summary>
        /// Copy the data from a stream to another stream
        /// </summary>
        /// <param name="r">Reader</param>
        /// <param name="w">Writer</param>
        /// <param name="buffer">Buffer</param>
        protected void Movedata(BinaryReader r, BinaryWriter w, byte[] buffer)
        {
            int ret;
            int len = buffer.Length;
            do
            {
                // The loop ends on the first read that returns fewer bytes than the buffer holds.
                // With a 100000-byte buffer, 250000 bytes are read as 100000, 100000 and 50000.
                // Exactly 200000 bytes need a third read that returns 0 and writes nothing.
                ret = r.Read(buffer, 0, len);
                if (ret > 0) { w.Write(buffer, 0, ret); }
            } while (ret == len);
        }

        /// <summary>
        /// Gets the sequence of reader writer pairs
        /// </summary>
        /// <returns>The sequence of reader writer pairs</returns>
        protected abstract IEnumerable<Tuple<BinaryReader, BinaryWriter>> GetBRTuple();

        /// <summary>
        /// Gets if I am disposed
        /// </summary>
        public override bool IsDisposed => disposed;

        private bool disposed;

        /// <summary>
        /// Performs the object dispose operation
        /// </summary>
        /// <param name="disposing">Disposing flag</param>
        protected override void Dispose(bool disposing)
        {
            // main disposing flow
            if (!disposed)
            {
                // The dispose implementation runs once; later calls only reach base.Dispose.
                this.ExecuteDisposeImplementation(disposing);
                disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Save the content of the geometry (from memoryStream to file)
        /// </summary>
        public void Save() 
        {
            // Importer-created geometry is not copied, and its readers and writers are left as
            // they are.
            if(CreatedInImporter) { return; }

            // A single buffer is reused for every reader/writer pair.
            byte[] buffer = new byte[100000];
            foreach (Tuple<BinaryReader, BinaryWriter> t in GetBRTuple())
            {
                Movedata(t.Item1, t.Item2, buffer);
            }

            // Writers are disposed before readers, and only after every pair has been copied.
            DisposeWriters();
            DisposeReaders();
        }
        
        /// <summary>
        /// Activate the geometry for rendering
        /// </summary>
        /// <returns>The result: true - ok, false - not loaded</returns>
        public bool Activate(SceneNode node)
        {        
            bool result = false;

            ISceneLoader sceneLoader = node.Loader;
            sceneLoader.Activate(node.LoadingContext);
            // The node's own loader is tried first.
            result = sceneLoader.PrepareSharedGeometryReaders(this);

            if (!result)
            {
                // The fallback runs only when HasGeometry is true, which the base implementation
                // always returns.
                if (HasGeometry())
                {
                    SceneNode currnode = node;
                    // Climbs to the ancestor that sits directly under a RootSceneNode. If there is
                    // none, currnode ends as null and no fallback is attempted.
                    while (currnode != null && !(currnode.Parent is RootSceneNode)) { currnode = currnode.Parent; }

                    if (currnode != null && currnode.Parent != null)
                    {
                        ISceneLoader sceneLoader2 = currnode.Parent.Loader;
                        // Uses the loader of that ancestor's parent, but keeps the original node's
                        // loading context.
                        if(sceneLoader2 != null) { sceneLoader2.Activate(node.LoadingContext); result = sceneLoader2.PrepareSharedGeometryReaders(this); }
                    }
                }
            }
            return result;
        }

        protected virtual bool HasGeometry()
        {
            return true;
        }
    }
}
