// Stand-in for the DevExpress WPF layout control: the types and members that the program's view
// uses, and nothing more. It lays its children out as a plain stack panel.
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    public enum LayoutGroupView
    {
        GroupBox
    }

    public class LayoutControl : StackPanel
    {
    }

    public class LayoutGroup : LayoutControl
    {
        public object Header { get; set; }

        public LayoutGroupView View { get; set; }
    }

    public class LayoutItem : ContentControl
    {
        public object Label { get; set; }
    }
}
