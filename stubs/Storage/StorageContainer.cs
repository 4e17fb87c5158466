// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Storage.StorageContainer: one folder under the
// device's root, holding the container's files.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// Dispose does nothing in this stub; XNA's StorageContainer releases the container here.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(StorageDevice device, string folder)
        {
            StorageDevice = device;
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public StorageDevice StorageDevice { get; private set; }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(folder, file), fileMode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        public void Dispose()
        {
        }
    }
}
