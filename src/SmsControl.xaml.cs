/*
 * Shows the newest received and sent SMS messages in two lists and opens a detail popup for a
 * clicked message. It also edits the SMS settings record: the vaccination text, the appointment
 * text and the two auto-send flags. A mass SMS is prepared in steps: a warning popup, then a text
 * popup, then a BackgroundWorker kept in staticData. That worker walks all customers and inserts
 * one tblMassSms row per distinct valid number, reporting progress back to the control. Because
 * the worker lives in staticData, it outlives this screen, so a new SmsControl either re-attaches
 * its handlers to a running worker or builds a fresh one. The worker passes its result collections
 * and customer total to the completion handler through staticData.
 */
using Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

namespace Klinik.Menu
{
    /// <summary>
    /// Interaction logic for SmsControl.xaml
    /// </summary>
    public partial class SmsControl : UserControl
    {
        /// <summary>
        /// Holds the last mass SMS text from the text popup, with line breaks turned into single
        /// line feeds.
        /// </summary>
        string text = "";
        /// <summary>
        /// Holds the customer id of the message shown in the detail popup; 0 means none is shown,
        /// and btn_MoveToCostumer_Click then does nothing.
        /// </summary>
        private int customerid;
        public SmsControl()
        {
            InitializeComponent();
            //hvis backgroundworkeren ikke eksistere endnu laves den her
            if(staticData.MassSmsPrepWorker == null || !staticData.MassSmsPrepWorker.IsBusy)
            {
                // A worker that exists but is idle is replaced as well, so the new worker carries
                // only this control's handlers.
                staticData.MassSmsPrepWorker = new BackgroundWorker();
                staticData.MassSmsPrepWorker.ProgressChanged += Worker_ProgressChanged;
                // ReportProgress in Worker_DoWork would throw without this flag.
                staticData.MassSmsPrepWorker.WorkerReportsProgress = true;
                staticData.MassSmsPrepWorker.DoWork += Worker_DoWork;
                staticData.MassSmsPrepWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            }
            //hvis backgroundworkeren allerede eksistere, og den kører stadig, åbnes popupen igen, og knapperne deaktiveres
            else if(staticData.MassSmsPrepWorker.IsBusy)
            {
                PopupMassSmsPrep.IsOpen = true;
                PopupMassSmsPrep.StaysOpen = true;
                // DoWork is not attached again, because the running worker keeps the handler it
                // started with; only the progress and completion handlers move to this screen.
                staticData.MassSmsPrepWorker.ProgressChanged += Worker_ProgressChanged;
                staticData.MassSmsPrepWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                // These buttons stay off until Worker_RunWorkerCompleted turns them back on.
                btn_OK.IsEnabled = false;
                btn_MultiSms.IsEnabled = false;
                btn_Vactext.IsEnabled = false;
                btn_Appointmenttext.IsEnabled = false;
            }
            // The shared worker keeps no hold on a screen that is gone: its progress and completion
            // handlers are taken off again, and the next SmsControl adds its own.
            Unloaded += delegate
            {
                staticData.MassSmsPrepWorker.ProgressChanged -= Worker_ProgressChanged;
                staticData.MassSmsPrepWorker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
            };
            //sms grids populeres
            Thread thread = new Thread(delegate () { FillMessageGrids(); });
            thread.Start();
            
            
        }
        //kaldes når backgroundworkeren er færdig, resultatet vises og knapperne aktiveres igen.
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Duplicates are derived rather than counted. Every customer is either invalid, a
            // first-seen number, or a repeat. Example: 100 customers, 90 unique numbers and 4
            // invalid gives 100 - 90 - 4 = 6 duplicates.
            // A run that failed shows its error, not a summary of the part it got through.
            if (e.Error != null)
            {
                progressBartext.Text = "Fejl: " + e.Error.Message;
            }
            else
            {
                progressBartext.Text = "Done\n" +
                    "Kunne ikke sende til " + staticData.ErrorCustomers.Count + " kunder da disse ikke har et gyldigt mobilnummer\n Der var " +
                    (staticData.MassSmsCount - staticData.PhoneList.Count - staticData.ErrorCustomers.Count) + " duplikater af mobil numre";
            }
            // The duplicate list is emptied once the summary is shown, while PhoneList and
            // ErrorCustomers keep their contents until the next run starts.
            staticData.DuplicatePhoneNumbers = new List<string>();
            // The buttons come back on whether the run succeeded or failed.
            btn_OK.IsEnabled = true;
            btn_MultiSms.IsEnabled = true;
            btn_Vactext.IsEnabled = true;
            btn_Appointmenttext.IsEnabled = true;
        }
        //backgroundworkeren henter alle customers
        //et queue af duplikerede mobil numre laves
        //et queue af ugyldige mobil numre laves
        //derefter smses customers tilføjes til databasen i tblMassSms
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each run gets fresh collections, so numbers and errors from an earlier run don't
            // enter this run's counts or the completion summary.
            staticData.DuplicatePhoneNumbers = new List<string>();
            staticData.PhoneList = new HashSet<string>();
            staticData.ErrorCustomers = new List<tblCustomer>();
            customer_factory cf = new customer_factory();
            massSmsFactory smsFac = new massSmsFactory();
            // One item is refilled for every customer before Insert; the message, time and sent
            // flag are set once for the whole run, so every row shares one timestamp.
            tblMassSms massSmsItem = new tblMassSms();
            // The text comes as the run's argument, so a worker whose DoWork belongs to an earlier
            // screen still sends the text of the screen that started this run.
            massSmsItem.fldMessage = (string)e.Argument;
            massSmsItem.fldDateTime = DateTime.Now;
            massSmsItem.fldSent = false;
            int smsCount = 0;
            int errorCount = 0;
            int duplicateCount = 0;
            List<tblCustomer> customers = cf.GetAll();
            // The total is stored for the completion handler, which derives the duplicate count
            // from it.
            staticData.MassSmsCount = customers.Count;
            foreach(tblCustomer customer in customers)
            {
                massSmsItem.fldCustomerId = customer.fldId;
                massSmsItem.fldPhone = customer.fldPhone;
                // Only the first of several numbers is used: "12345678;87654321" becomes
                // "12345678".
                if (massSmsItem.fldPhone.Contains(';'))
                    massSmsItem.fldPhone = massSmsItem.fldPhone.Split(';')[0];
                // A number counts as valid when it is 8 characters after trimming. The trimmed
                // value is what gets stored and compared for duplicates.
                massSmsItem.fldPhone = massSmsItem.fldPhone.Trim();
                if (massSmsItem.fldPhone.Length == 8)
                {
                    // HashSet.Add returns false for a number already seen, so only the first
                    // customer with a given number gets a row, and later ones count as duplicates.
                    if (staticData.PhoneList.Add(massSmsItem.fldPhone))
                    {
                        smsFac.Insert(massSmsItem);
                        smsCount++;
                    }
                    else
                    {
                        staticData.DuplicatePhoneNumbers.Add(massSmsItem.fldPhone);
                        duplicateCount++;
                    }
                }
                else
                {
                    // Customers whose number isn't 8 characters long are kept whole, so their
                    // count can be shown in the summary.
                    staticData.ErrorCustomers.Add(customer);
                    errorCount++;
                }

                // Gives the percentage of customers handled so far, truncated: 37 of 200 gives
                // 0.185 * 100 = 18. With no customers the loop never runs, so there is no division
                // by zero. ProgressChanged is raised on the thread that started the run, here the
                // UI thread, where Worker_ProgressChanged updates the bar.
                staticData.MassSmsPrepWorker.ReportProgress((int)((((float)(smsCount + errorCount + duplicateCount) / customers.Count)) * 100));
            }
        }
        //her opdateres progress baren med word.progress
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            txtmassSmsProgress.Value = e.ProgressPercentage;
            // This text is overwritten by the summary when the run completes.
            progressBartext.Text = e.ProgressPercentage + "%";
        }
        //her populeres grids på sms kontrollen med data fra sms tabellens factory.
        private void FillMessageGrids()
        {
            smsBeskedFactory smsbeskedFac = new smsBeskedFactory();
            // ItemsSource must be set on the UI thread, and because the whole lambda is invoked
            // there, the factory query inside it runs on the UI thread too.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(
                () =>
                {
                    SmsReceived.ItemsSource = smsbeskedFac.GetNewestReceivedMessages(24);
                }));
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(
                () =>
                {
                    SmsSendt.ItemsSource = smsbeskedFac.GetNewestSentMessages(24);
                }));
        }
        
        //Eventhandler til knapper og grids på sms kontrollen.
        private void btn_MultiSms_Click(object sender, RoutedEventArgs e)
        {
            // Mass SMS takes three steps: this warning, then btn_OKWarning_Click opens the text
            // popup, then btn_SendMassSmstext_Click starts the worker.
            PopupWarning.IsOpen = true;
        }

        private void btn_Home_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Default());
        }

        private void SmsReceived_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click can land without a selection, so a null item is skipped.
            tblSMSBeskedReturn selectedItem = (tblSMSBeskedReturn)((ListView)sender).SelectedItem;
            if(selectedItem!=null)
            {
                PopupSms.IsOpen = true;
                txtSmsname.Text = selectedItem.fldCustomerName;
                txtSmsdate.Text = selectedItem.fldDate;
                txtSmsnumber.Text = selectedItem.fldtlf;
                txtSmsText.Text = selectedItem.fldBesked;
                // The id is remembered for btn_MoveToCostumer_Click.
                customerid = selectedItem.fldCustomerid;
            }
        }

        private void SmsSendt_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Sent messages use their own item type but fill the same detail popup.
            tblSMSBeskedSentReturn selectedItem = (tblSMSBeskedSentReturn)((ListView)sender).SelectedItem;
            if (selectedItem != null)
            {
                PopupSms.IsOpen = true;
                txtSmsname.Text = selectedItem.fldCustomerName;
                txtSmsdate.Text = selectedItem.fldDate;
                txtSmsnumber.Text = selectedItem.fldtlf;
                txtSmsText.Text = selectedItem.fldBesked;
                customerid = selectedItem.fldCustomerid;
            }
        }

        private void btn_Vactext_Click(object sender, RoutedEventArgs e)
        {
            PopupVactext.IsOpen = true;
            // Every settings popup reads and writes the settings record fetched with key 1.
            Repo<tblSmsSettings> fac = new Repo<tblSmsSettings>();
            txtVactext.Text = fac.Get(1).fldVaccinationText;
        }

        private void btn_Appointmenttext_Click(object sender, RoutedEventArgs e)
        {
            PopupAppointmenttext.IsOpen = true;
            Repo<tblSmsSettings> fac = new Repo<tblSmsSettings>();
            txtAppointmenttext.Text = fac.Get(1).fldSmsText;
        }

        private void btn_Savevactext_Click(object sender, RoutedEventArgs e)
        {
            Repo<tblSmsSettings> fac = new Repo<tblSmsSettings>();
            // The record is fetched again instead of reusing the one shown when the popup opened,
            // so only this field changes from the currently stored values.
            tblSmsSettings smsSetting = fac.Get(1);
            // Line breaks typed in the text box are stored as single line feeds, the same as the
            // mass SMS text.
            smsSetting.fldVaccinationText = txtVactext.Text.Replace(Environment.NewLine, "\n");
            fac.Update(smsSetting);
            PopupVactext.IsOpen = false;
        }

        private void Btn_Closevactext_Click(object sender, RoutedEventArgs e)
        {
            PopupVactext.IsOpen = false;
        }

        private void btn_SaveAppointmenttext_Click(object sender, RoutedEventArgs e)
        {
            Repo<tblSmsSettings> fac = new Repo<tblSmsSettings>();
            tblSmsSettings smsSetting = fac.Get(1);
            smsSetting.fldSmsText = txtAppointmenttext.Text.Replace(Environment.NewLine, "\n");
            fac.Update(smsSetting);
            PopupAppointmenttext.IsOpen = false;
        }

        private void Btn_CloseAppointmenttext_Click(object sender, RoutedEventArgs e)
        {
            PopupAppointmenttext.IsOpen = false;
        }
        private void Btn_CloseMassSmstext_Click(object sender, RoutedEventArgs e)
        {
            PopupMassSms.IsOpen = false;
        }

        private void btn_SendMassSmstext_Click(object sender, RoutedEventArgs e)
        {
            text = txtMassSmstext.Text.Replace(Environment.NewLine, "\n");

            //backgroundworkeren startes og alle popups opdateres
            staticData.MassSmsPrepWorker.RunWorkerAsync(text);
            PopupMassSmsPrep.IsOpen = true;
            PopupMassSms.IsOpen = false;
            // StaysOpen keeps the progress popup from closing on a click outside it; btn_OK closes
            // it.
            PopupMassSmsPrep.StaysOpen = true;
            btn_OK.IsEnabled = false;
            // No second run can start while this one is busy.
            btn_MultiSms.IsEnabled = false;
        }

        private void Wrapper_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void btn_OKWarning_Click(object sender, RoutedEventArgs e)
        {
            PopupWarning.IsOpen = false;
            PopupMassSms.IsOpen = true;
        }

        private void Btn_LukWarning_Click(object sender, RoutedEventArgs e)
        {
            PopupWarning.IsOpen = false;
        }

        private void btn_MoveToCostumer_Click(object sender, RoutedEventArgs e)
        {
            // customerid is above 0 only while a message chosen from a grid is shown, because
            // Btn_CloseSms_Click resets it.
            if(customerid > 0)
            {
                // The id reaches the next screen through staticData.Id rather than through the
                // constructor.
                staticData.Id = customerid;
                Switcher.Switch(new CustomerInfo());
            }
        }

        private void Btn_CloseSms_Click(object sender, RoutedEventArgs e)
        {
            customerid = 0;
            PopupSms.IsOpen = false;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // This only closes the popup; during a run the button stays off until the worker
            // completes.
            PopupMassSmsPrep.IsOpen = false;
        }

        private void btn_autoSmsControl_Click(object sender, RoutedEventArgs e)
        {
            Repo<tblSmsSettings> _settingRepo = new Repo<tblSmsSettings>();
            tblSmsSettings settings = _settingRepo.Get(1);
            // The dialog opens showing the stored auto-send flags.
            autoaftalesms.IsChecked = settings.fldAutoSendReminders;
            autovaccsms.IsChecked = settings.fldAutoSendVaccination;
            PopupAutoSmsSend.IsOpen = true;
        }

        private void btnSmsAutoGem_Click(object sender, RoutedEventArgs e)
        {
            Repo<tblSmsSettings> _settingRepo = new Repo<tblSmsSettings>();
            // The record is read again, so the Update writes both flags onto the currently stored
            // values.
            tblSmsSettings settings = _settingRepo.Get(1);
            settings.fldAutoSendVaccination = (bool)autovaccsms.IsChecked;
            settings.fldAutoSendReminders = (bool)autoaftalesms.IsChecked;
            _settingRepo.Update(settings);
            PopupAutoSmsSend.IsOpen = false;
        }

        private void btnSmsAutoCancel_Click(object sender, RoutedEventArgs e)
        {
            PopupAutoSmsSend.IsOpen = false;
        }
    }
}
