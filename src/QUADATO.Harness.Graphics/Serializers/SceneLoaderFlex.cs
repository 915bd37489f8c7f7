/*
 * Provides a SceneLoader that reads through a flex file writer. The writer is either given
 * directly or opened from a path, or a ready serializer is given together with a path. Activate
 * makes sure a serializer exists, building it from the writer or reopening the file at the path
 * when the writer is missing or closed. Dispose finalizes the writer when releaseOnDispose was
 * set, passing the Changed flag. Data counts as old format when the writer's header lacks a
 * NEW_SER_FLAG entry, and the old-format hooks do nothing here.
 */
namespace QUADATO.Harness.Graphics.Serializers
{
    using QUADATO.Harness.Core.Serialization.FlexStream;
    using QUADATO.Harness.Core.Serialization.Interfaces;
    using QUADATO.Harness.Core.Serialization.Managers;
    using QUADATO.Harness.Graphics;
    using QUADATO.Harness.Graphics.GraphicsControls;
    using QUADATO.Harness.Graphics.LoadContext;

    public class SceneLoaderFlex : SceneLoader
    {
        private string _prefix;
        private bool _releaseOnDispose;
        private IFlexWriter _fw;
        private string _path;
        public bool Changed;

        public SceneLoaderFlex(IFlexWriter fw, string dataPrefix, bool releaseOnDispose)
        {
            this._fw = fw;
            this._prefix = dataPrefix;
            this._releaseOnDispose = releaseOnDispose;
        }

        public SceneLoaderFlex(ISceneNodeSerializer ser, string path, string dataPrefix, bool releaseOnDispose)
        {
            this._serializer = ser;
            this._releaseOnDispose = releaseOnDispose;
            this._prefix = dataPrefix;
            this._path = path;
        }

        public SceneLoaderFlex(string path, string dataPrefix, bool releaseOnDispose)
        {
            this._releaseOnDispose = releaseOnDispose;
            // The file is opened right away. Activate repeats the same call when the writer has to
            // be reopened.
            this._fw = FileManager.OpenUpdate(path, FlexStreamFileType.Instances, false, 0x200, 500f);
            this._prefix = dataPrefix;
            this._path = path;
        }

        public override void Activate(LoadingContext context)
        {
            base.Activate(context);
            // No serializer but a writer means the serializer is built from the writer. A missing
            // or closed writer means the file is reopened from _path, if one is known, and the
            // serializer is rebuilt. A serializer with no writer is left as it is.
            if ((this._fw != null) || (this._serializer == null))
            {
                if ((this._serializer == null) && (this._fw != null))
                {
                    this.CreateSerializer();
                }
                else if ((this._fw == null) || (this._fw.IsFileClosed || (this._serializer == null)))
                {
                    if (this._path != null)
                    {
                        this._fw = FileManager.OpenUpdate(this._path, FlexStreamFileType.Instances, false, 0x200, 500f);
                        this.CreateSerializer();
                    }
                }
            }
        }

        protected override void CreateSerializer()
        {
            this._serializer = SceneNodeSerializerFactory.GetIFlexSerializer(this._fw, this._prefix);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (this._releaseOnDispose && (this._fw != null))
            {
                // Changed is passed on to tell the file manager whether data was modified.
                // Clearing _fw keeps a second Dispose from finalizing the writer again.
                FileManager.FinalizeWriterStream(this._fw, this.Changed);
                this._fw = null;
            }
            // base.Dispose has already disposed the serializer, and dropping it lets a later
            // Activate build a new one.
            this._serializer = null;
        }

        protected override void HandleOldVersion(LoadingContext c)
        {
        }

        public override bool IsNewWindow() => 
            false;

        /// <summary>
        /// Without a writer, the data is always treated as new format.
        /// </summary>
        protected override bool IsOldVersion()
        {
            if (this._fw == null)
            {
                return false;
            }
            return (this._fw.GetHeaderEntry("NEW_SER_FLAG") == null);
        }

        protected override void LoadCustomSettingsOld(IGraphicsControl ctrl)
        {
        }
    }
}
