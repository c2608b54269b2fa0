using System;

namespace BraviLor
{
    /// <summary>
    /// Content of one tree node: the folder record that the node shows. AreChildFoldersLoaded is
    /// set once the node's children have been asked for.
    /// </summary>
    public class MyFileSystemItem : ComFolder
    {
        public MyFileSystemItem(long id, ComFolder parentFolder, long comIconId, string comExternalApplicationCd, string name, int folderKind, int objectState, Boolean areChildFoldersLoaded, long parentFolderId)
        {
            Id = id;
            ParentFolder = parentFolder;
            ComIconId = comIconId;
            ComExternalApplicationCd = comExternalApplicationCd;
            Name = name;
            FolderKind = folderKind;
            ObjectState = objectState;
            AreChildFoldersLoaded = areChildFoldersLoaded;
            ParentFolderId = parentFolderId;
        }
    }
}
