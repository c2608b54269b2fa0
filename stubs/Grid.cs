// Stand-in for the DevExpress WPF tree list: the types and members that the program's view uses,
// and nothing more. Values are kept and nodes know their parent; nothing is drawn, searched or
// raised.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    public enum ShowSearchPanelMode
    {
        Always
    }

    public enum SearchPanelFindMode
    {
        FindClick
    }

    public class CurrentItemChangedEventArgs : RoutedEventArgs
    {
        public object OldItem { get; set; }

        public object NewItem { get; set; }
    }

    public class TreeListNodeEventArgs : RoutedEventArgs
    {
        public TreeListNode Node { get; set; }
    }

    public class TreeListNodeAllowEventArgs : TreeListNodeEventArgs
    {
    }

    public class TreeListNodeFilterEventArgs : TreeListNodeEventArgs
    {
    }

    public class TreeListColumn
    {
        public string FieldName { get; set; }

        public object Header { get; set; }

        public bool Visible { get; set; }
    }

    public class TreeListNode
    {
        public TreeListNode()
        {
            Nodes = new TreeListNodeCollection(this);
        }

        public object Content { get; set; }

        public ImageSource Image { get; set; }

        public bool IsCheckBoxEnabled { get; set; }

        public DefaultBoolean IsExpandButtonVisible { get; set; }

        public bool IsExpanded { get; set; }

        public bool? IsChecked { get; set; }

        public object Tag { get; set; }

        public TreeListNode ParentNode { get; internal set; }

        public TreeListNodeCollection Nodes { get; }

        public bool HasChildren
        {
            get { return Nodes.Count > 0; }
        }
    }

    public class TreeListView : Control
    {
        public TreeListView()
        {
            Nodes = new TreeListNodeCollection(null);
        }

        public bool AutoWidth { get; set; }

        public bool AllowEditing { get; set; }

        public bool ShowNodeImages { get; set; }

        public bool ShowCheckboxes { get; set; }

        public ShowSearchPanelMode ShowSearchPanelMode { get; set; }

        public SearchPanelFindMode SearchPanelFindMode { get; set; }

        public bool ShowSearchPanelFindButton { get; set; }

        public string SearchString { get; set; }

        public int TopRowIndex { get; set; }

        public TreeListNode FocusedNode { get; set; }

        public TreeListNodeCollection Nodes { get; }

        public Collection<BarButtonItem> RowCellMenuCustomizations { get; } = new Collection<BarButtonItem>();

        /// <summary>
        /// This stub never raises any of these events, while DevExpress raises them as nodes are
        /// filtered, expanded, collapsed or checked.
        /// </summary>
        public event EventHandler<TreeListNodeFilterEventArgs> CustomNodeFilter;

        public event EventHandler<TreeListNodeAllowEventArgs> NodeExpanding;

        public event EventHandler<TreeListNodeAllowEventArgs> NodeCollapsing;

        public event EventHandler<TreeListNodeEventArgs> NodeCheckStateChanged;

        public TreeListNode GetNodeByCellValue(string fieldName, object value)
        {
            // Always null here, whereas DevExpress searches the nodes for one whose field holds
            // the value.
            return null;
        }

        public int GetNodeVisibleIndex(TreeListNode node)
        {
            // Always -1 here; DevExpress gives the node's visible row index.
            return -1;
        }
    }

    public class TreeListControl : Control
    {
        public Collection<TreeListColumn> Columns { get; } = new Collection<TreeListColumn>();

        public TreeListView View { get; set; }

        public event RoutedEventHandler FilterChanged;

        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;

        /// <summary>
        /// Empty here, and so is EndDataUpdate; DevExpress holds back refreshing the control
        /// between the two calls.
        /// </summary>
        public void BeginDataUpdate()
        {
        }

        public void EndDataUpdate()
        {
        }

        public TreeListNode[] GetSelectedNodes()
        {
            // Always empty here, while DevExpress returns the nodes the user selected.
            return new TreeListNode[0];
        }
    }
}

namespace DevExpress.Xpf.Grid.TreeList
{
    /// <summary>
    /// Child nodes of one node (or the view's top-level nodes when the owner is null); a node added
    /// here takes the owner as its parent.
    /// </summary>
    public class TreeListNodeCollection : Collection<TreeListNode>
    {
        private readonly TreeListNode _owner;

        public TreeListNodeCollection(TreeListNode owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, TreeListNode item)
        {
            item.ParentNode = _owner;
            base.InsertItem(index, item);
        }
    }
}
