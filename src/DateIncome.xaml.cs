/*
 * Shows the invoices of one day, month or year with their totals, and exports invoices to Excel
 * workbooks. The constructor picks the period from staticData.IncomeType and IncomeDate, opens a
 * loading popup and starts a thread that runs FillIncomeList. FillIncomeList pages through
 * Faktura_Factory results, adds a row per invoice to lstTest and writes the VAT, income and
 * outstanding totals, sending every control change through the application Dispatcher. The export
 * methods run on staticData.ExcelThread: each starts Excel, creates a workbook, has ExportToExcel
 * fill one sheet per period, then shows Excel and closes the export popup. The checkbox handler
 * saves a row's fldChecked flag and reloads the list.
 */
using Microsoft.Office.Interop.Excel;
using Repository;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Klinik.Menu
{
    /// <summary>
    /// Interaction logic for DateIncome.xaml
    /// </summary>
    public partial class DateIncome : UserControl
    {
        /// <summary>
        /// Running totals of the last fill. indkomst sums fldPrice and moms sums fldPrice / 5, both
        /// over rows of type "Faktura" only; betaling is indkomst minus everything paid in.
        /// FillIncomeList resets them to zero each time.
        /// </summary>
        decimal indkomst;
        decimal moms;
        decimal betaling;
        /// <summary>
        /// Worker thread the constructor starts for the first fill of the list.
        /// </summary>
        Thread dataThread;

        public DateIncome()
        {
            this.InitializeComponent();
            // The loading popup opens before the worker starts, and FillIncomeList closes it as
            // its last step.
            this.popupdata.IsOpen = true;

            if (staticData.IncomeType == 1)
            {
                this.txtDato.Text = staticData.IncomeDate.Year.ToString();
            }
            else if (staticData.IncomeType == 2)
            {
                // The year 2015 only serves to build a valid date. Formatting it with "MMMM" in
                // da-DK yields the Danish name of IncomeDate's month, so month 3 gives "marts"
                // followed by the year.
                this.txtDato.Text = new DateTime(2015, staticData.IncomeDate.Month, 1).ToString("MMMM", CultureInfo.CreateSpecificCulture("da-DK")) +" " + staticData.IncomeDate.Year;
            }
            else
            {
                // Any IncomeType other than 1 or 2 shows a single day.
                this.txtDato.Text = staticData.IncomeDate.ToShortDateString();
            }
            
            // The fill runs off the UI thread so that paging through the invoices does not block
            // the screen; it reaches the controls only through Dispatcher.Invoke.
            dataThread = new Thread(() =>
            {
                FillIncomeList(staticData.IncomeType);

            });
            dataThread.Start();
            
        }

        /// <summary>
        /// Loads every page of invoices for IncomeDate's year (type 1), month (type 2) or day (any
        /// other type) into lstTest and then writes the three totals. It works from a worker thread
        /// or from the UI thread, because every control access goes through Dispatcher.Invoke with
        /// priority Send.
        /// </summary>
        private void FillIncomeList(int type)
        {

            Faktura_Factory ff = new Faktura_Factory();
            // Sum of fldIndbetalt over all rows, whatever their type; it is used only to derive
            // betaling.
            decimal indbetalt = 0;
            moms = 0;
            indkomst = 0;
            betaling = 0;

            var i = 1;
            // Rows per page requested from Faktura_Factory. The same size goes to GetPageCount and
            // to each GetFakturasWithPaging call so that the page count matches the pages fetched.
            var size = 20; //Default -------------------------------------
            var pageCount = 1;
            List<tblFakturaReturn> fakturaList;
            // The rows of an earlier fill are removed first, so a reload does not repeat them.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                this.lstTest.Items.Clear();
            }));
            // The period kind picked here must match the one used in the loop below, or pages
            // would be counted for one period and fetched for another.
            if(type == 1)
            {
                pageCount = ff.GetPageCount(staticData.IncomeDate, Faktura_Factory.FakturaGetType.ByYear, size);
            }
            else if(type == 2)
            {
                pageCount = ff.GetPageCount(staticData.IncomeDate, Faktura_Factory.FakturaGetType.ByMonth, size);
            }
            else
            {
                pageCount = ff.GetPageCount(staticData.IncomeDate, Faktura_Factory.FakturaGetType.ByDay, size);
            }
            // Pages are numbered from 1 through pageCount inclusive. With a page count of 0, no
            // rows are added and all totals stay 0.
            while (i <= pageCount)
            {
                if (type == 1)
                {
                    fakturaList = ff.GetFakturasWithPaging(staticData.IncomeDate, i, size, Faktura_Factory.FakturaGetType.ByYear);
                }
                else if (type == 2)
                {
                    fakturaList = ff.GetFakturasWithPaging(staticData.IncomeDate, i, size, Faktura_Factory.FakturaGetType.ByMonth);
                }
                else
                {
                    fakturaList = ff.GetFakturasWithPaging(staticData.IncomeDate, i, size, Faktura_Factory.FakturaGetType.ByDay);
                }

                foreach (var faktura in fakturaList)
                {
                    IncomeData data = new IncomeData();

                    data.fldId = faktura.fldId;
                    data.Payment = faktura.fldPayment;
                    // The VAT shown per row is a fifth of the price, so a price of 125 gives "25".
                    data.WET = (faktura.fldPrice / 5).ToString();
                    // Only rows whose type is exactly "Faktura" count towards the VAT and income
                    // totals. Every row still adds its paid-in amount to indbetalt.
                    if (faktura.fakturaType == "Faktura")
                    {
                        moms += faktura.fldPrice / 5;
                        indkomst += faktura.fldPrice;
                    }
                    indbetalt += faktura.fldIndbetalt;
                    data.Price = faktura.fldPrice.ToString();
                    data.FacturaNumber = faktura.fldFakturanr;
                    data.Date = faktura.fldDate;
                    data.Tlf = faktura.fldPhone;
                    // The brush is created inside Dispatcher.Invoke so that it belongs to the UI
                    // thread that draws the row. Green marks rows with fldChecked set and red
                    // marks the rest.
                    if (faktura.fldChecked)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
                        {
                            data.BG = new SolidColorBrush(Colors.Green);
                        }));
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
                        {
                            data.BG = new SolidColorBrush(Colors.Red);
                        }));
                    }

                    data.fldChecked = faktura.fldChecked;

                    data.Missing = faktura.fldRestBetaling.ToString();
                    data.Indbetalt = faktura.fldIndbetalt.ToString();
                    data.fakturaType = faktura.fakturaType;

                    // Each row is added as soon as it is built, so the list grows page by page
                    // while the popup is open.
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
                    {
                        this.lstTest.Items.Add(data);
                    }));
                }
                i++;
            }
            // Outstanding amount is the income of "Faktura" rows minus all paid-in amounts, so
            // 1000 of income and 600 paid in gives 400. Payments on other row types can make it
            // negative.
            betaling = indkomst - indbetalt;

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                this.Moms.Text = moms + " kr.";
            }));

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                this.Income.Text = indkomst + " kr.";
            }));

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                this.MissingIncome.Text = betaling + " kr.";
            }));
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                // The popup closes only after the totals are written.
                this.popupdata.IsOpen = false;
            }));
        }


        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Calendar());
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Default());
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // A new export starts only when no export thread exists or the last one has finished,
            // so this button runs one Excel export at a time.
            if (staticData.ExcelThread == null || !staticData.ExcelThread.IsAlive)
            {
                this.txtEksporterData.Text = "\nEksporter data til excel: \n";
                this.popupexport.IsOpen = true;
                // Month (type 2) and day (type 3) exports start at once. For other types the popup
                // opens with buttonGrid still visible and no thread is started.
                if (staticData.IncomeType == 2)
                {
                    buttonGrid.Visibility = Visibility.Hidden;

                    staticData.ExcelThread = new Thread(() =>
                    {
                        ExportToExcelByMonth();
                    });

                    staticData.ExcelThread.Start();
                    this.txtEksporterData.Text = "\nEksporterer data til excel...\n";
                }
                else if (staticData.IncomeType == 3)
                {
                    buttonGrid.Visibility = Visibility.Hidden;
                    staticData.ExcelThread = new Thread(() =>
                    {

                        ExportToExcelByDate();
                    });
                    staticData.ExcelThread.Start();
                    this.txtEksporterData.Text = "\nEksporterer data til excel...\n";
                }
            }
        }

        /// <summary>
        /// Writes one sheet per week of IncomeDate's year, taking rows from GetFakturasByWeek and
        /// naming each sheet "Uge " plus the week number.
        /// </summary>
        private void ExportToExcelEntireYearByWeek()
        {
            Faktura_Factory ff = new Faktura_Factory();

            // Starts Excel through COM from the class id. The as cast yields null if the created
            // object is not an Excel Application, which ends the export before any workbook is
            // made.
            Microsoft.Office.Interop.Excel.Application excelApp = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"))) as Microsoft.Office.Interop.Excel.Application;

            if (excelApp == null)
            {
                Console.WriteLine("EXCEL could not be started. Check that your office installation and project references are correct.");
                return;
            }

            excelApp.Visible = false;

            // The xlWBATWorksheet template gives a workbook with a single sheet, which the first
            // period fills.
            Microsoft.Office.Interop.Excel.Workbook wb = excelApp.Workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);

            var aWeek = 1;
            // Runs weeks 1 through GetWeeksInYear inclusive, for example 1 to 53 when 31 December
            // falls in week 53.
            while (aWeek < GetWeeksInYear(staticData.IncomeDate.Year) + 1)
            {
                // ExportToExcel always writes to the last sheet, so from the second period on a
                // sheet is appended first. For week 2 the count is 1, so a sheet is added after
                // sheet 1 and becomes the target.
                if (wb.Worksheets.Count < aWeek)
                {
                    wb.Worksheets.Add(After: wb.Worksheets[wb.Worksheets.Count]);
                }
                ExportToExcel(ff.GetFakturasByWeek(aWeek, staticData.IncomeDate.Year), "Uge " + aWeek.ToString(), wb);
                aWeek++;
            }

            // Excel stays hidden while the sheets are filled and is shown once they are done.
            excelApp.Visible = true;

            // This runs on ExcelThread, so the popup is closed through the Dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                this.popupexport.IsOpen = false;
            }));

            return;
        }

        /// <summary>
        /// Follows the same pattern as the week export, with twelve sheets named by Danish month
        /// names.
        /// </summary>
        private void ExportToExcelEntireYearByMonth()
        {
            Faktura_Factory ff = new Faktura_Factory();

            Microsoft.Office.Interop.Excel.Application excelApp = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"))) as Microsoft.Office.Interop.Excel.Application;

            if (excelApp == null)
            {
                Console.WriteLine("EXCEL could not be started. Check that your office installation and project references are correct.");
                return;
            }

            excelApp.Visible = false;

            Microsoft.Office.Interop.Excel.Workbook wb = excelApp.Workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);

            var aMonth = 1;
            while (aMonth < 13)
            {
                if (wb.Worksheets.Count < aMonth)
                {
                    wb.Worksheets.Add(After: wb.Worksheets[wb.Worksheets.Count]);
                }
                // Sheet names come from the month number through the da-DK culture; the year 2015
                // is only there to build a valid date.
                ExportToExcel(ff.GetFakturasByMonthAndYear(aMonth, staticData.IncomeDate.Year), new DateTime(2015, aMonth, 1).ToString("MMMM", CultureInfo.CreateSpecificCulture("Da-dk")), wb);
                aMonth++;
            }
            excelApp.Visible = true;

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                this.popupexport.IsOpen = false;
            }));
        }

        /// <summary>
        /// Exports IncomeDate's month to a single sheet named with the Danish month name.
        /// </summary>
        private void ExportToExcelByMonth()
        {
            Faktura_Factory ff = new Faktura_Factory();

            Microsoft.Office.Interop.Excel.Application excelApp = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"))) as Microsoft.Office.Interop.Excel.Application;

            if (excelApp == null)
            {
                Console.WriteLine("EXCEL could not be started. Check that your office installation and project references are correct.");
                return;
            }

            excelApp.Visible = false;

            Microsoft.Office.Interop.Excel.Workbook wb = excelApp.Workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);

            ExportToExcel(ff.GetFakturasByMonthAndYear(staticData.IncomeDate.Month, staticData.IncomeDate.Year), new DateTime(2015, staticData.IncomeDate.Month, 1).ToString("MMMM", CultureInfo.CreateSpecificCulture("Da-dk")), wb);

            excelApp.Visible = true;

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                this.popupexport.IsOpen = false;
            }));
        }

        /// <summary>
        /// Exports IncomeDate's single day to one sheet named with its short date string.
        /// </summary>
        private void ExportToExcelByDate()
        {
            Faktura_Factory ff = new Faktura_Factory();

            Microsoft.Office.Interop.Excel.Application excelApp = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"))) as Microsoft.Office.Interop.Excel.Application;

            if (excelApp == null)
            {
                Console.WriteLine("EXCEL could not be started. Check that your office installation and project references are correct.");
                return;
            }

            excelApp.Visible = false;

            Microsoft.Office.Interop.Excel.Workbook wb = excelApp.Workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);

            ExportToExcel(ff.SearchFakturaByDate(staticData.IncomeDate, 0), staticData.IncomeDate.ToShortDateString(), wb);

            excelApp.Visible = true;

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                this.popupexport.IsOpen = false;
            }));
        }

        /// <summary>
        /// Exports the whole of IncomeDate's year to one sheet named with the year.
        /// </summary>
        private void ExportToExcelEntireYear()
        {
            Faktura_Factory ff = new Faktura_Factory();

            Microsoft.Office.Interop.Excel.Application excelApp = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"))) as Microsoft.Office.Interop.Excel.Application;

            if (excelApp == null)
            {
                Console.WriteLine("EXCEL could not be started. Check that your office installation and project references are correct.");
                return;
            }

            excelApp.Visible = false;

            Microsoft.Office.Interop.Excel.Workbook wb = excelApp.Workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);

            ExportToExcel(ff.GetFakturasByYear(staticData.IncomeDate.Year), staticData.IncomeDate.Year.ToString(), wb);

            excelApp.Visible = true;

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(delegate
            {
                this.popupexport.IsOpen = false;
            }));

        }

        /// <summary>
        /// Fills the last sheet of wb. It writes a header row in B1:F1, then one row per invoice
        /// from row 2 with date, invoice number, payment method, VAT and price, then a totals row.
        /// Cell values are set through reflection on the COM range.
        /// </summary>
        private void ExportToExcel(List<tblFakturaReturn> fakturaList, string sheetName, Microsoft.Office.Interop.Excel.Workbook wb)
        {
           // Callers append a sheet before each call after the first, so the last sheet is the one
           // still empty.
           Worksheet ws = wb.Worksheets[wb.Worksheets.Count];
            ws.Name = sheetName;

            if (ws == null)
            {
                Console.WriteLine("Worksheet could not be created. Check that your office installation and project references are correct.");
            }
            // i is the next data row. After n invoices it is n + 2, the row where the totals go.
            var i = 2;
            ws.Range["B" + 1, "B" + 1].GetType().InvokeMember("Value", BindingFlags.SetProperty, null, ws.Range["B" + 1, "B" + 1], new object[1] { "Dato" });
            ws.Range["C" + 1, "C" + 1].GetType().InvokeMember("Value", BindingFlags.SetProperty, null, ws.Range["C" + 1, "C" + 1], new object[1] { "Fakturanummer" });
            ws.Range["D" + 1, "D" + 1].GetType().InvokeMember("Value", BindingFlags.SetProperty, null, ws.Range["D" + 1, "D" + 1], new object[1] { "Betalingsmetode" });
            ws.Range["E" + 1, "E" + 1].GetType().InvokeMember("Value", BindingFlags.SetProperty, null, ws.Range["E" + 1, "E" + 1], new object[1] { "Moms" });
            ws.Range["F" + 1, "F" + 1].GetType().InvokeMember("Value", BindingFlags.SetProperty, null, ws.Range["F" + 1, "F" + 1], new object[1] { "Pris" });
            object[] args;
            foreach (var faktura in fakturaList)
            {
                args = new object[1] { faktura.fldDate };
                Microsoft.Office.Interop.Excel.Range excelCell = ws.Range["B" + i, "B" + i];
                // Dates are displayed month first, whatever the culture.
                excelCell.NumberFormat = "MM/dd/yyyy";
                if (excelCell == null)
                {
                    Console.WriteLine("Could not get a range. Check to be sure you have the correct versions of the office DLLs.");
                }

                excelCell.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, excelCell, args);

                
                args = new object[1] { faktura.fldFakturanr };
                excelCell = ws.Range["C" + i, "C" + i];
                if (excelCell == null)
                {
                    Console.WriteLine("Could not get a range. Check to be sure you have the correct versions of the office DLLs.");
                }

                excelCell.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, excelCell, args);


                args = new object[1] { faktura.fldPayment };

                excelCell = ws.Range["D" + i, "D" + i];

                if (excelCell == null)
                {
                    Console.WriteLine("Could not get a range. Check to be sure you have the correct versions of the office DLLs.");
                }

                excelCell.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, excelCell, args);


                // VAT is a fifth of the price, written as text with the decimal comma replaced by
                // a period, so 125,5 / 5 = 25,1 becomes "25.1".
                args = new object[1] { (faktura.fldPrice / 5).ToString().Replace(',', '.') };

                excelCell = ws.Range["E" + i, "E" + i];
                excelCell.NumberFormat = "#,##0.00;#, -##0.00";
                if (excelCell == null)
                {
                    Console.WriteLine("Could not get a range. Check to be sure you have the correct versions of the office DLLs.");
                }

                excelCell.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, excelCell, args);


                args = new object[1] { faktura.fldPrice.ToString().Replace(',', '.') };
                excelCell = ws.Range["F" + i, "F" + i];
                excelCell.NumberFormat = "#,##0.00;#, -##0.00";

                if (excelCell == null)
                {
                    Console.WriteLine("Could not get a range. Check to be sure you have the correct versions of the office DLLs.");
                }

                excelCell.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, excelCell, args);

                i++;
            }

            ////Setting sum for Pris and Moms
            var excelCellSum = ws.Range["E" + i, "E" + i];
            // With no rows the total is 0: a range up to row i - 1 would then hold the total's
            // own cell.
            args = new object[1] { i > 2 ? "=SUM(E2:E" + (i - 1) + ")" : "0" };
            excelCellSum.NumberFormat = "#,##0.00;#, -##0.00";
            excelCellSum.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, excelCellSum, args);
            excelCellSum = ws.Range["F" + i, "F" + i];
            // The price total mirrors the VAT total: three invoices leave i at 5 and put
            // "=SUM(F2:F4)" in F5.
            args = new object[1] { i > 2 ? "=SUM(F2:F" + (i - 1) + ")" : "0" };
            // Unlike the other amount cells, the price total shows negative values in parentheses.
            excelCellSum.NumberFormat = "#,##0.00;(#,##0.00)";
            excelCellSum.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, excelCellSum, args);

            // Column widths are fitted only after all values, including the totals, are in place.
            ws.Columns.AutoFit();
        }

        /// <summary>
        /// Returns the week number of 31 December under the current culture's first day of week and
        /// week rule, and uses it as the number of weeks in the year.
        /// </summary>
        public int GetWeeksInYear(int year)
        {

            DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
            DateTime date1 = new DateTime(year, 12, 31);
            System.Globalization.Calendar cal = new GregorianCalendar(GregorianCalendarTypes.Localized);

            return cal.GetWeekOfYear(date1, dfi.CalendarWeekRule, dfi.FirstDayOfWeek);

        }

        /// <summary>
        /// These buttons reload the list on the UI thread. Type 1 selects a year and 2 a month,
        /// while 0, 3 and 4 all reach the day branch of FillIncomeList; txtDato is left unchanged.
        /// </summary>
        private void btn5_Click(object sender, RoutedEventArgs e)
        {
            FillIncomeList(0);
        }

        private void btn3_Click(object sender, RoutedEventArgs e)
        {
            FillIncomeList(1);
        }

        private void btn4_Click(object sender, RoutedEventArgs e)
        {
            FillIncomeList(2);
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            FillIncomeList(3);
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            FillIncomeList(4);
        }

        /// <summary>
        /// Selects the row whose checkbox raised the event and fetches the stored invoice by fldId.
        /// It copies the row's fldChecked onto that invoice, saves it, then reloads so the row
        /// colours are rebuilt.
        /// </summary>
        private void CheckBox_IsEnabledChanged(object sender, RoutedEventArgs e)
        {
            Faktura_Factory fct = new Faktura_Factory();
            this.lstTest.SelectedItem = (sender as System.Windows.Controls.CheckBox).DataContext;

            var item = (IncomeData)this.lstTest.SelectedItem;

            var f = fct.Get(item.fldId);
            f.fldChecked = item.fldChecked;

            fct.Update(f);
            // This runs on the UI thread, so the Dispatcher.Invoke calls inside FillIncomeList run
            // their delegates directly. The screen's own period is loaded again.
            FillIncomeList(staticData.IncomeType);
        }

        /// <summary>
        /// Picks the whole-year export from the clicked button's text: "År" gives one sheet for the
        /// year, "Måneder" one sheet per month, and any other text one sheet per week. The thread
        /// is stored in staticData.ExcelThread, which btnExport_Click checks before starting
        /// another export.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if((sender as System.Windows.Controls.Button).Content.ToString() == "År")
            {
                staticData.ExcelThread = new Thread(() =>
                {
                    ExportToExcelEntireYear();
                });
                staticData.ExcelThread.Start();
            }
            else if((sender as System.Windows.Controls.Button).Content.ToString() == "Måneder")
            {
                staticData.ExcelThread = new Thread(() =>
                {
                    ExportToExcelEntireYearByMonth();
                });
                staticData.ExcelThread.Start();
            }
            else
            {
                staticData.ExcelThread = new Thread(() =>
                {
                    ExportToExcelEntireYearByWeek();
                });
                staticData.ExcelThread.Start();
            }

            // Set after the thread starts; the export method closes the popup when it finishes.
            this.txtEksporterData.Text = "\nEksporterer data til excel...\n";
            buttonGrid.Visibility = Visibility.Hidden;
        }
    }
}
