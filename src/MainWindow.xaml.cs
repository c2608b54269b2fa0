/*
 * Main window of the program; its constructor only loads the XAML layout.
 */
using System.Windows;

namespace BraviLor
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
