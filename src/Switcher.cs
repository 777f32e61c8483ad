using System.Windows.Controls;

namespace Klinik
{
    /// <summary>
    /// Moves the main window from screen to screen.
    /// </summary>
    public static class Switcher
    {
        public static MainWindow pageSwitcher;

        public static void Switch(UserControl newPage)
        {
            pageSwitcher.Navigate(newPage);
        }
    }
}
