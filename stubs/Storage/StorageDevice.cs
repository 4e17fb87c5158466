// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Storage.StorageDevice: the storage device is a
// real folder, RootDirectory (by default the XNA_STORAGE_ROOT environment variable, else a
// "SavedGames" folder in the user's local application data); each container is a subfolder.
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public static string RootDirectory =
            Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SavedGames");

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return AsyncOperation.Begin(() => new StorageContainer(this, Path.Combine(RootDirectory, displayName)),
                callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return AsyncOperation.End<StorageContainer>(result);
        }

        /// <summary>
        /// There is one device, so the selector hands it over without showing anything.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return AsyncOperation.Begin(() => new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return AsyncOperation.End<StorageDevice>(result);
        }
    }
}
