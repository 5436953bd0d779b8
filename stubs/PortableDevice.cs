// Stand-in for the E-Paper panel, which Windows reaches through Windows Portable Devices (MTP).
// The folder named by the environment variable EPSETTING_DEVICE is one connected device whose
// FriendlyName is that folder's name; its subfolders are the device's storages. Object ids are
// full paths; download, upload and delete copy and remove real files. Unset: no device.
using System;
using System.Collections.Generic;
using System.IO;

namespace epSettingApp
{
    public class PortableDeviceCollection : List<PortableDevice>
    {
        public void Refresh()
        {
            Clear();
            string root = Environment.GetEnvironmentVariable("EPSETTING_DEVICE");
            if (!string.IsNullOrEmpty(root) && Directory.Exists(root))
            {
                Add(new PortableDevice(root));
            }
        }
    }

    public class PortableDevice
    {
        private readonly string root;

        public PortableDevice(string root)
        {
            this.root = Path.GetFullPath(root);
        }

        public string FriendlyName
        {
            get { return new DirectoryInfo(root).Name; }
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public PortableDeviceFolder GetContents()
        {
            return new PortableDeviceFolder(root);
        }

        public void DownloadFile(PortableDeviceFile file, string saveToPath)
        {
            File.Copy(file.Id, Path.Combine(saveToPath, file.Name), true);
        }

        public void DeleteFile(PortableDeviceFile file)
        {
            File.Delete(file.Id);
        }

        public void UploadFile(string parentFolderId, string fileName)
        {
            File.Copy(fileName, Path.Combine(parentFolderId, Path.GetFileName(fileName)), true);
        }
    }

    public class PortableDeviceObject
    {
        public PortableDeviceObject(string id)
        {
            Id = id;
            Name = Path.GetFileName(id);
        }

        public string Id { get; private set; }

        public string Name { get; private set; }
    }

    public class PortableDeviceFolder : PortableDeviceObject
    {
        public PortableDeviceFolder(string id) : base(id)
        {
        }

        public IList<PortableDeviceObject> Files
        {
            get
            {
                var files = new List<PortableDeviceObject>();
                foreach (string dir in Directory.GetDirectories(Id))
                {
                    files.Add(new PortableDeviceFolder(dir));
                }
                foreach (string file in Directory.GetFiles(Id))
                {
                    files.Add(new PortableDeviceFile(file));
                }
                return files;
            }
        }
    }

    public class PortableDeviceFile : PortableDeviceObject
    {
        public PortableDeviceFile(string id) : base(id)
        {
        }
    }
}
