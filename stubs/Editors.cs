// Stand-in for the DevExpress WPF editors: the types and members that the program's view uses, and
// nothing more. Values are kept; nothing is drawn or raised.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class TextEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register("EditValue", typeof(object), typeof(TextEdit),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }
    }

    public class PasswordBoxEdit : TextEdit
    {
    }

    public class ComboBoxEdit : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ComboBoxEdit));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMember { get; set; }

        public bool IsTextEditable { get; set; }

        public object SelectedItem { get; set; }

        /// <summary>
        /// Unlike DevExpress, where setting SelectedIndex selects the matching item and raises
        /// SelectedIndexChanged, this stub only stores the number.
        /// </summary>
        public int SelectedIndex { get; set; }

        public string NullText { get; set; }

        public bool AcceptsReturn { get; set; }

        public event RoutedEventHandler SelectedIndexChanged;
    }
}
