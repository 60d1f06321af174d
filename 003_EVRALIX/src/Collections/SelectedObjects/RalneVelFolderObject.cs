/*
 * Models a directory in a tree of FolderObjects. Each one holds its DirectoryInfo, an optional
 * parent, child folder and file collections, and an untyped ParentNode supplied by the caller. The
 * directory name's hash is cached and recomputed whenever the DirectoryInfo is replaced, which
 * happens after a rename or through UpdateFolderData. FolderObjectHashList groups folders under
 * the hash of its first item and separates them by exact name, refreshing an existing entry rather
 * than adding a duplicate.
 */
using Avalonia.Controls;
using EVRALIX.Project.Design;
using MsBox.Avalonia;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EVRALIX.Collections.SelectedObjects
{
    public class FolderObject
    {
        private DirectoryInfo _directoryInfo;
        private readonly FolderObject? _parentFolder;
        private int _directoryHashCode;
        /// <summary>
        /// Folders and Files start empty and nothing here reads the disk, so children appear only
        /// when other code fills them.
        /// </summary>
        public FolderObject(FolderObject? parentFolder, DirectoryInfo directoryInfo, object? parentNode = null)
        {
            _directoryInfo = directoryInfo;
            _directoryHashCode = directoryInfo.Name.GetHashCode();

            _parentFolder = parentFolder;

            Folders = new();
            Files = new();

            ParentNode = parentNode;
        }

        public string DirectoryName => _directoryInfo.Name;

        public string FullPath => _directoryInfo.FullName;

        /// <summary>
        /// Returns true only after Directory.Move succeeds; the same name returns false at once. On
        /// an exception the fields keep the old path and an error box is awaited, so the task
        /// completes only when the user closes it.
        /// </summary>
        public async Task<bool> RenameDirectory(Window? owner, string newName)
        {
            if (_directoryInfo.Name == newName)
            {
                return false; // No change
            }

            string? dir = Path.GetDirectoryName(_directoryInfo.FullName);

            // GetDirectoryName is null at a filesystem root, so newName is then used unqualified.
            string path = dir == null ? newName : Path.Combine(dir, newName);

            bool succeeded = false;

            try
            {
                Directory.Move(_directoryInfo.FullName, path);
                // Children in Folders and Files keep the FileInfo and DirectoryInfo objects built
                // before the move, so their paths still name the old location.
                _directoryInfo = new DirectoryInfo(path);
                _directoryHashCode = _directoryInfo.Name.GetHashCode();

                succeeded = true; // Successful rename
            }
            catch (Exception ex)
            {
                string caption = "Directory Rename Failed";
                string message = ex.Message;

                var messageBox = MessageBoxManager.GetMessageBoxStandard(new MessageBoxStandardParams
                {
                    ButtonDefinitions = ButtonEnum.Ok,
                    ContentTitle = caption,
                    ContentMessage = message,
                    Icon = Icon.Error,
                });


                if (owner == null)
                {
                    await messageBox.ShowAsync(); // Show the MsBox
                }
                else
                {
                    await messageBox.ShowWindowDialogAsync(owner); // Show the MsBox in relation to your window
                }
            }

            return succeeded;
        }

        public int DirectoryHash => _directoryHashCode;

        public FolderObjectCollection Folders { get; private set; }
        public FileObjectCollection Files { get; private set; }

        public FolderObject? ParentFolder => _parentFolder;

        /// <summary>
        /// Gives the parent directory path. At a root, where GetDirectoryName is null, it falls
        /// back to the root itself, e.g. "C:\" for "C:\", and to an empty string if both calls
        /// return null.
        /// </summary>
        public string RootDirectory
        {
            get
            {
                string? directory = Path.GetDirectoryName(_directoryInfo.FullName);

                directory ??= Path.GetPathRoot(_directoryInfo.FullName);

                return directory ?? (string.Empty);
            }
        }
        /// <summary>
        /// Set at construction and replaceable later; the code here only stores it.
        /// </summary>
        public object? ParentNode { get; set; }

        /// <summary>
        /// Copies only the DirectoryInfo and refreshes the hash. Folders, Files, the parent and
        /// ParentNode stay as they are.
        /// </summary>
        public void UpdateFolderData(FolderObject folderObject)
        {
            _directoryInfo = folderObject._directoryInfo;
            _directoryHashCode = _directoryInfo.Name.GetHashCode();
        }

        public DirectoryInfo[] GetDirectories()
        {
            return _directoryInfo.GetDirectories();
        }

        /// <summary>
        /// Deletes recursively with all contents. A failure such as a missing directory or a locked
        /// file returns false with the exception message.
        /// </summary>
        public bool DeleteFolder(out string? errorMessage)
        {
            try
            {
                _directoryInfo.Delete(true);
                errorMessage = null;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
    /// <summary>
    /// The hash is taken from the constructor's item and is 0 with no item. Add never compares it,
    /// so grouping is up to the caller.
    /// </summary>
    public class FolderObjectHashList : IEnumerable<FolderObject>
    {
        private readonly int _hashCode;
        public int HashCode => _hashCode;

        private readonly List<FolderObject> _list = [];

        public FolderObjectHashList()
        {
        }

        public FolderObjectHashList(FolderObject item)
        {
            _hashCode = item.DirectoryHash;

            _list.Add(item);
        }

        /// <summary>
        /// An exact, case-sensitive name match updates the stored folder in place and returns
        /// false; that folder's Folders and Files are kept.
        /// </summary>
        public bool Add(FolderObject item)
        {
            foreach (FolderObject folderObject in _list)
            {
                if (folderObject.DirectoryName == item.DirectoryName) //update
                {
                    folderObject.UpdateFolderData(item);
                    return false; // Update, don't add.
                }
            }
            _list.Add(item);
            return true;
        }

        public void Clear()
        {
            _list.Clear();
        }

        public FolderObject? Find(string directoryName)
        {
            foreach (FolderObject folderObject in _list)
            {
                if (folderObject.DirectoryName == directoryName)
                {
                    return folderObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans from the end and removes only the first matching entry found.
        /// </summary>
        public FolderObject? Remove(string directoryName)
        {
            for (int index = _list.Count; --index >= 0;)
            {
                if (_list[index].DirectoryName == directoryName)
                {
                    FolderObject item = _list[index];
                    _list.RemoveAt(index);

                    return item;
                }
            }
            return null;
        }

        public IEnumerator<FolderObject> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
