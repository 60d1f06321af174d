/*
 * Wraps files of a folder tree and groups them in small lists. Each FileObject keeps a FileInfo,
 * its owning FolderObject, a type tag and a cached hash of the bare file name. Any code that
 * replaces the FileInfo must recompute that hash, as RenameFile and UpdateFileData do.
 * FileObjectHashList holds files under the hash of its first item and tells them apart by exact
 * name, updating an existing entry instead of adding a second one. ToXmlString turns a type tag
 * into text through its StringValueAttribute.
 */
using Avalonia.Controls;
using EVRALIX.Enums;
using MsBox.Avalonia;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace EVRALIX.Collections.SelectedObjects
{
    public class FileObject
    {
        private readonly FolderObject _parentFolder;
        private FileInfo _fileInfo;
        /// <summary>
        /// Hash of the name only, not the full path. .NET randomizes string hashes per process, so
        /// this value means something only within one run.
        /// </summary>
        private int _filenameHash;
        private FileObjectType _objectType;
        public string Filename => _fileInfo.Name;
        public FileObjectType ObjectType
        {
            get => _objectType;
            set
            {
                if (_objectType != value)
                {
                    _objectType = value;
                }
            }
        }
        public int FilenameHash => _filenameHash;
        public string RootFilename => _fileInfo.Name;

        public FolderObject ParentFolder => _parentFolder;

        public string FullFilename => _fileInfo.FullName;

        public FileObject(FolderObject parentFolder, FileInfo fileInfo, FileObjectType objectType)
        {
            _parentFolder = parentFolder;
            _fileInfo = fileInfo;
            _filenameHash = _fileInfo.Name.GetHashCode();
            ObjectType = objectType;
        }
        /// <summary>
        /// Returns true only when the file was actually moved. An identical name returns false
        /// without touching the disk, and any exception leaves the object unchanged and shows an
        /// error box.
        /// </summary>
        public bool RenameFile(Window? owner, string newName)
        {
            if (_fileInfo.Name == newName)
            {
                return false; // No change
            }

            // GetDirectoryName yields null for a root path, and then newName is used unqualified.
            string? dir = Path.GetDirectoryName(_fileInfo.FullName);

            string path = dir == null ? newName : Path.Combine(dir, newName);
            try
            {
                // File.Move without overwrite throws when the target exists, which lands in the
                // catch with the cached FileInfo and hash still describing the old name.
                File.Move(_fileInfo.FullName, path);
                _fileInfo = new FileInfo(path);
                _filenameHash = _fileInfo.Name.GetHashCode();

                return true; // Successful rename
            }
            catch (Exception ex)
            {
                string caption = "File Move/Rename Failed";
                string message = ex.Message;

                var messageBox = MessageBoxManager.GetMessageBoxStandard(
                                    caption,
                                    message,
                                    ButtonEnum.Ok,
                                    Icon.Error,
                                    null,
                                    WindowStartupLocation.CenterScreen);

                // The show tasks are not awaited, so the method returns false while the box may
                // still be open.
                if (owner == null)
                {
                    messageBox.ShowWindowAsync(); // Show the MsBox
                }
                else
                {
                    messageBox.ShowWindowDialogAsync(owner); // Show the MsBox in relation to your window
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the FileInfo and type tag from another object describing the same file and keeps
        /// this instance's parent folder. FileObjectHashList.Add relies on this so existing
        /// references stay valid.
        /// </summary>
        public void UpdateFileData(FileObject fileObject)
        {
            _fileInfo = fileObject._fileInfo;
            _filenameHash = _fileInfo.Name.GetHashCode();
            _objectType = fileObject._objectType;
        }

        /// <summary>
        /// FileInfo.Delete does not throw for a missing file, so a file that is already gone still
        /// reports true.
        /// </summary>
        public bool DeleteFile(out string? errorMessage)
        {
            try
            {
                _fileInfo.Delete();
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

    public static class FileObjectTypeClass
    {
        /// <summary>
        /// A value with no named member, such as a cast integer, or a member without the attribute
        /// yields an empty string.
        /// </summary>
        public static string ToXmlString(this FileObjectType val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());

            if (fi == null)
            {
                return string.Empty;
            }

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            return attributes.Length > 0 ? attributes[0].StringValue : string.Empty;
        }
    }

    /// <summary>
    /// The hash comes from the item passed to the constructor, and the parameterless constructor
    /// leaves it at 0. Add never checks it, so the caller decides which files share a list.
    /// </summary>
    public class FileObjectHashList : IEnumerable<FileObject>
    {
        private readonly int _hashCode;
        public int HashCode => _hashCode;

        private readonly List<FileObject> _list = [];

        public FileObjectHashList()
        {
        }

        public FileObjectHashList(FileObject item)
        {
            _hashCode = item.FilenameHash;

            _list.Add(item);
        }

        /// <summary>
        /// Matches by exact, case-sensitive name. A match is refreshed through UpdateFileData and
        /// returns false; otherwise the item is appended and true is returned.
        /// </summary>
        public bool Add(FileObject item)
        {
            foreach (FileObject fileObject in _list)
            {
                if (fileObject.Filename == item.Filename) // update
                {
                    fileObject.UpdateFileData(item);
                    return false;
                }
            }
            _list.Add(item);
            return true;
        }

        public void Clear()
        {
            _list.Clear();
        }

        public FileObject? Find(string fileName)
        {
            foreach (FileObject fileObject in _list)
            {
                if (fileObject.Filename == fileName)
                {
                    return fileObject;
                }
            }

            return null;
        }

        public FileObject? Remove(string fileName)
        {
            // Scans from the end and removes only the first match found there.
            for (int index = _list.Count; --index >= 0;)
            {
                if (_list[index].Filename == fileName)
                {
                    FileObject item = _list[index];
                    _list.RemoveAt(index);

                    return item;
                }
            }
            return null;
        }

        public IEnumerator<FileObject> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
