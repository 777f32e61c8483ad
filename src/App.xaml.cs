using System.Windows;

namespace Klinik
{
    /// <summary>
    /// Interaction logic for App.xaml. StartupUri opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
