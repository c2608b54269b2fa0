/*
 * WPF code-behind that connects to a SQL Server instance, lists its user databases, shows the
 * chosen database's folder hierarchy in a DevExpress tree, and copies ticked folders with their
 * subfolders and documents into a directory the user picks. Tree levels load on first expansion
 * through InitFolders, and F5 or the refresh item reloads a node through RefreshNode1. The topmost
 * ticked nodes are kept in _selectedWindowsExplorerNodes. Extraction walks each of them through
 * CreateChildFolders and generateDocuments, swapping path parts for database ids when a path grows
 * too long. The tree's search button runs a quick find that opens the path to each hit until the
 * search wraps past where it began.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace BraviLor
{
    /// <summary>
    /// Interaction logic for DataExtrationView.xaml
    /// </summary>
    public partial class DataExtrationView
    {
        public enum CompanyRecordStatesEnum
        {
            Offline = 0,
            Live = 1,
            Readonly = 2
        }
        public enum FolderKindsEnum
        {
            Organiseit = 1,
            Site = 2,
            Cabinet = 3,
            Folder = 4,
            VirtualRoot = 5,
            ExternalDataFolder = 6,
            Entity = 7,
            EntityGroupHead = 8,
            TemplateFolder = 9
        }
    

        /// <summary>
        /// Participant status codes. prepareHTMl casts the Status column to this enum and compares
        /// that column with these numbers, so the values must match the stored codes.
        /// </summary>
        public enum TaskStatusEnum
        {
            Open=1,
            Completed=2,
            Aborted=3
        }
        public enum UserKindsEnum
        {
            BuiltIn = 0,
            SystemAdministrator = 1,
            CompanyAdministrator = 2,
            User = 3,
            InActive = 4,
            Auditor = 5,
            DataExtractor = 6
        }
        
        /// <summary>
        /// Created in the constructor and set as DataContext. The handlers read the connection
        /// fields, the option flags and the folder and document data through it.
        /// </summary>
        private readonly DataExtrationViewModel _vm;
        /// <summary>
        /// False until the first CurrentItemChanged has run, so the focus change caused by building
        /// the tree neither expands nor refreshes anything. Each CurrentItemChanged sets it true at
        /// its end.
        /// </summary>
        private bool autoExpand = false;
        /// <summary>
        /// Node that had focus when a collapse began, recorded by NodeCollapsing unless a user
        /// refresh is running. CurrentItemChanged passes it to DoExpand and then clears it, so it
        /// only affects the next focus change.
        /// </summary>
        public TreeListNode FocusedNode = null;
        /// <summary>
        /// Set by the refresh menu item before RefreshNode1 collapses the node, so NodeCollapsing
        /// does not record focus for that collapse. CurrentItemChanged clears it.
        /// </summary>
        private bool UserNodeRefresh = false;
        /// <summary>
        /// Search panel controls found by name in the tree's visual tree in TreeList_Loaded. Both
        /// stay null until the tree has been laid out with its search panel.
        /// </summary>
        private Button _findButton;
        private ComboBoxEdit _findComboBoxEdit;
        /// <summary>
        /// Ticked nodes to extract. A node is added only when it is a root or its parent is
        /// unticked, and CheckMarkChildren removes children of ticked parents, so the list keeps
        /// only the topmost ticked nodes. Extraction recurses below each of them through the
        /// database rather than through the tree.
        /// </summary>
        List<TreeListNode> _selectedWindowsExplorerNodes = new List<TreeListNode>();
        /// <summary>
        /// Loaded at the start of each extraction. generateDocuments looks rows up with Rows.Find
        /// by class id, so the table needs a primary key on that id.
        /// </summary>
        private DataTable comDocumentClasses = null;
        /// <summary>
        /// Documents that the current extraction could not write, each with its error. The
        /// completion message lists them.
        /// </summary>
        private List<string> _failedDocuments = new List<string>();
        private DispatcherTimer _nodeChangedTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        /// <summary>
        /// Started when a search has finished; its Tick clears the finished flag once the key that
        /// closed the message box has passed.
        /// </summary>
        private DispatcherTimer _finishedTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100), IsEnabled = true };


        /// <summary>
        /// The database picker and the archive and exclude options stay hidden, with both flags
        /// cleared, until GetDatabaseList succeeds. _finishedTimer is created enabled, so its first
        /// tick after construction only stops it and clears finished.
        /// </summary>
        public DataExtrationView()
        {
            InitializeComponent();
            _vm = new DataExtrationViewModel();
            DataContext = _vm;
            cmbDatabseLayout.Visibility = Visibility.Collapsed;
            includeArchive.Visibility = Visibility.Collapsed;
            chkIncludeArchvie.IsChecked = false;
            _vm.IncludeArchive = false;
            excludeFiles.Visibility = Visibility.Collapsed;
            chkExcludeDocument.IsChecked = false;
            _vm.ExcludeDocument = false;
            _finishedTimer.Tick += _finishedTimer_Tick;
            ElementMasterDb.Focus();
        }

        /// <summary>
        /// Acts as a one-shot timer. It stops itself first, so each Start clears finished once,
        /// about 100 ms later.
        /// </summary>
        private void _finishedTimer_Tick(object sender, EventArgs e)
        {
            _finishedTimer.Stop();
            finished = false;
        }
        /// <summary>
        /// Username and password must both be non-empty. The server name may be empty, in which
        /// case GetDatabaseList builds a connection string without a data source.
        /// </summary>
        private void ElementValidateDbButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                 if (string.IsNullOrEmpty(_vm.UserName) || string.IsNullOrEmpty(_vm.Password) )
                {
                    MessageBox.Show("Database username and password is required", "Error");
                    return;
                }
             
                GetDatabaseList();

                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Returns the view to its state before connecting. Resetting the selected index can fire
        /// Databasename_SelectedIndexChanged, which reloads the tree, so it is reset first and the
        /// tree and Extract button are hidden after it.
        /// </summary>
        private void ElementCancelButton_Click(object sender, RoutedEventArgs e)
        {
            Databasename.SelectedIndex = 0;
            cmbDatabseLayout.Visibility = Visibility.Collapsed;
            ElementValidateDbButton.IsEnabled = true;
            cancelBtn.Visibility = Visibility.Collapsed;
            layoutTreeview.Visibility = Visibility.Collapsed;
            includeArchive.Visibility = Visibility.Collapsed;
            chkIncludeArchvie.IsChecked = false;
            _vm.IncludeArchive = false;
            excludeFiles.Visibility = Visibility.Collapsed;
            chkExcludeDocument.IsChecked = false;
            _vm.ExcludeDocument = false;
            ElementExtractButton.Visibility = Visibility.Collapsed;
            TreeListView.Nodes.Clear();
            TreeListView.DataContext = null;
            treeList.DataContext = null;
            
        }
        /// <summary>
        /// Switching database discards the whole tree and the tick list, then BindTreelistNode
        /// builds a new root and TreeList_Loaded wires up the search controls again. If the
        /// selection is not a DataItem, the exception is raised inside the try and its message is
        /// shown.
        /// </summary>
        private void Databasename_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                DataItem selectedCompany = Databasename.SelectedItem as DataItem;
                _vm.CompanyDbName = selectedCompany.DbName;
                
                TreeListView.Nodes.Clear();
                TreeListView.DataContext = null;
                treeList.DataContext = null;
                // Cleared along with the nodes, because its entries belong to the tree that has
                // just been emptied.
                _selectedWindowsExplorerNodes.Clear();
                BindTreelistNode(1);
                TreeList_Loaded(sender, e);

            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");

            }
        }

        /// <summary>
        /// Runs on the tree's Loaded event and after each change of database. It hooks the built-in
        /// search panel's find button and editor to the folder quick find. It returns early when no
        /// database is chosen or when either control cannot be found yet.
        /// </summary>
        private void TreeList_Loaded(object sender, RoutedEventArgs e) 
        {
             
            if (_vm.CompanyDbName == null) return;

            // Clears any text left from the previous database, so a new search starts with empty
            // text.
            TreeListView.SearchString = String.Empty;
            _findButton = LayoutTreeHelper.GetVisualChildren(treeList).OfType<Button>().FirstOrDefault(p => p.Name == "SearchFindButton");

            if (_findButton == null)
            {
                return;
            }

            _findButton.Focusable = true;
            // Removed before it is added, so a reload leaves one FolderFindClick on the button.
            _findButton.Click -= FolderFindClick;
            _findButton.Click += FolderFindClick;
            _findComboBoxEdit = LayoutTreeHelper.GetVisualChildren(treeList).OfType<ComboBoxEdit>().FirstOrDefault(p => p.Name == "editor");
            if (_findComboBoxEdit == null) return;
            _findComboBoxEdit.NullText = "Folder Search";
            _findComboBoxEdit.Focusable = true;
            _findComboBoxEdit.Focus();
            // Return is not taken by the editor as input, so it reaches
            // FindComboBoxEditOnPreviewKeyUp, which runs the search.
            _findComboBoxEdit.AcceptsReturn = false;
            // Removed before it is added, so repeated loads keep a single handler on the editor.
            _findComboBoxEdit.PreviewKeyUp -= FindComboBoxEditOnPreviewKeyUp;
            _findComboBoxEdit.PreviewKeyUp += FindComboBoxEditOnPreviewKeyUp;
        }

        /// <summary>
        /// Once a search has wrapped round and finished, further keys are swallowed until
        /// _finishedTimer clears the finished flag.
        /// </summary>
        void FindComboBoxEditOnPreviewKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            if (finished)
            {
                keyEventArgs.Handled = true;
                return;
            }
            // Enter in the editor runs the same search as the find button, and the key is marked
            // handled so the editor does not act on it as well.
            if (keyEventArgs.Key == Key.Return && sender == _findComboBoxEdit)
            {
                keyEventArgs.Handled = true;
                FolderFindClick(_findComboBoxEdit, null);
            }
        }

        private void TreeList_FilterChanged(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// When focus moves to a folder after the first change, the folder is expanded if its
        /// children are loaded and reloaded through RefreshNode1 otherwise. After a collapse,
        /// DoExpand keeps the newly focused node closed when it is the recorded node or one of its
        /// ancestors. Example: child C is focused and the user collapses its parent P, so focus
        /// moves to P; DoExpand(P, C) finds P above C and returns false, and P stays collapsed.
        /// </summary>
        private async void TreeList_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            
            if (e.NewItem == null) return;
            var fsNew = e.NewItem as MyFileSystemItem;
            if (fsNew == null) return;
            if (autoExpand)
            {
                if (FocusedNode != null)
                {
                   
                    if (fsNew.AreChildFoldersLoaded)
                    {
                        TreeListView.FocusedNode.IsExpanded = DoExpand(TreeListView.FocusedNode, FocusedNode);
                    }
                    else
                    {
                        await RefreshNode1(TreeListView.FocusedNode);
                    }
                }
                else
                {
                    if (fsNew.AreChildFoldersLoaded)
                    {
                        TreeListView.FocusedNode.IsExpanded = true;
                    }
                    else
                    {
                        await RefreshNode1(TreeListView.FocusedNode);
                    }
                }
            }
                
            
            
            // Reset after every change, so FocusedNode and UserNodeRefresh apply to a single focus
            // change only.
            autoExpand = true;
            FocusedNode = null;
            UserNodeRefresh = false;
        }

        /// <summary>
        /// Records the focused node so CurrentItemChanged can tell whether the collapse should
        /// stick. For icons whose IsDualState is true, the node switches to the image named with
        /// the "close-" prefix. getFolderIcon must return at least one row for ComIconId, because
        /// row 0 is read directly.
        /// </summary>
        private void TreeListView_NodeCollapsing(object sender, TreeListNodeAllowEventArgs e)
        {
            if (!UserNodeRefresh)
            {
                FocusedNode = TreeListView.FocusedNode;
            }

            TreeListNode node = e.Node;
            var data = node.Content as MyFileSystemItem;
            DataTable dtfolder = _vm.getFolderIcon(data.ComIconId);
            if (Convert.ToBoolean(dtfolder.Rows[0]["IsDualState"]))
            {

                var image = new BitmapImage(new Uri("/BraviLor;component/Images/organiseit/close-" + dtfolder.Rows[0]["ImageSource"]?.ToString(), UriKind.Relative));
                node.Image = image;

            }

        }

        /// <summary>
        /// Tag marks whether the children are loaded: null or false loads them now through
        /// InitFolder, and true reuses the nodes already in place. RefreshNode1 sets Tag back to
        /// false to force a reload, and PopulateQuickFindHierarcy sets it to true to stop one.
        /// </summary>
        private void TreeListView_NodeExpanding(object sender, TreeListNodeAllowEventArgs e)
        {
            TreeListNode node = e.Node;
            var data = node.Content as MyFileSystemItem;
            DataTable dtfolder = _vm.getFolderIcon(data.ComIconId);
            if (node.Tag == null || (bool)node.Tag == false)
            {
                InitFolder(node);
                
                node.Tag = true;
            }
        }

        /// <summary>
        /// Handles each node's filter check and leaves the node's visibility as it is. The search
        /// text therefore does not filter the tree; FolderFindClickDummy uses it instead.
        /// </summary>
        private void TreeListView_CustomNodeFilter(object sender, TreeListNodeFilterEventArgs e)
        {
            e.Handled = true;   
        }

       

        /// <summary>
        /// Keys typed into a TextBox pass through, apart from Up, Down and F5. F5 reloads the
        /// focused node. Right expands a collapsed node, or otherwise moves to its first child.
        /// Left collapses an expanded node, or otherwise moves to its parent. Both keys stop at the
        /// edges of the tree.
        /// </summary>
        private async void TreeListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //ignore the txtbox press
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.F5 && e.OriginalSource is TextBox) return;

            var view = sender as TreeListView;

            var f = view.FocusedNode;
            if (f == null)
            {
                return;
            }
            if (e.Key == Key.F5)
            {
                e.Handled = true;
                await RefreshNode1(TreeListView.FocusedNode);
            }
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
                if (e.Key == Key.Right)
                {
                    if (!view.FocusedNode.IsExpanded)
                    {
                        view.FocusedNode.IsExpanded = true; return;
                    }
                    if (view.FocusedNode.Nodes.Count == 0) return;
                    view.FocusedNode = view.FocusedNode.Nodes[0];
                    return;
                }
                if (e.Key == Key.Left)
                {
                    if (view.FocusedNode.IsExpanded)
                    {
                        view.FocusedNode.IsExpanded = false;
                        return;
                    }
                    else
                    {
                        if (view.FocusedNode.ParentNode == null) return;
                        view.FocusedNode = view.FocusedNode.ParentNode;
                        return;
                    }
                }


            }
        }

        /// <summary>
        /// UserNodeRefresh must be set before RefreshNode1 collapses the node, so that
        /// NodeCollapsing does not record focus for this collapse.
        /// </summary>
        private async void RefreshNode_ItemClick(object sender, ItemClickEventArgs e)
        {
            UserNodeRefresh = true;
            await RefreshNode1(TreeListView.FocusedNode);
        }
        /// <summary>
        /// Example: ticking folder A adds A to the list. CheckMarkChildren then ticks A's loaded
        /// child B, and B's own event sees A ticked and skips the add, so A remains the only entry.
        /// Unticking removes the node from the list and unticks its loaded children, which run this
        /// handler in turn.
        /// </summary>
        private void TreeListView_NodeCheckStateChanged(object sender, TreeListNodeEventArgs e)
        {
            if (e.Node.IsChecked == true)//this code is to check the all node if select all through tree node
            {
                if (e.Node.ParentNode != null)
                {
                    if (e.Node.ParentNode.IsChecked == false)
                    {
                        _selectedWindowsExplorerNodes.Add(e.Node);
                    }
                }
                else
                {
                    _selectedWindowsExplorerNodes.Add(e.Node);
                }
                
                CheckMarkChildren(e.Node);
            }
            else
            {
                _selectedWindowsExplorerNodes.Remove(e.Node);
                UncheckMarkChildren(e.Node);
            }

        }

        /// <summary>
        /// Needs at least one ticked node. It loads the document classes, clears earlier failures
        /// and asks for a target directory. For each ticked node it then creates a folder, writes
        /// that folder's documents and recurses through CreateChildFolders. Each finished node is
        /// unticked and removed from the list. A summary follows, and OK opens the target directory
        /// through the shell.
        /// </summary>
        private async void extractDataContents_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Shown before the checks, and the finally block hides it again even on the early
                // return for an empty selection.
                _vm.WaitIndicatorText = "Data extration started!";
                _vm.IsWaitIndicatorVisible = true;

                if (!_selectedWindowsExplorerNodes.Any())
                {
                    MessageBox.Show("Select the files/folders that you want to send to organiseit!");
                    return;
                }

                
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    // Loaded before the dialog opens and reused for every document of this
                    // extraction.
                    comDocumentClasses =_vm.GetComDocumentClasses();
                    _failedDocuments.Clear();
                    var result = dialog.ShowDialog();
                    // A cancelled dialog leaves the ticked folders as they were.
                    if (result != System.Windows.Forms.DialogResult.OK) return;
               
                    // Copied into a snapshot, because unticking a finished node below removes it
                    // from _selectedWindowsExplorerNodes while the loop is still running.
                    var selectedNodeList = _selectedWindowsExplorerNodes.ToList();

                    foreach (var selectedNode in selectedNodeList)
                    {
                        var selectedFolder = selectedNode.Content as MyFileSystemItem;
                        var dt = _vm.GetChildDirectories(selectedFolder.Id);
                        if (result == System.Windows.Forms.DialogResult.OK)
                        {
                            string folderPath = "";
                            string folderIdPath = "";
                            folderPath = dialog.SelectedPath + "\\";

                            if (selectedFolder == null) return;

                            // The name is cut to 247 characters and cleaned. If the whole path is
                            // still over 247, the folder id replaces the name. Example: target
                            // C:\Out and a 250-character name gives a 247-character name, a path
                            // of 254 characters, and so the folder C:\Out\42 for id 42.
                            string folderName = (selectedFolder.Name.Length > 247) ? (selectedFolder.Name.Substring(0, 247)) : selectedFolder.Name;
                            folderPath += GetCleanFileName(folderName);
                            // The id path starts at the selected folder's id and grows in step
                            // with the name path. This lets the shortening loops further down swap
                            // a name for its id at the same depth.
                            folderIdPath += selectedFolder.Id.ToString();
                            if(folderPath.Length > 247)
                                folderPath = dialog.SelectedPath + "\\" + selectedFolder.Id.ToString();

                            // CreateDirectory accepts a folder that already exists, so repeating
                            // an extraction into the same target reuses its folders.
                            Directory.CreateDirectory(folderPath);
                            //copy file here
                            DataTable comDocuments = _vm.GetComDocumentsByFolderId(selectedFolder.Id);
                            await generateDocuments(comDocuments, folderPath, folderIdPath);
                            await CreateChildFolders(selectedFolder,folderPath, folderIdPath);
                        }
                        var folderId = selectedFolder.Id;
                        var uploadedNode = selectedNodeList.Find(p => (p.Content as MyFileSystemItem).Id.Equals(folderId));
                        if (uploadedNode != null)
                        {
                            // Unticking fires NodeCheckStateChanged, which also unticks this
                            // node's loaded children.
                            uploadedNode.IsChecked = false;
                            _selectedWindowsExplorerNodes.Remove(uploadedNode);
                        }

                    }

                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // Failures gathered by generateDocuments during the whole run are listed,
                        // one document name and error message per line.
                        var answer = _failedDocuments.Any()
                            ? MessageBox.Show("Extraction completed with errors:\n" + string.Join("\n", _failedDocuments), "Data extration", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK)
                            : MessageBox.Show("Extraction completed successfully", "Data extration", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                        if (answer == MessageBoxResult.OK) {

                            Process.Start(dialog.SelectedPath);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
            finally
            {
                _vm.WaitIndicatorText = String.Empty;
                _vm.IsWaitIndicatorVisible = false;
            }
        }

        /// <summary>
        /// Connects with SQL authentication and lists sys.databases rows with database_id above 4,
        /// which leaves out SQL Server's four system databases (ids 1 to 4). After the list is
        /// filled, the picker and options appear, and Validate stays disabled until Cancel.
        /// </summary>
        public void GetDatabaseList()
        {
            try
            {
                var connectionString = "";
                if (string.IsNullOrEmpty(_vm.ServerName))
                {
                    // With no server name, no DataSource is set, so the server is left to the
                    // SqlClient default.
                    connectionString = new SqlConnectionStringBuilder { UserID = _vm.UserName.Trim(), Password = _vm.Password.Trim() }.ConnectionString;
                }
                else
                {
                    connectionString = new SqlConnectionStringBuilder { DataSource = _vm.ServerName.Trim(), UserID = _vm.UserName.Trim(), Password = _vm.Password.Trim(), IntegratedSecurity = false }.ConnectionString;
                }

                using (SqlConnection cnn = new SqlConnection(connectionString))
                {
                    cnn.Open();
                    
                      string Query = "SELECT database_id, name from sys.databases where database_id>4 and [name] not like '$'";
                    using (SqlCommand CommandSql = new SqlCommand(Query, cnn))
                    {

                        // fillDatabseList receives the command with its connection open. The
                        // connection is closed when this using block ends, so the results must be
                        // read before the call returns.
                        _vm.fillDatabseList(CommandSql);
                        cmbDatabseLayout.Visibility = Visibility.Visible;
                        includeArchive.Visibility = Visibility.Visible;
                        chkIncludeArchvie.IsChecked = false;
                        _vm.IncludeArchive = false;
                        excludeFiles.Visibility = Visibility.Visible;
                        chkExcludeDocument.IsChecked = false;
                        _vm.ExcludeDocument = false;
                        ElementValidateDbButton.IsEnabled = false;
                        cancelBtn.Visibility = Visibility.Visible;
                    }

                }

            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Walks up from childNode. It returns false when parentNode is childNode itself or one of
        /// its ancestors, and true otherwise, including when childNode is null.
        /// </summary>
        private bool DoExpand(TreeListNode parentNode, TreeListNode childNode)
        {
            //should only expand if is it on its own node
            for (TreeListNode node = childNode; node != null; node = node.ParentNode)
            {
                if (node == parentNode)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads the root folder row from bindTreelist and adds it as the only top-level node.
        /// folderId only decides whether the root gets an icon, because bindTreelist is called with
        /// 1 in every case. With no rows, the tree and Extract button are hidden. The method
        /// returns true in both cases.
        /// </summary>
        private bool BindTreelistNode(long folderId)
        {
            DataTable dt = _vm.bindTreelist(1);
            if (dt != null && dt.Rows.Count > 0)
            {
                ElementExtractButton.Visibility = Visibility.Visible;
                layoutTreeview.Visibility = Visibility.Visible;
                ImageSource ImageSourceRt = null;
                if (folderId == 1)
                {
                    // The root icon uses row 0 of getFolderIcon, without the "close-" variant used
                    // for dual-state icons elsewhere.
                    DataTable dtfolder = _vm.getFolderIcon(Convert.ToInt32(dt.Rows[0]["ComIconId"]));
                    ImageSourceRt = new BitmapImage(new Uri("/BraviLor;component/Images/organiseit/" + dtfolder.Rows[0]["ImageSource"]?.ToString(), UriKind.Relative));
                }
                // The arguments are read by column name here. InitFolders builds the same kind of
                // item from column positions, so both queries must keep the same field order.
                var node_RootFolder = new TreeListNode
                {
                    Content = new MyFileSystemItem(Convert.ToInt32(dt.Rows[0]["Id"]), null, Convert.ToInt32(dt.Rows[0]["ComIconId"]), null, Convert.ToString(dt.Rows[0]["Name"]), Convert.ToInt32(dt.Rows[0]["FolderKind"]), Convert.ToInt32(dt.Rows[0]["ObjectState"]), false, Convert.ToInt32(dt.Rows[0]["ParentFolderId"])),
                    Image = ImageSourceRt,
                    IsCheckBoxEnabled = true
                };
                node_RootFolder.IsCheckBoxEnabled = true;
                TreeListView.ShowCheckboxes = true;
                TreeListView.Nodes.Add(node_RootFolder);

                node_RootFolder.IsExpandButtonVisible = DefaultBoolean.True;
                // Expanding the root here fires NodeExpanding. Tag is false at that moment, so its
                // first level of children loads straight away and NodeExpanding marks it loaded.
                node_RootFolder.Tag = false;
                node_RootFolder.IsExpanded = true;
                TreeListView.FocusedNode = node_RootFolder;
            }
            else
            {
                layoutTreeview.Visibility = Visibility.Collapsed;
                ElementExtractButton.Visibility = Visibility.Collapsed ;
            }
            return true;
        }

        private void InitFolder(TreeListNode treeListNode)
        {
            InitFolders(treeListNode);
        }
        /// <summary>
        /// Groups rows by index / 100. Example: 250 rows give lists of 100, 100 and 50. Empty input
        /// gives an empty outer list.
        /// </summary>
        public List<List<DataRow>> SplitToSublists(List<DataRow> source)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / 100)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }
        /// <summary>
        /// Declared async void, so NodeExpanding returns before the children are added. Child rows
        /// are read by column position: 0 Id, 1 parent id, 2 Name, 4 FolderKind, 5 ComIconId, 8
        /// ObjectState, 9 icon file and 10 dual-state flag. A value above zero in column 11 shows
        /// the expand button.
        /// </summary>
        private async void InitFolders(TreeListNode treeListNode)
        {
            var item = treeListNode.Content as MyFileSystemItem;
            if (item == null) return;
            // Set before loading, so a focus change during the load expands the node instead of
            // starting RefreshNode1 again.
            item.AreChildFoldersLoaded = true;
            try
            {
                // Items with an Id of 0 or less get no children.
                if (item.Id > 0)
                {

                    var dt = _vm.GetDirectories(item.Id);
                    var root = dt.AsEnumerable().ToList();
                    var sublists = SplitToSublists(root);
                    if (root.Count() > 0)
                    {
                        if (treeListNode.IsExpandButtonVisible == DefaultBoolean.False)
                        {
                            treeListNode.IsExpandButtonVisible = DefaultBoolean.True;
                            treeListNode.IsExpanded = true;
                        }
                    }
                    foreach (var lst in sublists)
                    {
                        // Each batch is queued on the current dispatcher at Background priority
                        // and awaited, so pending input can be processed between batches of 100
                        // rows.
                        await Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {
                            // Bracketing each batch with BeginDataUpdate and EndDataUpdate lets
                            // the tree take the added nodes in one update instead of one per node.
                            treeList.BeginDataUpdate();
                            foreach (DataRow node in lst)
                            {
                                if (node == null)
                                {
                                    continue;
                                }
                                // A row that fails to convert, or whose image URI cannot be built,
                                // is skipped without a message, and the rest of the batch
                                // continues.
                                try
                                {
                                    ImageSource image = null;
                                    if (!Convert.ToBoolean(node.ItemArray[10]))
                                    {
                                        image = new BitmapImage(new Uri("/BraviLor;component/Images/organiseit/" + node.ItemArray[9]?.ToString(), UriKind.Relative));
                                    }
                                    else
                                    {
                                        image = new BitmapImage(new Uri("/BraviLor;component/Images/organiseit/close-" + node.ItemArray[9]?.ToString(), UriKind.Relative));
                                    }
                                    MyFileSystemItem FolderNode = new MyFileSystemItem(Convert.ToInt32(node.ItemArray[0]), null, Convert.ToInt32(node.ItemArray[5]), null, Convert.ToString(node.ItemArray[2]), Convert.ToInt32(node.ItemArray[4]), Convert.ToInt32(node.ItemArray[8]), false, Convert.ToInt32(node.ItemArray[1]));
                                    var New_Node = new TreeListNode
                                    {
                                        Content = FolderNode,

                                        Image = image,
                                        IsCheckBoxEnabled = true

                                    };


                                    New_Node.IsExpandButtonVisible = DefaultBoolean.False;
                                    if (Convert.ToInt32(node.ItemArray[11]) > 0)
                                    {
                                        New_Node.IsExpandButtonVisible = DefaultBoolean.True;

                                    }
                                    // New children take the parent's tick state, so a folder
                                    // ticked before it was expanded shows its later-loaded
                                    // children ticked as well.
                                    New_Node.IsChecked = treeListNode.IsChecked;
                                    treeListNode.Nodes.Add(New_Node);
                                }
                                catch
                                {
                                }
                            }
                            treeList.EndDataUpdate();
                            // Pauses for 100 ms after each batch before the next queued batch
                            // runs.
                            Thread.Sleep(100);
                        }), DispatcherPriority.Background);
                    }
                }
            }
            catch (Exception ex)
            {
                // On a failed load the expand button is hidden. AreChildFoldersLoaded is already
                // true by this point.
                MessageBox.Show(ex.Message, "Error");
                treeListNode.IsExpandButtonVisible = DefaultBoolean.False;
            }
        }
        /// <summary>
        /// Removes the node's children depth-first, sets Tag to false and collapses the node. It
        /// expands the node again only after checking with GetDirectories. Re-expanding fires
        /// NodeExpanding, which sees Tag false and reloads through InitFolder, so Tag must be reset
        /// before IsExpanded is set to true. A null node or non-folder content does nothing. Every
        /// path returns true.
        /// </summary>
        public async Task<bool> RefreshNode1(TreeListNode treeListNode)
        {
            if (treeListNode == null)
            {
                return true;
            }
            var item = treeListNode.Content as MyFileSystemItem;
            if (item == null) return true;
            if (item.Id > 0)
            {
                var lst = treeListNode.Nodes.ToList();
                foreach (var node in lst)
                {
                    await RemoveNode(node);
                }
                treeListNode.Tag = false;
                treeListNode.IsExpanded = false;
                var results = _vm.GetDirectories(item.Id);
                // The expand button shows only when the database reports at least one child
                // folder.
                treeListNode.IsExpandButtonVisible = results.Rows.Count > 0 ?DefaultBoolean.True:DefaultBoolean.False;
                treeListNode.IsExpanded = true;
            }
            return true;
        }

        /// <summary>
        /// Children are removed before their parent, depth-first. A node whose content is not a
        /// MyFileSystemItem ends the walk there and is left in place. RefreshNode1 calls this only
        /// for child nodes, so ParentNode is set.
        /// </summary>
        public async Task<bool> RemoveNode(TreeListNode treeListNode)
        {
            var item = treeListNode?.Content as MyFileSystemItem;
            if (item == null) return true;
            var lst = treeListNode.Nodes.ToList();
            foreach (var node in lst)
            {
                await RemoveNode(node);
            }

            treeListNode.ParentNode.Nodes.Remove(treeListNode);
            return true;
        }

        /// <summary>
        /// Depth-first over the loaded subtree. Returns false as soon as any descendant is ticked,
        /// and true when none is ticked or there are no children.
        /// </summary>
        private bool AllowCheckAllChildren(TreeListNode treeListNode)
        {
            // Allow continue to check child nodes

            foreach (TreeListNode node in treeListNode.Nodes)
            {
                if (node.IsChecked == true)
                {
                    return false;
                }

                if (node.HasChildren)
                {
                    var res = AllowCheckAllChildren(node);
                    if (!res) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Ticks each direct loaded child. Each tick fires NodeCheckStateChanged, which carries the
        /// tick further down. Because the parent is ticked, the child is then taken out of the
        /// selection list, leaving only the topmost ticked node.
        /// </summary>
        private void CheckMarkChildren(TreeListNode treeListNode)
        {
            foreach (TreeListNode node in treeListNode.Nodes)
            {
                node.IsChecked = true;
                if (node.ParentNode.IsChecked == true)
                {
                    _selectedWindowsExplorerNodes.Remove(node);
                }
            }
        }

        /// <summary>
        /// Each untick fires NodeCheckStateChanged, which removes that child from the selection
        /// list and unticks its own children.
        /// </summary>
        private void UncheckMarkChildren(TreeListNode treeListNode)
        {
            foreach (TreeListNode node in treeListNode.Nodes)
            {
                node.IsChecked = false;
            }
        }

        /// <summary>
        /// Depth-first over the loaded subtree. Returns false as soon as any descendant is
        /// unticked, and true when all are ticked or there are no children.
        /// </summary>
        private bool AllowUncheckAllChildren(TreeListNode treeListNode)
        {
            // Allow continue to uncheck child nodes

            foreach (TreeListNode node in treeListNode.Nodes)
            {
                if (node.IsChecked == false)
                {
                    return false;
                }

                if (node.HasChildren)
                {
                    var result = AllowUncheckAllChildren(node);
                    if (!result) return false;
                }
            }

            return true;
        }

        //stack overflow:  characters not allowed in windows file names
        public static string GetCleanFileName(string fileName)
        {
            // Removes each character that Path.GetInvalidFileNameChars lists, including backslash
            // and colon, rather than replacing it. Example: "a:b\c.txt" becomes "abc.txt". A name
            // made only of invalid characters becomes empty.
            return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        /// <summary>
        /// Creates each child folder of comFolder below folderPath, writes its documents, then
        /// recurses through the DataRow overload. folderIdPath is extended in step with the name
        /// path.
        /// </summary>
        private async Task<bool> CreateChildFolders(MyFileSystemItem comFolder, string folderPath, string folderIdPath)
        {
            var comFolders = _vm.GetChildDirectories(comFolder.Id);
            foreach (DataRow childFolder in comFolders.Rows)
            {
                string folderName = (Convert.ToString(childFolder.ItemArray[2]).Length > 247) ? (Convert.ToString(childFolder.ItemArray[2]).Substring(0, 247)) : Convert.ToString(childFolder.ItemArray[2]);
                var fldrPath = folderPath + "\\" + GetCleanFileName(folderName);
                List<string> fnParts = fldrPath.Split('\\').ToList();
                List<string> fidParts = folderIdPath.Split('\\').ToList();
                fidParts.Add(Convert.ToString(childFolder.ItemArray[0]));
                var idIdx = fidParts.Count() - 1;
                var fnIdx = fnParts.Count() - 1;
                // Path length plus one per part must stay at or under 250. Going from the deepest
                // part upward, each name part is swapped for the id at the same depth, and an
                // existing folder on disk is moved to its id name. Example:
                // C:\Out\Projects\Reports with ids 7\12 first becomes C:\Out\Projects\12, then
                // C:\Out\7\12, moving C:\Out\Projects to C:\Out\7. The loop stops once the ids run
                // out, even if the path is still too long.
                while (fldrPath.Length + fnParts.Count() > 250 && idIdx > -1)
                {
                    string oldPath = fnParts[0];
                    for (int i = 1; i < fnIdx; i++)
                    {
                        oldPath += "\\" + fnParts[i];
                    }
                    var newPath = oldPath + "\\" + fidParts[idIdx];
                    oldPath += "\\" + fnParts[fnIdx];
                    fnParts[fnIdx] = fidParts[idIdx];
                    idIdx--; fnIdx--;
                    if (oldPath != newPath)
                    {
                        if (Directory.Exists(oldPath))
                        {
                            Directory.Move(oldPath, newPath);
                        }
                    }
                    fldrPath = Path.Combine(fnParts.ToArray());
                    // Path.Combine joins "C:" and the next part without a separator, giving
                    // "C:Out\...", so the drive colon gets its backslash back. Cleaned names
                    // contain no colon, so only the drive colon is affected.
                    int idx = fldrPath.IndexOf(':');
                    if (fldrPath[idx + 1] != '\\')
                    {
                        fldrPath = fldrPath.Replace(":", ":\\");
                    }
                }


                Directory.CreateDirectory(fldrPath);

                DataTable comDocuments = _vm.GetComDocumentsByFolderId(Convert.ToInt32(childFolder.ItemArray[0]));

                // The child's id is added to the id path here and for the recursion, so the name
                // path and the id path stay the same depth.
                await generateDocuments(comDocuments, fldrPath, folderIdPath + "\\" + Convert.ToInt32(childFolder.ItemArray[0]));

                // Same work as this method, but it takes a DataRow, so each deeper level recurses
                // through the DataRow overload.
                await CreateChildFolders(childFolder, fldrPath, folderIdPath + "\\" + Convert.ToInt32(childFolder.ItemArray[0]));


            }
            return true;
        }

        /// <summary>
        /// Row-based copy of the MyFileSystemItem overload. Recursion ends at a folder for which
        /// GetChildDirectories returns no rows.
        /// </summary>
        private async Task<bool> CreateChildFolders(DataRow comFolder, string folderPath, string folderIdPath)
        {
            // In these rows column 0 is the folder id and column 2 the folder name, as in the rows
            // returned for the child folders below.
            var comFolders = _vm.GetChildDirectories(Convert.ToInt32(comFolder.ItemArray[0]));
            foreach (DataRow childFolder in comFolders.Rows)
            {
                // As at the top level, names over 247 characters are cut before cleaning, and the
                // same 250-character shortening follows.
                string folderName = (Convert.ToString(childFolder.ItemArray[2]).Length > 247) ? (Convert.ToString(childFolder.ItemArray[2]).Substring(0, 247)) : Convert.ToString(childFolder.ItemArray[2]);
                var fldrPath = folderPath + "\\" + GetCleanFileName(folderName);
                List<string> fnParts = fldrPath.Split('\\').ToList();
                List<string> fidParts = folderIdPath.Split('\\').ToList();
                fidParts.Add(Convert.ToString(childFolder.ItemArray[0]));
                var idIdx = fidParts.Count() - 1;
                var fnIdx = fnParts.Count() - 1;
                while (fldrPath.Length + fnParts.Count() > 250 && idIdx > -1)
                {
                    string oldPath = fnParts[0];
                    for (int i = 1; i < fnIdx; i++)
                    {
                        oldPath += "\\" + fnParts[i];
                    }
                    var newPath = oldPath + "\\" + fidParts[idIdx];
                    oldPath += "\\" + fnParts[fnIdx];
                    fnParts[fnIdx] = fidParts[idIdx];
                    idIdx--; fnIdx--;
                    if (oldPath != newPath)
                    {
                        if (Directory.Exists(oldPath))
                        {
                            Directory.Move(oldPath, newPath);
                        }
                    }
                    fldrPath = Path.Combine(fnParts.ToArray());
                    int idx = fldrPath.IndexOf(':');
                    if (fldrPath[idx + 1] != '\\')
                    {
                        fldrPath = fldrPath.Replace(":", ":\\");
                    }
                }


                Directory.CreateDirectory(fldrPath);

                DataTable comDocuments = _vm.GetComDocumentsByFolderId(Convert.ToInt32(childFolder.ItemArray[0]));
             
                await generateDocuments(comDocuments, fldrPath, folderIdPath + "\\" + Convert.ToInt32(childFolder.ItemArray[0]));

                await CreateChildFolders(childFolder, fldrPath, folderIdPath + "\\" + Convert.ToInt32(childFolder.ItemArray[0]));
                

            }
            return true;
        }
        /// <summary>
        /// Writes each document row into fldrPath: normal files from their stored version bytes,
        /// and tasks as HTML pages. Returns at once when Exclude documents is ticked. Errors on one
        /// document are kept in _failedDocuments and the rest continue.
        /// </summary>
        private async Task<bool> generateDocuments(DataTable dtcomDocuments, string fldrPath, string folderIdPath)
        {
            
            if (_vm.ExcludeDocument)
            {

                return true;
            }
            // A null or empty table writes nothing and returns true.
            if (dtcomDocuments != null && dtcomDocuments.Rows.Count > 0)
            {
                var root = dtcomDocuments.AsEnumerable().ToList();
                var sublists = SplitToSublists(root);
                if (root.Count() > 0)
                {
                    foreach (var lst in sublists)
                    {
                        // Each batch of 100 rows runs on the current thread's dispatcher at
                        // Background priority and is awaited, so this call ends only when every
                        // document has been handled.
                        await Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {

                            foreach (DataRow node in lst)
                            {
                                if (node == null)
                                {
                                    continue;
                                }
                                try
                                {
                                    // Set for each row because filePath and fileIdPath are changed
                                    // below for task folders and shortening, and each document
                                    // must start again from the folder.
                                    var filePath = fldrPath;
                                    var fileIdPath = folderIdPath;
                                    // Document row columns used: 0 id, 2 name, 3 passed to
                                    // GetComdocumentVersion, 4 document class id, and 5 an
                                    // optional task id that refers to another row of the same
                                    // table.
                                    string extension = Path.GetExtension(Convert.ToString(node.ItemArray[2]));
                                    // Example: a 260-character name ending in ".docx" keeps its
                                    // first 244 characters plus ".docx", which gives 249.
                                    string fileName = (Convert.ToString(node.ItemArray[2]).Length > 247) ? (Convert.ToString(node.ItemArray[2]).Substring(0, 244) + extension) : Convert.ToString(node.ItemArray[2]);
                                    var fpath = Path.Combine(filePath, GetCleanFileName(fileName));
                                    // On a name clash, one character is dropped from the end of
                                    // the name stem per try. Once the name is 5 characters or
                                    // fewer, the document id plus extension is used, and kept even
                                    // where an earlier extraction left that file. Example:
                                    // "Report.pdf" already present leads to trying "Repor.pdf".
                                    if (File.Exists(fpath))
                                    {
                                        do
                                        {
                                            fileName = Path.GetFileNameWithoutExtension(fileName);
                                            fileName = fileName.Substring(0, fileName.Length - 1) + extension;
                                            if (!(fileName.Length > 5))
                                            {
                                                fileName = Convert.ToString(node.ItemArray[0]) + extension;
                                            }
                                            fpath = Path.Combine(filePath, GetCleanFileName(fileName));
                                        } while (File.Exists(fpath) && fileName != Convert.ToString(node.ItemArray[0]) + extension);
                                    }

                                    // Rows.Find returns null for a class id that is not in the
                                    // table. Reading ActionOnModification from it then throws, and
                                    // the catch below records the document as failed.
                                    long documentClassId = Convert.ToInt64(node.ItemArray[4]);
                                    DataRow documentClass = comDocumentClasses.Rows.Find(documentClassId);
                                    string htmlstring = "";
                                    // A non-null column 5 puts the document in a subfolder "T<task
                                    // id> - <task name without extension>", and the id path gets
                                    // "T<task id>" at the same depth so shortening can swap them.
                                    // Example: a notes.txt row with task 31 named Plan.htm goes to
                                    // folder\T31 - Plan\notes.txt. Rows.Find needs the documents
                                    // table keyed on its id.
                                    if (!node.IsNull(5))
                                    {
                                        var taskRow = node.Table.Rows.Find(node.ItemArray[5]);
                                        var taskFileName = (Convert.ToString(taskRow.ItemArray[2]).Length > 247) ? (Convert.ToString(taskRow.ItemArray[2]).Substring(0, 244) + extension) : Convert.ToString(taskRow.ItemArray[2]);
                                        System.IO.FileInfo taskFile = new System.IO.FileInfo(GetCleanFileName(taskFileName));
                                        taskFileName = taskFileName.Substring(0, taskFileName.Length - taskFile.Extension.Length);
                                        filePath = Path.Combine(filePath, "T" + node.ItemArray[5]?.ToString() + " - " + GetCleanFileName(taskFileName), GetCleanFileName(fileName));
                                        fileIdPath = Path.Combine(fileIdPath, "T" + node.ItemArray[5]?.ToString(), node.ItemArray[0]?.ToString() + extension);


                                    }
                                    else if (Convert.ToInt64(documentClass["ActionOnModification"]) == 3)
                                    {
                                        var tskHtml = _vm.getTaskHTML();
                                        DataTable comDocument = _vm.getDocumentInformation(Convert.ToInt32(node.ItemArray[0]));

                                        // Passed to prepareHTMl as text, where "1", "2" and other
                                        // values choose the status badge.
                                        string objectState = comDocument.Rows[0]["ObjectState"].ToString();

                                        DataTable comDocumentattribute = _vm.getDocumentAttributeInformation(Convert.ToInt32(node.ItemArray[0]));
                                        DataView dv = comDocumentattribute.DefaultView;

                                        DataTable comTaskParticipants = _vm.getTaskparticipants(Convert.ToInt32(node.ItemArray[0]));

                                        htmlstring = prepareHTMl(tskHtml, comDocument, objectState, comTaskParticipants, dv);
                                        filePath = Path.Combine(filePath, GetCleanFileName(fileName));
                                        fileIdPath = Path.Combine(fileIdPath, node.ItemArray[0]?.ToString() + extension);

                                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                                        System.IO.Directory.CreateDirectory(fileInfo.DirectoryName);
                                        // The page is encoded as UTF-8, which its template
                                        // declares, so names and notes keep every character.
                                        byte[] fileBytes = System.Text.Encoding.UTF8.GetBytes(htmlstring);
                                        System.IO.File.WriteAllBytes(filePath, fileBytes);


                                        // Row 0, column 1 sets the creation time; row 1, column 1
                                        // sets the last write and last access times; later rows
                                        // are not read. The times are set after the write, because
                                        // writing the file changes them.
                                        DataTable docdates = _vm.GetDocumentCreationAndModificationDate(Convert.ToInt32(node.ItemArray[0]));
                                        
                                        if (docdates != null && docdates.Rows.Count > 0)
                                        {
                                            for (int i = 0; i < docdates.Rows.Count; i++)
                                            {
                                                if (i == 0)
                                                {
                                                    var Dt = docdates.Rows[i][1];
                                                    System.IO.File.SetCreationTime(filePath, Convert.ToDateTime(Dt.ToString()));
                                                }
                                                else if (i == 1)
                                                {
                                                    var Dt = docdates.Rows[i][1];
                                                    System.IO.File.SetLastWriteTime(filePath, Convert.ToDateTime(Dt.ToString()));
                                                    System.IO.File.SetLastAccessTime(filePath, Convert.ToDateTime(Dt.ToString()));
                                                }
                                            }
                                        }
                                        continue;
                                        

                                    }
                                    else
                                    {
                                        filePath = Path.Combine(filePath, GetCleanFileName(fileName));
                                        fileIdPath = Path.Combine(fileIdPath, node.ItemArray[0]?.ToString() + extension);

                                    }

                                    List<string> fnParts = filePath.Split('\\').ToList();
                                    List<string> fidParts = fileIdPath.Split('\\').ToList();
                                    var idIdx = fidParts.Count() - 1;
                                    var fnIdx = fnParts.Count() - 1;
                                    while (filePath.Length + fnParts.Count() > 250 && idIdx > -1)
                                    {
                                        string oldPath = fnParts[0];
                                        for (int i = 1; i < fnIdx; i++)
                                        {
                                            oldPath += "\\" + fnParts[i];
                                        }
                                        var newPath = oldPath + "\\" + fidParts[idIdx];
                                        oldPath += "\\" + fnParts[fnIdx];
                                        fnParts[fnIdx] = fidParts[idIdx];
                                        if (!(idIdx == fidParts.Count() - 1))
                                        {

                                            if (oldPath != newPath)
                                            {
                                                if (Directory.Exists(oldPath))
                                                {
                                                    Directory.Move(oldPath, newPath);
                                                }
                                            }
                                        }
                                        idIdx--; fnIdx--;
                                        filePath = Path.Combine(fnParts.ToArray());
                                        int idx = filePath.IndexOf(':');
                                        if (filePath[idx + 1] != '\\')
                                        {
                                            filePath = filePath.Replace(":", ":\\");
                                        }
                                    }


                                    // Each returned row's first column is written to the same
                                    // path, so when several rows come back the last one's bytes
                                    // remain on disk.
                                    DataTable dtDocumentversion = _vm.GetComdocumentVersion(Convert.ToInt32(node.ItemArray[0]), Convert.ToInt32(node.ItemArray[3]));
                                    if (dtDocumentversion != null && dtDocumentversion.Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in dtDocumentversion.Rows)
                                        {
                                            try
                                            {
                                                // Creates the containing folder chain, which for
                                                // task documents includes the "T" subfolder that
                                                // nothing created earlier.
                                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                                                System.IO.Directory.CreateDirectory(fileInfo.DirectoryName);
                                                byte[] fileBytes = (byte[])dr.ItemArray[0];
                                                System.IO.File.WriteAllBytes(filePath, fileBytes);

                                                DataTable docdates = _vm.GetDocumentCreationAndModificationDate(Convert.ToInt32(node.ItemArray[0]));
                                                if (docdates != null && docdates.Rows.Count > 0)
                                                {
                                                    for (int i = 0; i < docdates.Rows.Count; i++)
                                                    {
                                                        if (i == 0)
                                                        {
                                                            var Dt = docdates.Rows[i][1];
                                                            System.IO.File.SetCreationTime(filePath, Convert.ToDateTime(Dt.ToString()));
                                                        }
                                                        else if (i == 1)
                                                        {
                                                            var Dt = docdates.Rows[i][1];
                                                            System.IO.File.SetLastWriteTime(filePath, Convert.ToDateTime(Dt.ToString()));
                                                            System.IO.File.SetLastAccessTime(filePath, Convert.ToDateTime(Dt.ToString()));
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failure on one version row is recorded under the
                                                // document's name, and the remaining rows and
                                                // documents continue.
                                                _failedDocuments.Add(Convert.ToString(node.ItemArray[2]) + ": " + ex.Message);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _failedDocuments.Add(Convert.ToString(node.ItemArray[2]) + ": " + ex.Message);
                                }
                            }
                            Thread.Sleep(100);
                        }), DispatcherPriority.Background);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Synchronous variant with the same exclude check. Names are cut at 248/245, and when the
        /// combined path passes 248 the document id plus extension replaces the name. It has no
        /// clash renaming, task subfolders or folder moves, and write errors are dropped. Example:
        /// a 255-character path ending in report.pdf becomes ...\55.pdf for id 55.
        /// </summary>
        private  void generateDocuments1(DataTable comDocuments, string fldrPath)
        {
            if (_vm.ExcludeDocument)
            {
                return;
            }
            
            if (comDocuments != null && comDocuments.Rows.Count > 0)
            {
                foreach (DataRow comDocument in comDocuments.Rows)
                {
                    string extension = Path.GetExtension(Convert.ToString(comDocument.ItemArray[2]));
                  
                    string fileName = (Convert.ToString(comDocument.ItemArray[2]).Length > 248) ? (Convert.ToString(comDocument.ItemArray[2]).Substring(0, 245) + extension) : Convert.ToString(comDocument.ItemArray[2]);
                    var path = System.IO.Path.Combine(fldrPath, GetCleanFileName(fileName));
                    if (path.Length > 248)
                    {
                        fileName = Convert.ToInt32(comDocument.ItemArray[0]) + extension;
                        path = System.IO.Path.Combine(fldrPath, GetCleanFileName(fileName));
                    }
                    DataTable dtDocumentversion = _vm.GetComdocumentVersion(Convert.ToInt32(comDocument.ItemArray[0]), Convert.ToInt32(comDocument.ItemArray[3]));
                    if (dtDocumentversion != null && dtDocumentversion.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtDocumentversion.Rows)
                        {
                            try
                            {
                                byte[] fileBytes = (byte[])dr.ItemArray[0];
                                System.IO.File.WriteAllBytes(path, fileBytes);

                                DataTable docdates = _vm.GetDocumentCreationAndModificationDate(Convert.ToInt32(comDocument.ItemArray[0]));
                                if (docdates != null && docdates.Rows.Count > 0)
                                {
                                    for (int i = 0; i < docdates.Rows.Count; i++)
                                    {
                                        if (i == 0)
                                        {
                                            var Dt = docdates.Rows[i][1];
                                            System.IO.File.SetCreationTime(path, Convert.ToDateTime(Dt.ToString()));
                                        }
                                        else if (i == 1)
                                        {
                                            var Dt = docdates.Rows[i][1];
                                            System.IO.File.SetLastWriteTime(path, Convert.ToDateTime(Dt.ToString()));
                                            System.IO.File.SetLastAccessTime(path, Convert.ToDateTime(Dt.ToString()));
                                        }
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                    
                }
            }
        }

        private void ElementExtractButton_Click(object sender, RoutedEventArgs e)
        {
            // The extraction handler does not read its event arguments, so null is passed.
            extractDataContents_ItemClick(sender, null);
          
        }

        /// <summary>
        /// The flag mirrors the checkbox. A null, indeterminate IsChecked counts as unticked.
        /// </summary>
        private void chkIncludeArchvie_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _vm.IncludeArchive = false;
                if (chkIncludeArchvie.IsChecked == true)
                {
                    _vm.IncludeArchive = true;
                }
            }
            catch( Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
               
            }
        }

        private string prepareHTMl(string taskHtml, DataTable comDocument, string objectState, DataTable comTaskParticipants, DataView dv)
        {
            // Object state "1" shows no badge, "2" shows Archived and any other value shows
            // Deleted.
            taskHtml = taskHtml.Replace("@Tag-TaskDocumentStatus@", objectState == "1" ? "" : (objectState == "2" ? "<a href='#' style='text-align: center;padding:5px;text-decoration:none; float:right;font-size:21px; color:red'>(Archived)</a>" : "<a href='#'  style='text-align: center;padding:5px;text-decoration:none,float:right;font-size:21px; color: red;'>(Deleted)</a>"));
            taskHtml = taskHtml.Replace("@Tag-TaskEdit@", "");
            taskHtml = taskHtml.Replace("@Tag-TaskHistory@", "");
            dv.RowFilter = "Name = 'DOCUMENT DESCRIPTION'";
            taskHtml = taskHtml.Replace("@Tag-TaskDescription@", dv.ToTable().Rows[0]["StringValue"].ToString());

            dv.RowFilter = "Name = 'DOCUMENT NAME'";
            taskHtml = taskHtml.Replace("@Tag-TaskName@", dv.ToTable().Rows[0]["StringValue"].ToString());

            dv.RowFilter = "Name = 'DOCUMENT CLASS'";
            taskHtml = taskHtml.Replace("@Tag-TaskDocumentClass@", dv.ToTable().Rows[0]["StringValue"].ToString());

            dv.RowFilter = "Name = 'TASK KIND'";
            taskHtml = taskHtml.Replace("@Tag-TaskKind@", dv.ToTable().Rows[0]["StringValue"].ToString());
            taskHtml = taskHtml.Replace("@Tag-TaskHistory@", "<a href='#ViewHistory' style='float:right;font-size:15px; color:white'>View History</a>");
            dv.RowFilter = "Name = 'TASK PRIORITY'";
            // The red highlight depends on the TASK PRIORITY value being "High". That same value
            // is written into the priority marker.
            if (dv.ToTable().Rows[0]["StringValue"].ToString() == "High")
            {
                taskHtml = taskHtml.Replace("@TAG-TaskColor@", "color:red;font-weight:bold");
            }
            else
            {
                taskHtml = taskHtml.Replace("@TAG-TaskColor@", "font-weight:normal");
            }
            taskHtml = taskHtml.Replace("@Tag-TaskPriority@", dv.ToTable().Rows[0]["StringValue"].ToString());

            dv.RowFilter = "Name = 'TASK START DATE'";
            // Dates are inserted with DateTime.ToString in the current culture. A DBNull value
            // becomes an empty string.
            var strvalue = dv.ToTable().Rows[0]["DateTimeValue"];
            taskHtml = taskHtml.Replace("@Tag-TaskStartDate@", strvalue.ToString());

            dv.RowFilter = "Name = 'TASK DUE DATE'";
            strvalue = dv.ToTable().Rows[0]["DateTimeValue"];
            taskHtml = taskHtml.Replace("@Tag-TaskDueDate@", strvalue.ToString());

            dv.RowFilter = "Name = 'TASK STATUS'";
            taskHtml = taskHtml.Replace("@Tag-TaskStatus@", dv.ToTable().Rows[0]["StringValue"].ToString());

            dv.RowFilter = "Name = 'TASK COMPLETION DATE'";
            strvalue = dv.ToTable().Rows[0]["DateTimeValue"];
            taskHtml = taskHtml.Replace("@Tag-TaskCompletionDate@", strvalue.ToString());
            dv.RowFilter = "Name = 'TASK OWNER'";
            // An empty owner is shown as "-".
            if (string.IsNullOrEmpty(dv.ToTable().Rows[0]["StringValue"].ToString()))
            {
                taskHtml = taskHtml.Replace("@Tag-TaskOwner@", "-");
            }
            else
            {
                taskHtml = taskHtml.Replace("@Tag-TaskOwner@", dv.ToTable().Rows[0]["StringValue"].ToString());
            }
           
            taskHtml = taskHtml.Replace("@Tag-TaskSupervisor@", "");
            taskHtml = taskHtml.Replace("@Tag-RevokeSelfSuperivision@", "");
            taskHtml = taskHtml.Replace("@Tag-AddMeParticipant@", "");
            taskHtml = taskHtml.Replace("@Tag-AddNote@", "");
            taskHtml = taskHtml.Replace("@Tag-TaskStatusLink@", "");
            var participantsHtml = "";
            // Each participant gets a fresh copy of the participant template. An undefined Status
            // value prints as its number through the enum's ToString.
            foreach (DataRow drr in comTaskParticipants.Rows)
            {
                var participantHtml = _vm.taskParticipantHtml();

                participantHtml = participantHtml.Replace("@Tag-TaskParticipantName@", drr["userName"].ToString());
                participantHtml = participantHtml.Replace("@Tag-TaskParticipandStatus@", ((TaskStatusEnum)drr["Status"]).ToString());


                // The close-task marker is blanked when the task is not live (state other than
                // "1") or the participant is owner or supervisor. Other participants get their
                // status name there.
                if (objectState != "1")
                {
                    participantHtml = participantHtml.Replace("@Tag-TaskParticipandCloseTask@", "");
                    participantsHtml += participantHtml;
                }
                else
                {
                    if (Convert.ToBoolean(drr["IsOwner"]) || Convert.ToBoolean(drr["IsSupervisor"]))
                    {
                        participantHtml = participantHtml.Replace("@Tag-TaskParticipandCloseTask@", "");
                        participantsHtml += participantHtml;
                    }
                    else
                    {

                        TaskStatusEnum taskStatus;

                        // A numeric Status string parses to the matching enum member. If parsing
                        // fails, taskStatus stays 0.
                        Enum.TryParse<TaskStatusEnum>(Convert.ToString(drr["Status"]), out taskStatus);
                        if (Convert.ToInt32(drr["Status"]) == (int)TaskStatusEnum.Aborted || Convert.ToInt32(drr["Status"]) == (int)TaskStatusEnum.Completed)
                        {
                            participantHtml = participantHtml.Replace("@Tag-TaskParticipandCloseTask@", taskStatus.ToString());
                        }
                        else
                        {
                            participantHtml = participantHtml.Replace("@Tag-TaskParticipandCloseTask@", taskStatus.ToString());
                        }
                        participantsHtml += participantHtml;
                    }
                }
            }
            taskHtml = taskHtml.Replace("@Tag-TaskParticipants@", participantsHtml);


            var comTaskNotes =_vm.getTaskNotes(Convert.ToInt32(comDocument.Rows[0]["Id"]));
                
                

            var taskNotes = "";
            var tNoteQty = 0;
            // Each note gathers its files, linked as "#DocumentId-<id>", and its memos. A memo is
            // its text, then the user and creation time in italics, with CRLF turned into <br />.
            // Notes are separated by <hr />, with none after the last.
            foreach (DataRow drr in comTaskNotes.Rows)
            {
                tNoteQty += 1;
                var taskNoteFilesHtml = "";
                var comTaskNoteFiles = _vm.getTaskNotesDocument(Convert.ToInt32(comDocument.Rows[0]["Id"]), Convert.ToInt32(drr["Id"]));
                foreach (DataRow drnoteFiles in comTaskNoteFiles.Rows)
                {
                    var taskNoteFileHtml = _vm.taskNoteFileHtml();
                    taskNoteFileHtml = taskNoteFileHtml.Replace("@Tag-DocumentId@", "#DocumentId-" + drnoteFiles["ComDocumentId"]?.ToString());
                    taskNoteFileHtml = taskNoteFileHtml.Replace("@Tag-TaskNoteFileName@", drnoteFiles["Name"].ToString());
                    taskNoteFilesHtml += taskNoteFileHtml;
                }
                var taskNoteMemosHtml = "";
                var comTaskNoteMemos = _vm.getTaskNotesMemos(Convert.ToInt32(comDocument.Rows[0]["Id"]), Convert.ToInt32(drr["Id"]));
                foreach (DataRow dr in comTaskNoteMemos.Rows)
                {
                    var memoHtml = _vm.taskNoteMemoHtml();
                    var memo = dr["MemoText"]?.ToString() + "<br />&nbsp;&nbsp;&nbsp;-&nbsp;<i>" + dr["UserName"].ToString() + "&nbsp;" + dr["CreatedDateTime"]?.ToString() + "</i><br />";
                    memoHtml = memoHtml.Replace("@Tag-TaskNoteMemo@", memo.Replace("\r\n", "<br />"));
                    taskNoteMemosHtml += memoHtml;
                }

                var  taskNoteHtml = _vm.taskNoteHtml();
                taskNoteHtml = taskNoteHtml.Replace("@Tag-TaskNoteFiles@", taskNoteFilesHtml);
                taskNoteHtml = taskNoteHtml.Replace("@Tag-TaskNoteMemos@", taskNoteMemosHtml);
                taskNotes += taskNoteHtml;
                // The AddMoreMemo replacement runs over all notes gathered so far, so after the
                // last note no marker remains. Example: with three notes, <hr /> follows notes one
                // and two only.
                if (tNoteQty < comTaskNotes.Rows.Count)
                {
                    taskNotes += "<hr />";
                    taskNotes = taskNotes.Replace("@Tag-AddMoreMemo@", "");
                }
                if (tNoteQty == comTaskNotes.Rows.Count)
                {

                    taskNotes = taskNotes.Replace("@Tag-AddMoreMemo@", "");
                }

            }
            taskHtml = taskHtml.Replace("@Tag-TaskNotes@", taskNotes);

            return taskHtml;
        }

        private void FolderFindClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Searches with the view model's exact-match setting.
            FolderFindClickDummy(_vm.ExactMatch);
        }

        /// <summary>
        /// Builds a backslash path of Name values from the root down to this node. The
        /// quick-find wrap-around check compares against it.
        /// </summary>
        string GetNamePath(TreeListNode treeListNode)
        {
            // Example: a node Reports under Projects under root R gives "R\Projects\Reports".
            // Every level's Content must be a MyFileSystemItem.
            var f = treeListNode.Content as MyFileSystemItem;
            string namepath = f.Name;
            while (treeListNode.ParentNode != null)
            {
                treeListNode = treeListNode.ParentNode;
                f = treeListNode.Content as MyFileSystemItem;
                namepath = f.Name + "\\" + namepath;
            }
            return namepath;
        }
        public static TreeListNode RootNode(TreeListNode childNode)
        {
            TreeListNode parent;
            parent = childNode;
            // Follows ParentNode to the top; a node without a parent returns itself.
            for (; parent.ParentNode != null; parent = parent.ParentNode) ;
            return parent;
        }

        /// <summary>
        /// Opens the tree along IdPath to the hit. The last character is dropped before splitting
        /// on backslash, so "1\7\12\" gives 1, 7, 12. Each id reuses a node already in the tree, or
        /// else fetches the folder with GetFolder and adds it under the previous one. The last node
        /// gets focus and is scrolled into view.
        /// </summary>
        public async void PopulateQuickFindHierarcy(TreeListNode rootNode, DataTable comFolder, string IdPath)
        {
            // The current-item handler returns at once for a null item, so clearing focus here
            // does no expanding. An empty result leaves focus cleared.
            TreeListView.FocusedNode = null;
            if (comFolder.Rows.Count == 0)
                return;

            List<string> idParts = IdPath.Substring(0, IdPath.Length - 1).Split('\\').ToList();
            List<long> ids = idParts.Select(long.Parse).ToList();
            TreeListNode tmp = null;
            foreach (var id in ids)
            {
                TreeListNode result = TreeListView.GetNodeByCellValue("Id", id);
                if (result != null)
                {
                    tmp = result;
                }
                else
                {
                    var res1 = _vm.GetFolder(id, "", "");
                    DataView res = res1.DefaultView;
                    MyFileSystemItem folderItem = new MyFileSystemItem(Convert.ToInt32(res.ToTable().Rows[0]["Id"].ToString()), null, Convert.ToInt64(res.ToTable().Rows[0]["ComIconId"].ToString()), null, res.ToTable().Rows[0]["Name"].ToString(), Convert.ToInt32(res.ToTable().Rows[0]["FolderKind"].ToString()), Convert.ToInt32(res.ToTable().Rows[0]["ObjectState"].ToString()), false, Convert.ToInt32(res.ToTable().Rows[0]["ParentFolderId"].ToString()));
                   
                   
                    ImageSource image;
                    if (!Convert.ToBoolean(res.ToTable().Rows[0]["IsDualState"]))
                    {
                        image = new BitmapImage(new Uri("/BraviLor;component/Images/organiseit/" + res.ToTable().Rows[0]["ComIconName"].ToString().Trim(), UriKind.Relative));
                    }
                    else
                    {
                        image = new BitmapImage(new Uri("/BraviLor;component/Images/organiseit/close-" + res.ToTable().Rows[0]["ComIconName"].ToString().Trim(), UriKind.Relative));
                    }
                    
                    TreeListNode node = new TreeListNode
                    {
                        Content = folderItem,
                        Image = image,
                        IsCheckBoxEnabled = false
                    };
                    // An id not found in the tree with no node before it is added at the top
                    // level.
                    if (tmp == null)
                    {
                        TreeListView.Nodes.Add(node);

                    }
                    else
                    {
                        // Tag true makes NodeExpanding skip InitFolder for this parent, so only
                        // the path node shows under it until a refresh reloads it.
                        tmp.Tag = true;
                        tmp.Nodes.Add(node);
                        tmp.IsExpandButtonVisible = DefaultBoolean.True;
                        tmp.IsExpanded = true;
                    }
                    tmp = node;
                }
            }
            TreeListView.FocusedNode = tmp;
            // At visible index 10 or more, the top row is set nine rows above the hit after
            // layout, queued at ApplicationIdle. Example: index 30 gives top row 21.
            int idx = TreeListView.GetNodeVisibleIndex(tmp);
            if (idx - 9 > 0)
            {
                idx -= 9;
                await Dispatcher.BeginInvoke(new Action(() => TreeListView.TopRowIndex = idx), DispatcherPriority.ApplicationIdle);
            }
        }
        /// <summary>
        /// Name path of the node focused when the current search text was first used. The wrap
        /// check compares hits with it.
        /// </summary>
        string _startNamePath = "";
        string _lastSearchString = "";
        /// <summary>
        /// True once the search has restarted from the root because nothing was left below the
        /// starting folder.
        /// </summary>
        bool _loopStarted = false;
        private bool finished = false;
        /// <summary>
        /// Searches below the first selected node, or from root id 1 when none is selected, and
        /// opens the first hit. When nothing is left and the start was not the default name path,
        /// it restarts once from id 1. After the restart, a hit whose NamePath sorts at or after
        /// the start, ignoring case, means the search has wrapped. Every end resets the remembered
        /// text, sets finished and shows the message.
        /// </summary>
        private void FolderFindClickDummy(bool doFullMatch)
        {
            try
            {
                long rootId = 1;
                var focusedNamePath = "organiseit";
                if (TreeListView.Nodes.Count == 0) return;
                var current = TreeListView.Nodes[0];

                TreeListNode[] nodes = treeList.GetSelectedNodes();
                if (nodes.Length != 0)
                {
                    var focusedRoot = nodes[0];
                    if (focusedRoot == null)
                        rootId = 1;
                    else
                    {
                        var focusedItem = focusedRoot.Content as MyFileSystemItem;
                        rootId = focusedItem.Id;
                        focusedNamePath = GetNamePath(focusedRoot);
                    }
                    current = RootNode(nodes[0]);
                }
                string searchStr = TreeListView.SearchString;
                
                if (searchStr == null || searchStr == "") return;

                // New search text resets the wrap state and takes the current focus as the start
                // point.
                if (searchStr != _lastSearchString)
                {
                    _lastSearchString = searchStr;
                    _startNamePath = focusedNamePath;
                    _loopStarted = false;
                }
                // A null result means no hit. Only the first returned row is used.
                var comFolders = _vm.QuickFindComFolder(_vm.CompanyId, rootId, searchStr, _vm.ConsolidatedObjectState, doFullMatch, "", "");
                if (comFolders == null)
                {
                    if (_startNamePath != "organiseit" && !_loopStarted)
                    {
                        _loopStarted = true;
                        if (_startNamePath != "organiseit")
                        {
                            rootId = 1;
                            comFolders = _vm.QuickFindComFolder(_vm.CompanyId, rootId, searchStr, _vm.ConsolidatedObjectState, doFullMatch, "", "");
                            DataView res = comFolders?.DefaultView;
                            if (comFolders != null)
                            {
                                // NamePath minus its last character is compared with the start.
                                // Example: started at R\Projects, the restart finds R\Archive,
                                // which sorts before the start and is shown; a later hit
                                // R\Projects\X sorts after it and ends the search.
                                if (string.Compare(res.ToTable().Rows[0]["NamePath"].ToString().Substring(0, (res.ToTable().Rows[0]["NamePath"].ToString().Length) - 1), _startNamePath, StringComparison.InvariantCultureIgnoreCase) >= 0)
                                {
                                    _lastSearchString = "";
                                    finished = true;
                                    MessageBox.Show("Finished Searching!");
                                    // Until the timer ticks, FindComboBoxEditOnPreviewKeyUp
                                    // swallows keys, including the one that closed this message
                                    // box.
                                    _finishedTimer.Start();

                                }
                                else
                                {
                                    PopulateQuickFindHierarcy(current, comFolders, res.ToTable().Rows[0]["IdPath"].ToString());
                                }
                            }
                            else
                            {
                                _lastSearchString = "";
                                finished = true;
                                MessageBox.Show("Finished Searching!");
                                _finishedTimer.Start();

                            }
                        }
                        else
                        {
                            _lastSearchString = "";
                            finished = true;
                            MessageBox.Show("Finished Searching!");
                            _finishedTimer.Start();

                        }
                    }
                    else
                    {
                        _lastSearchString = "";
                        finished = true;
                        MessageBox.Show("Finished Searching!");
                        _finishedTimer.Start();

                    }
                }
                else
                {
                    DataView res = comFolders.DefaultView;
                    // Before the wrap, every hit is shown. After it, a hit at or past the start
                    // ends the search instead.
                    if (!_loopStarted)
                    {
                        PopulateQuickFindHierarcy(current, comFolders, res.ToTable().Rows[0]["IdPath"].ToString());
                    }
                    else
                    {
                        if (string.Compare(res.ToTable().Rows[0]["NamePath"].ToString().Substring(0, (res.ToTable().Rows[0]["NamePath"].ToString().Length) - 1), _startNamePath, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            _lastSearchString = "";
                            finished = true;
                            MessageBox.Show("Finished Searching!");
                            _finishedTimer.Start();

                        }
                        else
                        {
                            PopulateQuickFindHierarcy(current, comFolders, res.ToTable().Rows[0]["IdPath"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shown as the finished message is, so the key that closes it does not search again.
                finished = true;
                MessageBox.Show(ex.Message, "Error");
                _finishedTimer.Start();
            }
        }

        private void chkExcludeDocument_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag mirrors the checkbox. A null, indeterminate IsChecked counts as
                // unticked, so documents are then written.
                _vm.ExcludeDocument = false;
                if (chkExcludeDocument.IsChecked == true)
                {
                    _vm.ExcludeDocument = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");

            }

        }
    }
}
