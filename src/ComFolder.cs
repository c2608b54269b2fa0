/*
 * Holds one folder's data as an object that views can bind to. Each property backed by a private
 * field raises PropertyChanged with its own name after storing the value, so bound views refresh.
 * The auto-properties at the end raise nothing. A folder points to its parent both by
 * ParentFolderId and by the ParentFolder object; the two are set separately, and nothing here
 * keeps them in step. Depth, IdPath and NamePath are stored as given, not computed from the parent
 * chain.
 */
using System;
using System.ComponentModel;

namespace BraviLor
{
    public class ComFolder : INotifyPropertyChanged
    {

        long _Id;
        long? _ParentFolderId;
        ComFolder _ParentFolder;
        string _Name;
        int _ObjectState;
        int _FolderKind;
        long _ComFolderCategoryId;
        long _ComIconId;
        string _ComExternalApplicationCd;
        long? _ComTemplateFolderId;
        int _Depth;
        string _IdPath;
        string _NamePath;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called after the field is written, so handlers that read the property see the new value.
        /// With no handler attached, the null-conditional call does nothing. The name is not
        /// checked against the real properties.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public long Id
        {
            get { return _Id; }
            // Each setter raises the event even when the new value equals the old one, so
            // assigning the same Id twice notifies listeners twice.
            set { _Id = value; RaisePropertyChanged("Id"); }
        }

        public long? ParentFolderId
        {
            get { return _ParentFolderId; }
            set { _ParentFolderId = value; RaisePropertyChanged("ParentFolderId"); }
        }

        public ComFolder ParentFolder
        {
            get { return _ParentFolder; }
            set { _ParentFolder = value; RaisePropertyChanged("ParentFolder"); }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; RaisePropertyChanged("Name"); }
        }

        public int ObjectState
        {
            get { return _ObjectState; }
            set { _ObjectState = value; RaisePropertyChanged("ObjectState"); }
        }

        public int FolderKind
        {
            get { return _FolderKind; }
            set { _FolderKind = value; RaisePropertyChanged("FolderKind"); }
        }

        public long ComFolderCategoryId
        {
            get { return _ComFolderCategoryId; }
            set { _ComFolderCategoryId = value; RaisePropertyChanged("ComFolderCategoryId"); }
        }

        public long ComIconId
        {
            get { return _ComIconId; }
            set { _ComIconId = value; RaisePropertyChanged("ComIconId"); }
        }

        public string ComExternalApplicationCd
        {
            get { return _ComExternalApplicationCd; }
            set { _ComExternalApplicationCd = value; RaisePropertyChanged("ComExternalApplicationCd"); }
        }

        public long? ComTemplateFolderId
        {
            get { return _ComTemplateFolderId; }
            set { _ComTemplateFolderId = value; RaisePropertyChanged("ComTemplateFolderId"); }
        }

        public int Depth
        {
            get { return _Depth; }
            set { _Depth = value; RaisePropertyChanged("Depth"); }
        }

        public string IdPath
        {
            get { return _IdPath; }
            set { _IdPath = value; RaisePropertyChanged("IdPath"); }
        }

        public string NamePath
        {
            get { return _NamePath; }
            set { _NamePath = value; RaisePropertyChanged("NamePath"); }
        }

        /// <summary>
        /// From here on the properties are auto-implemented and send no change notification, so a
        /// binding to them will not see later changes.
        /// </summary>
        public byte[] AutoTimeStamp { get; set; }

        public int ToBeDeleted { get; set; }

        public Boolean HasFolders { get; set; }

        public Boolean HasNotes { get; set; }

        public Boolean HasPermissionOnSelfOrChild { get; set; }

        public String AllowedOperations { get; set; }

        public Boolean AreChildFoldersLoaded { get; set; }
    }
}
