/*
 * Provides a SceneLoader backed by an IStorageRead storage, in which a file handle (FID) is either
 * opened for a part identified by a GUIDVer or passed in directly. Setting FID rebuilds the
 * serializer for that handle, so the constructors and Activate all go through it. Dispose closes
 * the handle only when releaseOnDispose was set. Old-format data, marked by a missing NEW_SER_FLAG
 * buffer, is loaded through a ControlSceneManager into a temporary root, and old custom settings
 * are read by the control's scene manager.
 */
namespace QUADATO.Harness.Graphics.Serializers
{
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Core.Common;
    using QUADATO.Harness.Core.Interfaces;
    using QUADATO.Harness.Graphics;
    using QUADATO.Harness.Graphics.GraphicsControls;
    using QUADATO.Harness.Graphics.LoadContext;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.Graphics.Geometrics;
    using System.Collections.Generic;
    using System.Linq;

    public class SceneLoaderStd : SceneLoader
    {
        private int _fid;
        private readonly string _prefix;
        private readonly bool _releaseOnDispose;
        private GUIDVer? _part;
        protected IStorageRead _std;

        public SceneLoaderStd(IStorageRead storage, string dataPrefix, bool releaseOnDispose, GUIDVer? part = new GUIDVer?())
        {
            this._std = storage;
            this._prefix = dataPrefix;
            this._part = part;
            if (part.HasValue)
            {
                this.FID = this._std.StorageOpenRead(part.Value);
            }
            this._releaseOnDispose = releaseOnDispose;
        }

        /// <summary>
        /// Chains with a null part so the chained constructor opens nothing. This constructor then
        /// opens the part itself, for writing or for reading.
        /// </summary>
        public SceneLoaderStd(IStorage storage, string dataPrefix, bool releaseOnDispose, bool openForWrite, GUIDVer? part = new GUIDVer?()) : this((IStorageRead) storage, dataPrefix, releaseOnDispose, null)
        {
            this._part = part;
            if (part.HasValue && openForWrite)
            {
                this.FID = storage.StorageOpenWrite(part.Value);
            }
            else if (part.HasValue)
            {
                this.FID = this._std.StorageOpenRead(part.Value);
            }
        }

        /// <summary>
        /// Uses a handle that is already open. Since releaseOnDispose is false, Dispose never
        /// closes it.
        /// </summary>
        public SceneLoaderStd(IStorageRead storage, string dataPrefix, int fid) : this(storage, dataPrefix, false, null)
        {
            this.FID = fid;
        }

        public int FID
        {
            get => 
                this._fid;
            set
            {
                // Switching handles drops any serializer bound to the old one before
                // CreateSerializer builds a new one. A value of zero or below only raises an
                // assertion and is still stored, and CreateSerializer skips it only when it is
                // zero.
                if ((this._fid != 0) && (this._serializer != null))
                {
                    this._serializer = null;
                }
                RedPillMod.Assert(value > 0, "john.sample", string.Format("Setting suspicious FID [{0}] to SceneLoaderSTD [{1}]. Previous FID was [{2}].", value, this._prefix, this._fid), false, false, false);
                this._fid = value;
                this.CreateSerializer();
            }
        }

        public GUIDVer? Part
        {
            get => 
                this._part;
            set
            {
                // Null or invalid values are stored as null. Setting Part does not open anything.
                if (!value.HasValue || !value.Value.isValid())
                {
                    this._part = null;
                }
                else
                {
                    this._part = value;
                }
            }
        }

        public override void Activate(LoadingContext context)
        {
            base.Activate(context);
            // An existing handle is reused first. Only when there is no handle and a Part is set
            // does it open that part for reading.
            if ((this._serializer == null) && (this._fid > 0))
            {
                this.CreateSerializer();
            }
            if ((this._serializer == null) && this._part.HasValue)
            {
                this.FID = this._std.StorageOpenRead(this._part.Value);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            if (this._releaseOnDispose && (this._fid != 0))
            {
                this._std.StorageClose(this._fid, false);
                // Resetting the handle to 0 keeps a second Dispose from closing it again.
                this._fid = 0;
            }
            this._serializer = null;
        }

        protected override void CreateSerializer()
        {
            if ((this._fid != 0) && (this._std != null))
            {
                this._serializer = SceneNodeSerializerFactory.GetSTDSerializer(this._std, this._fid, this._prefix);
            }
        }

        protected override void HandleOldVersion(LoadingContext c)
        {
            Dictionary<string, string> dict;
            // A temporary root node named "--root--" receives the loaded entities. Its children
            // become the top-level renderables, and their nodes become _nodes.
            ControlSceneManager sm = new ControlSceneManager(new BaseRenderable_New { Node = SceneNode.CreateNewNode("--root--", c) }, false);
            sm.LoadEntityGraphics(this._fid, this._std, sm.RootRenderable, this._prefix, false, this.ForceRenumber, out dict, null);
            this.RndRenumberDict = dict;
            this._rnd = new List<IRenderable>(sm.RootRenderable.Children);
            this._nodes = (from r in this.Renderables select ((BaseRenderable_New) r).Node).ToList<SceneNode>();
        }

        protected override bool IsOldVersion()
        {
            return (this._std.StorageGetDataBuffer(this._fid, "NEW_SER_FLAG") == null);
        }

        /// <summary>
        /// A window counts as new when the storage has no MainStruct buffer for this handle.
        /// </summary>
        public override bool IsNewWindow() => 
            (this._std.StorageGetDataBuffer(this._fid, "MainStruct") == null);

        protected override void LoadCustomSettingsOld(IGraphicsControl ctrl)
        {
            ctrl.SceneManager.LoadCustomSettings(ctrl, this._std, this._fid, this._prefix);
        }
    }
}
