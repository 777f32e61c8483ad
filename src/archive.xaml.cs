/*
 * Archive screen for searching customers and changing a stored password. Each change to the search
 * text starts a background thread that pages through matching customers and adds one row per
 * customer to the result list through the UI dispatcher. The threads share
 * staticData.SearchThread, which marks the newest search. Clicking a row stores its customer id in
 * staticData.Id before switching to the customer info screen, which depends on that order. The
 * password popup checks the old password against a SHA-256 hash kept in settings record 2 and
 * writes a new hash only when every check passes.
 */
using System;
using System.Threading;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Repository;

namespace Klinik.Menu
{
    /// <summary>
    /// Interaction logic for archive.xaml
    /// </summary>
 
    public partial class Archive : UserControl
    {
        /// <summary>
        /// Appended to every password before hashing, so stored hashes only match when this value
        /// is unchanged.
        /// </summary>
        const String _pepper = "PEPPER_PLACEHOLDER";

        public Archive()
        {
            InitializeComponent();
        }

        private void btn_Home_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Menu.Default());
        }

        private void btnSearch_Click(object sender, TextChangedEventArgs e)
        {
            // Aborts a search that is still running before the next one starts.
            if (staticData.SearchThread != null) if (staticData.SearchThread.IsAlive) staticData.SearchThread.Abort();

            staticData.SearchThread = new Thread(() =>
            {
                Search();
            });

            staticData.SearchThread.Start();
        }

        private void Search()
        {
            String sok = "";
            // Only the newest search may change the list: rows of a search that a newer one has
            // replaced in staticData.SearchThread are dropped on the UI thread.
            Thread search = Thread.CurrentThread;
            // Search runs off the UI thread, so the text box is read through the dispatcher.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(() =>
            {
                sok = SearchTxt.Text;
            }));

            // Empty text leaves the list as it is.
            if (sok != "")
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(() =>
                {
                    if (staticData.SearchThread == search)
                        SearchResult.Items.Clear();
                }));

                customer_factory repo = new customer_factory();

                // Page size is 10 and pages are counted from 1, so the loop runs up to and
                // including maxnum.
                var maxnum = repo.SeachCustomers2PageCount(sok, 10, true);
                for (int i = 1; i <= maxnum; i++)
                {
                    var result = repo.SearchCustomers2(sok, i, 10, true);

                    foreach (var item in result)
                    {

                        AdminPage.Datatmp sdata = new AdminPage.Datatmp();
                        sdata.fldId = item.fldId;
                        sdata.Name = item.fldName;
                        // Only the part before the first semicolon is shown.
                        sdata.Address = item.fldAddress.Split(';')[0];

                        if (item.fldPhone != null)
                        {
                            var tlf = item.fldPhone.Split(';');

                            // At most two numbers are joined, so "111;222;333" shows as "111 /
                            // 222".
                            for (int i1 = 0; (i1 < 2) && (i1 < tlf.Length); i1++)
                            {
                                if (sdata.Tlf != null && sdata.Tlf != "")
                                    sdata.Tlf += " / ";
                                sdata.Tlf += tlf[i1];
                            }
                        }


                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(() =>
                        {
                            if (staticData.SearchThread == search)
                                SearchResult.Items.Add(sdata);
                        }));

                    }
                }

            }

        }

        private void SearchResult_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (SearchResult.SelectedIndex >= 0)
            {
                // Set before switching so the customer info screen can read the id.
                staticData.Id = ((AdminPage.Datatmp)SearchResult.SelectedValue).fldId;
                Switcher.Switch(new Menu.CustomerInfo());
            }
        }


        private void btn_ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = true;
            txtOldPassword.Password = "";
            txtPassword1.Text = "";
            txtPassword2.Text = "";
        }

        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            Repo<tblSettings> repo = new Repo<tblSettings>();

            var ep = repo.Get(2);

            // The password changes only if the new one is non-empty, both entries match, and the
            // old one hashes to the stored value.
            if (txtPassword1.Text.Length > 0 && txtPassword1.Text == txtPassword2.Text &&
                CalculateHashedPassword(txtOldPassword.Password) == ep.fldArkivPwd)
            {
                ep.fldArkivPwd = CalculateHashedPassword(txtPassword1.Text);
                repo.Update(ep);
            }

            // Closes in every case, including when the change was refused.
            Popup.IsOpen = false;
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = false;
        }

        private static String CalculateHashedPassword(String clearpwd)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                // Hashes the UTF-16 bytes, so the 32-byte digest becomes a 44-character Base64
                // string.
                return Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Unicode.GetBytes(clearpwd + _pepper)));
            }
        }
    }
}
