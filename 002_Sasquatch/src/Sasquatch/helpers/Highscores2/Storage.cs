using Microsoft.Xna.Framework.Storage;

namespace Sasquatch.helpers.Highscores2
{
    /// <summary>
    /// The storage that the scores and awards are kept in: one container of the device that the
    /// player chose, under the title's name. Creating it makes it the Instance.
    /// </summary>
    public class Storage
    {
        public static Storage Instance;
        public Context context;

        public Storage(StorageDevice device, string titleName)
        {
            context = new Context(device, titleName);
            Instance = this;
        }

        public class Context
        {
            StorageDevice device;
            string titleName;
            StorageContainer container;

            public Context(StorageDevice device, string titleName)
            {
                this.device = device;
                this.titleName = titleName;
            }

            /// <summary>
            /// The open container; it is opened again once disposed.
            /// </summary>
            public StorageContainer GetContainer()
            {
                if (container == null || container.IsDisposed)
                    container = device.OpenContainer(titleName);
                return container;
            }
        }
    }
}
