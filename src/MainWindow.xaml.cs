using System.Windows;
using System.Windows.Controls;

namespace Klinik
{
    /// <summary>
    /// The program's one window. Each screen is a UserControl that Switcher puts in as its
    /// content; the home menu comes first.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Switcher.pageSwitcher = this;
            Switcher.Switch(new Menu.Default());
        }

        public void Navigate(UserControl nextPage)
        {
            this.Content = nextPage;
        }
    }
}
