/*
 * Edits the mail settings kept in the settings row with id 2. The constructor copies that row's
 * address, password, SMTP server and port into text boxes. The save handler loads the row again,
 * writes the box contents back and updates it. The other two handlers leave the screen by
 * switching to another view.
 */
using System.Windows;
using System.Windows.Controls;
using Repository;
namespace Klinik.Menu
{
    /// <summary>
    /// Interaction logic for DeepAdmin.xaml
    /// </summary>
    public partial class DeepAdmin : UserControl
    {
        public DeepAdmin()
        {
            InitializeComponent();
            Repo<tblSettings> _rtbSetting = new Repo<tblSettings>();
            tblSettings _tSetting = _rtbSetting.Get(2);
            txtMail.Text = _tSetting.fldEmailAdresse;
            txtPass.Text = _tSetting.fldEmailPassword;
            txtPort.Text = _tSetting.fldSmtpPort;
            txtServer.Text = _tSetting.fldSmtp;

        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Default());
        }

        private void btnback_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new AdminPage());
        }

        private void btnGem_Click(object sender, RoutedEventArgs e)
        {
            Repo<tblSettings> _rtbSetting = new Repo<tblSettings>();
            tblSettings _tSetting = _rtbSetting.Get(2);
            _tSetting.fldEmailAdresse = txtMail.Text;
            _tSetting.fldEmailPassword = txtPass.Text;
            _tSetting.fldSmtp = txtServer.Text;
            _tSetting.fldSmtpPort = txtPort.Text;
            // Sets the key to 2 before updating, so the update targets the same row the
            // constructor read.
            _tSetting.fldId = 2;
            _rtbSetting.Update(_tSetting);
        }
    }
}
