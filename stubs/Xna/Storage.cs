// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Storage): containers are folders under XNA_STORAGE_ROOT (default LocalApplicationData/XnaStorage).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        internal StorageDevice() { }
        /// <summary>
        /// Always true in this stub; in XNA it gives false once the device is disconnected.
        /// </summary>
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
            if (string.IsNullOrEmpty(root))
                root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XnaStorage");
            return new StorageContainer(this, titleName, Directory.CreateDirectory(System.IO.Path.Combine(root, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(StorageDevice device, string titleName, string path) { StorageDevice = device; TitleName = titleName; Path = path; }
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }
        public StorageDevice StorageDevice { get; private set; }
        public string TitleName { get; private set; }
        public string Path { get; private set; }
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }
}
