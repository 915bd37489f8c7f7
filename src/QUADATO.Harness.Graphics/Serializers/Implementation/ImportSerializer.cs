/*
 * A SceneNodeSerializer that keeps every resource as a separate file in one directory, which it
 * creates when missing. The shared read, write and exists operations resolve names in the same
 * directory as the plain ones, so shared and non-shared resources share one namespace. Freeing a
 * resource deletes its file.
 */
using System.Collections.Generic;
using System.IO;
using QUADATO.Harness.Graphics.Serializers.Implementation;
using QUADATO.Harness.IO;

namespace QUADATO.Harness.Graphics.Serializers.Implementation
{
    internal class ImportSerializer : SceneNodeSerializer
    {
        private readonly string _dir;
        internal ImportSerializer(string dir)
            : base("")
        {
            _dir = dir;
            if (!FlexIOBase.DirExists(dir))
                FlexIOBase.CreateDir(dir);
        }

        protected override Stream GetWriteStream(string name)
        {
            return GetFileWriteStream(_dir, name);
        }
        protected override Stream GetReadStream(string name)
        {
            return GetFileReadStream(_dir, name);
        }

        protected override Stream GetSharedWriteStream(string name)
        {
            return GetWriteStream(name);
        }

        protected override IEnumerable<string> GetAllResourceNames()
        {
            return FlexIOBase.GetFiles(_dir);
        }

        protected override void FreeResource(string name)
        {
            // The name is combined with the directory before deleting, matching how
            // SharedResourceExists builds the path.
            FlexIOBase.DeleteFile(FlexIOBase.BuildPath(_dir, name), true);
        }
        protected override Stream GetSharedReadStream(string name)
        {
            return GetReadStream(name);
        }

        protected override bool SharedResourceExists(string name)
        {
            return FlexIOBase.FileExists(FlexIOBase.BuildPath(_dir, name));
        }
    }
}
