// Stand-in for the DevExpress WPF bars: the types and members that the program's view uses, and
// nothing more. Nothing is drawn or raised.
using System;
using System.Windows;

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : RoutedEventArgs
    {
    }

    public class BarButtonItem : FrameworkContentElement
    {
        public object Content { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;
    }
}
