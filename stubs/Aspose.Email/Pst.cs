// Stand-in for Aspose.Email (a paid library, not used here): the Aspose.Email.Outlook.Pst types
// this program calls. No served package writes a real PST file, so this store is a ZIP file at
// the given path: each folder is a folder of the ZIP, each message or task an MSG file in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Aspose.Email.Outlook.Pst
{
    public enum FileFormatVersion
    {
        Ansi,
        Unicode
    }

    public class StoreInfo
    {
        public string DisplayName { get; private set; }

        public void ChangeDisplayName(string displayName)
        {
            DisplayName = displayName;
        }
    }

    public class PersonalStorage : IDisposable
    {
        internal readonly ZipArchive Archive;

        PersonalStorage(string path)
        {
            Archive = new ZipArchive(File.Create(path), ZipArchiveMode.Create);
            Store = new StoreInfo();
            RootFolder = new FolderInfo(this, null, string.Empty);
        }

        /// <summary>
        /// Creates a new store, replacing any file at the path.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            return new PersonalStorage(path);
        }

        public StoreInfo Store { get; private set; }

        public FolderInfo RootFolder { get; private set; }

        public void Dispose()
        {
            Archive.Dispose();
        }
    }

    public class FolderInfo
    {
        readonly PersonalStorage storage;
        readonly FolderInfo parent;
        readonly List<FolderInfo> subFolders = new List<FolderInfo>();

        internal FolderInfo(PersonalStorage storage, FolderInfo parent, string displayName)
        {
            this.storage = storage;
            this.parent = parent;
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }

        public int ContentCount { get; private set; }

        public bool HasSubFolders
        {
            get { return subFolders.Count > 0; }
        }

        public List<FolderInfo> GetSubFolders()
        {
            return new List<FolderInfo>(subFolders);
        }

        /// <summary>
        /// The folder's path from the root, e.g. "\Inbox\Sub"; the root's is empty.
        /// </summary>
        public string RetrieveFullPath()
        {
            return parent == null ? string.Empty : parent.RetrieveFullPath() + "\\" + DisplayName;
        }

        /// <summary>
        /// Throws when the folder already holds a subfolder of that name.
        /// </summary>
        public FolderInfo AddSubFolder(string name)
        {
            if (subFolders.Exists(f => string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException("A folder named '" + name + "' already exists.");
            FolderInfo folder = new FolderInfo(storage, this, name);
            storage.Archive.CreateEntry(folder.EntryPath());
            subFolders.Add(folder);
            return folder;
        }

        public void AddMessage(MapiMessage message)
        {
            using (Stream stream = NewItem())
                message.Save(stream);
        }

        public void AddMapiMessageItem(MapiTask task)
        {
            using (Stream stream = NewItem())
                task.Save(stream);
        }

        Stream NewItem()
        {
            ContentCount++;
            return storage.Archive.CreateEntry(EntryPath() + ContentCount + ".msg").Open();
        }

        string EntryPath()
        {
            return parent == null ? string.Empty : parent.EntryPath() + DisplayName + "/";
        }
    }
}
