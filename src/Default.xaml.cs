/*
 * The home menu: each click handler builds a new screen and hands it to Switcher, which makes it
 * the main window's content. No screen is kept between visits, so opening a screen again runs its
 * constructor again and reloads its data.
 */
using System.Windows;
using System.Windows.Controls;

namespace Klinik.Menu
{
    /// <summary>
    /// The home menu: one button for each screen. Every screen's Hjem or Tilbage comes back here.
    /// </summary>
    public partial class Default : UserControl
    {
        /// <summary>
        /// MainWindow's constructor sets Switcher.pageSwitcher before it builds this screen, so
        /// every handler here can rely on that window being set.
        /// </summary>
        public Default()
        {
            InitializeComponent();
        }

        private void btnCalendar_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Calendar());
        }

        private void btnCreateAppointment_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new CreateAppointment());
        }

        private void btnJournalSearch_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new JournalSearch());
        }

        private void btnRedList_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new RedList());
        }

        private void btnRecept_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Recept());
        }

        private void btnSms_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new SmsControl());
        }

        private void btnArchive_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Archive());
        }

        private void btnAdmin_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new AdminPage());
        }
    }
}
