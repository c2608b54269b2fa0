using System.Windows;

namespace BraviLor
{
    public partial class App : Application
    {
    }
}
