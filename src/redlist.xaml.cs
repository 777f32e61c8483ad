/*
 * Lists unpaid invoices fourteen per page, sortable by header click, and records payments against
 * them. FillRedList rebuilds the rows from Faktura_Factory using the current `page`, `sort` and
 * `sortAsc`. For each row it looks up the customer's phone and the payment name. Choosing the
 * second entry in a row's combo loads that invoice into `faktura` and opens the payment popup. Its
 * OK handler then inserts a payment record, lowers the invoice's remaining amount and reloads the
 * list. Clicking a row opens the invoice file from the Dropbox folder.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Repository;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;

namespace Klinik.Menu
{
    public partial class RedList : UserControl
    {
        /// <summary>
        /// Exposed as properties because lstTest's DataContext is this control.
        /// </summary>
        public Collection<string> Sources { get { return sources; } }
        public Collection<string> Sources2 { get { return sources2; } }

        private Collection<string> sources = new Collection<string>();
        private Collection<string> sources2 = new Collection<string>();

        /// <summary>
        /// One-based page number, unlike the zero-based paging in the journal search.
        /// </summary>
        private int page = 1;
        /// <summary>
        /// Invoice chosen through a row's combo, held between opening the payment popup and its OK
        /// click.
        /// </summary>
        private Repository.tblFaktura faktura;

        private int lastpage;

        /// <summary>
        /// Sort column code: 0 FakturaNr, 1 Navn, 2 Dato, 3 Pris. It starts as 0 with `sortAsc`
        /// false.
        /// </summary>
        private int sort;
        private bool sortAsc;
        
        public RedList()
        {
            InitializeComponent();
            lstTest.DataContext = this;

            Repo<tblPayment> pay = new Repo<tblPayment>();
            // Every payment type except "Ikke Betalt" goes into Sources2, which feeds the popup's
            // payment choice.
            foreach (var pa in pay.GetAll())
            {
                if (pa.fldPayment != "Ikke Betalt")
                {
                    sources2.Add(pa.fldPayment);
                }
            }

            // Sources ends up as "Ikke Betalt" at index 0 and "Delbetaling" at index 1; the row
            // combo handler reacts only to index 1.
            sources.Add("Ikke Betalt");
            cmbBetalinger.SelectedIndex = 0;
            cmbBetalinger.ItemsSource = Sources2;
            sources.Add("Delbetaling");

            FillRedList(this.page);
        }

        private void FillRedList(int page)
        {
            lstTest.Items.Clear();
            Faktura_Factory ff = new Faktura_Factory();
            int c = ff.GetCount();
            // Page count rounded up: 30 invoices give 30 / 14 = 2, remainder 2, so 3 pages.
            lastpage = c / 14;
            if (c % 14 > 0)
            {
                lastpage++;
            }
            lblPage.Content = "Side: " + page + "/" + lastpage;
            Repo<tblCustomer> cr = new Repo<tblCustomer>();
            Repo<tblPayment> paymentRepo = new Repo<tblPayment>();
            // The factory receives the page number, the page size of 14 and the current sort
            // settings.
            foreach (tblFakturaReturn tblF in ff.GetAllUnpaidFakturasWithPaging(page, 14, sort, sortAsc))
            {
                FacturaList fl = new FacturaList();
                // A customer id above zero ties the invoice to a customer. Otherwise the row is
                // labelled as a simple invoice with no phone.
                if (tblF.tblCustomerfldId > 0)
                {
                    fl.RedListName = tblF.fldName;

                    tblCustomer tblC = cr.Get(tblF.tblCustomerfldId);

                    if (tblC.fldPhone != null)
                    {
                        // The phone field can hold several numbers separated by ';'; only the
                        // first is shown. A null phone leaves RedListTlf unset.
                        fl.RedListTlf = tblC.fldPhone.Split(';')[0];
                    } 
                }
                else
                {
                    fl.RedListName = "Simpel faktura";
                    fl.RedListTlf = "N/A";
                }

                fl.RedListDate = tblF.fldDate;
                fl.RedListFacturaNumber = tblF.fldFakturanr;
                fl.RedListPrice = tblF.fldPrice.ToString() + " kr.";
                fl.RedListMissing = tblF.fldRestBetaling.ToString() + " kr.";
                // Payment name is fetched per row, so each row costs one payment lookup, plus a
                // customer lookup when one is linked.
                fl.DropDown = paymentRepo.Get(tblF.tblPaymentfldId).fldPayment;
                
                fl.Id = tblF.fldId;
                lstTest.Items.Add(fl);
            }
        }

        private void btnBack(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Default());
        }
        private void Wrapper_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Wrapper.Focus();
        }

        #region lstViewFaktura SelectionChange
        private void MyTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 is "Delbetaling". The combo's DataContext is its row, so that row is
            // selected, its invoice loaded into `faktura` and the remaining amount prefilled
            // before the popup opens.
            if (((ComboBox)sender).SelectedIndex == 1)
            {
                lstTest.SelectedItem = ((ComboBox)sender).DataContext;
                Repo<tblFaktura> f = new Repo<tblFaktura>();
                faktura = f.Get(((FacturaList)lstTest.SelectedItem).Id);
                txtIndbetaling.Text = faktura.fldRestBetaling.ToString();
                IndbetalingsPopup.IsOpen = true;
            }
        }

        private void RedListPopupYes_Click(object sender, RoutedEventArgs e)
        {
            // Saves the held invoice as it stands, reloads the list and closes MyPopUp.
            Repo<tblFaktura> repo = new Repo<tblFaktura>();
            repo.Update(faktura);
            FillRedList(page);
            MyPopUp.IsOpen = false;
        }

        private void RedListPopupNo_Click(object sender, RoutedEventArgs e)
        {
            // Drops the held invoice without saving, then reloads the list and closes MyPopUp.
            faktura = null;
            FillRedList(page);
            MyPopUp.IsOpen = false;
        }
        #endregion

        private void lstViewFaktura_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FacturaList fl = (FacturaList)((ListView)sender).SelectedItem;
            if (fl != null)
            {
                Repo<tblFaktura> f = new Repo<tblFaktura>();
                tblFaktura faktura = f.Get(fl.Id);

                // Invoice files live under ZALVEZO\Faktura in the Dropbox folder. If the file is
                // not found, nothing opens.
                string dropbox = GetDropBoxPath() + @"\ZALVEZO\Faktura\" + faktura.fldFile;
                // The file is started through Process.
                if (File.Exists(dropbox))
                {
                    Process p = new Process();
                    p.StartInfo.FileName = dropbox;
                    p.Start();
                }
            }
        }
        /// <summary>
        /// Finds the Dropbox folder by reading host.db from roaming app data, or else from local
        /// app data. The second line holds the folder path in Base64, decoded as UTF-8. Returns
        /// null when neither file exists.
        /// </summary>
        private string GetDropBoxPath()
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string dbPath = Path.Combine(appDataPath, "Dropbox\\host.db");

            if (!File.Exists(dbPath))
            {
                dbPath = Path.Combine(localAppDataPath, "Dropbox\\host.db");
            }

            if (!File.Exists(dbPath))
            {
                return null;
            }

            string encodedPath = File.ReadAllLines(dbPath)[1];
            byte[] resultPath = Convert.FromBase64String(encodedPath);
            return System.Text.Encoding.UTF8.GetString(resultPath);
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // Pages stay within 1 to `lastpage`.
            if (page > 1)
            {
                page--;
                FillRedList(page);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (page < lastpage)
            {
                page++;
                FillRedList(page);
            }
        }

        private void lstTest_Click(object sender, RoutedEventArgs e)
        {
            // Header clicks bubble up to the list; any other source gives null and is ignored.
            GridViewColumnHeader column = (e.OriginalSource as GridViewColumnHeader);

            // The padding header right of the last column has no content and sorts nothing.
            if (column != null && column.Content != null)
            {
                // Clicking the current sort column flips the direction. A new column starts
                // ascending for Navn and descending for the others. The page number is kept.
                if (column.Content.ToString() == "Navn")
                {
                    if (sort == 1)
                    {
                        sortAsc = !sortAsc;
                    }
                    else
                    {
                        sort = 1;
                        sortAsc = true;
                    }
                }
                else if (column.Content.ToString() == "Dato")
                {
                    if (sort == 2)
                    {
                        sortAsc = !sortAsc;
                    }
                    else
                    {
                        sort = 2;
                        sortAsc = false;
                    }
                }
                else if (column.Content.ToString() == "FakturaNr")
                {
                    if (sort == 0)
                    {
                        sortAsc = !sortAsc;
                    }
                    else
                    {
                        sort = 0;
                        sortAsc = false;
                    }
                }
                else if (column.Content.ToString() == "Pris")
                {
                    if (sort == 3)
                    {
                        sortAsc = !sortAsc;
                    }
                    else
                    {
                        sort = 3;
                        sortAsc = false;
                    }
                }
                
                this.FillRedList(page);
            }
        }

        #region Popup
        private void btnBetalingPopupOK_Click(object sender, RoutedEventArgs e)
        {
            // The amount is read in the current culture. Text that is not a number leaves the
            // popup open, so the amount can be put right.
            decimal beloeb;
            if (!decimal.TryParse(txtIndbetaling.Text, out beloeb))
            {
                return;
            }
            Repo<tblBetaling> betRepo = new Repo<tblBetaling>();

            tblBetaling bet = new tblBetaling();

            // The held `faktura` must have been loaded by the row combo handler before OK is
            // clicked.
            bet.tblFakturaid = faktura.fldId;
            bet.fldBeloeb = beloeb;
            bet.fldDate = DateTime.Now;
            // The payment type is stored as the combo index plus one.
            bet.fldPayment = cmbBetalinger.SelectedIndex + 1;

            // A remaining amount of 500 and a payment of 200 give 300, stored on both the invoice
            // and the payment record.
            bet.fldRestBeloeb = faktura.fldRestBetaling = faktura.fldRestBetaling - beloeb;

            // The payment record is inserted before the invoice's new remaining amount is saved.
            betRepo.Insert(bet);

            Repo<tblFaktura> faktRepo = new Repo<tblFaktura>();
            faktRepo.Update(faktura);
            IndbetalingsPopup.IsOpen = false;
            FillRedList(page);
        }

        private void btnBetalingPopupCancel_Click(object sender, RoutedEventArgs e)
        {
            // Reloading rebuilds every row from stored data, so the row combo goes back to the
            // invoice's saved payment name.
            IndbetalingsPopup.IsOpen = false;
            FillRedList(page);
        }
        #endregion  
    }

    //Listbox klasse med RådListe felterne.
    public class FacturaList
    {
        public string RedListName { get; set; }
        public string RedListTlf { get; set; }
        /// <summary>
        /// All display values are strings; price and missing amount carry a " kr." suffix.
        /// </summary>
        public string RedListDate { get; set; }
        public string RedListFacturaNumber { get; set; }
        public string RedListPrice { get; set; }
        public string RedListMissing { get; set; }
        public string DropDown { get; set; }
        /// <summary>
        /// Invoice fldId, used to load the tblFaktura behind a row.
        /// </summary>
        public int Id { get; set; }
    }
}
