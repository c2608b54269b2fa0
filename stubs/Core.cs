// Stand-in for the DevExpress WPF controls (core, utils and MVVM parts): the types and members that
// the program's view uses, and nothing more. It draws nothing of its own.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/layoutcontrol", "DevExpress.Xpf.LayoutControl")]

namespace DevExpress.Xpf.Core
{
    public class SimpleButton : Button
    {
    }

    public class WaitIndicator : ContentControl
    {
        public static readonly DependencyProperty DeferedVisibilityProperty =
            DependencyProperty.Register("DeferedVisibility", typeof(bool), typeof(WaitIndicator));

        public bool DeferedVisibility
        {
            get { return (bool)GetValue(DeferedVisibilityProperty); }
            set { SetValue(DeferedVisibilityProperty, value); }
        }
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False
    }
}

namespace DevExpress.Mvvm.UI
{
    public static class LayoutTreeHelper
    {
        /// <summary>
        /// Every element below root in the visual tree, depth first.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject root)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                yield return child;
                foreach (var descendant in GetVisualChildren(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
