/*
 * A WPF user control for writing prescriptions. The user fills entry fields from template buttons
 * or by typing, collects the entries as rows in lstProdukter, and enters a recipient and an
 * apotek. On save it turns the rows into an encrypted PDF, archives it and offers it for printing.
 * CreateRecept reads the ReceptData rows and sets printFile, which btnGem_Click and SendEmail read
 * afterwards, so CreateRecept has to run first. The apotek box suggests names from Names, which
 * the constructor loads once. A separate owner search fills an animal combo box, and choosing an
 * animal shows its newest journal text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Repository;

using System.Net;
using System.Net.Mail;

using System.Text;
using System.Text.RegularExpressions;
using System.IO;


using System.Runtime.InteropServices;

using System.Windows.Documents;

namespace Klinik.Menu
{
    /// <summary>
    /// Interaction logic for Recept.xaml
    /// </summary>
    public partial class Recept : UserControl
    {
        /// <summary>
        /// One prescription row as listed in lstProdukter and written into the PDF table; the four
        /// texts are the raw entry-field values, and Varighed is printed under Dosis after "i".
        /// </summary>
        class ReceptData
        {
            public string Recept { get; set; }
            public string Dosis { get; set; }
            public string Varighed { get; set; }
            public string For { get; set; }
        }

        /// <summary>
        /// InitializeComponent must run first, since the named controls it creates are used right
        /// after; then every stored apotek name goes into Names and the template buttons are built.
        /// </summary>
        public Recept()
        {
            InitializeComponent();


            // Uses the current culture's short date format, the same one CreateRecept prints on
            // the PDF.
            txtDate.Text = DateTime.Now.ToShortDateString();

            var apoFac = new apotek_factory();
            foreach (tblApotek apo in apoFac.GetAll())
            {              
                    Names.Add(apo.fldApotek);                
            }

            FillTemplateGrid();
        }

       

        /// <summary>
        /// Builds one button per template of type 2 into a new StackPanel added to lwTemp;
        /// btnSearchtmp_Click repeats the same layout for search results.
        /// </summary>
        private void FillTemplateGrid()
        {
            template_factory templateFac = new template_factory();
            TemplateJournalItem_Factory FacTemplateItems = new TemplateJournalItem_Factory();
            Button templBtn;

            StackPanel container = new StackPanel();
            foreach (tblTemplate temp in templateFac.GetAllByType(2))
            {

                templBtn = new Button();
                // The template id travels in the button name, e.g. id 17 gives "t_17", which
                // B_Click splits back into 17; a WPF element name cannot start with a digit, hence
                // the prefix.
                templBtn.Name = "t_" + temp.fldId;
                templBtn.Width = 300;
                templBtn.Height = 50;
                templBtn.FontSize = 20;
                templBtn.Margin = new Thickness(10, 10, 0, 0);
                // One journal-item lookup per button, only to fill the tooltip text.
                templBtn.ToolTip = FacTemplateItems.GetTemplateJournalItemByTemplateId(temp.fldId).fldText;
                templBtn.Content = temp.fldTemplateName;
                templBtn.HorizontalAlignment = HorizontalAlignment.Left;
                // All buttons share B_Click, which tells them apart by Name alone.
                templBtn.Click += B_Click;

                container.Children.Add(templBtn);
            }
            lwTemp.Children.Add(container);
        }

        
        /// <summary>
        /// Fills the four entry fields from the prescription stored for the clicked template and
        /// raises that template's use count; no row is added, so the user still presses add.
        /// </summary>
        private void B_Click(object sender, RoutedEventArgs e)
        {
            template_factory TemFactory = new template_factory();
            ReceptJournalItem_factory ReceptFactory = new ReceptJournalItem_factory();
            // "t_17".Split('_') gives "t" and "17"; index 1 is converted to 17.
            int temp_id = Convert.ToInt32((((Button)sender).Name).Split('_')[1]);

            // The count goes up on every click, before the prescription is even read.
            TemFactory.UpdateCount(temp_id);

            TblTemplateRecept rec = ReceptFactory.GetTemplateReceptItemByTemplateId(temp_id);

            txtRecept.Text = rec.fldRecept;
            txtDosis.Text = rec.fldDosis;
            txtFor.Text = rec.fldFor;
            txtVarighed.Text = rec.fldVarighed;
        }

       /// <summary>
       /// Same button layout as FillTemplateGrid, limited to type-2 templates matching the search
       /// text; clearing lwTemp first keeps the old panel from staying above the results.
       /// </summary>
       private void btnSearchtmp_Click(object sender, RoutedEventArgs e)
        {
            lwTemp.Children.Clear();
            template_factory templateFac = new template_factory();
            TemplateJournalItem_Factory FacTemplateItems = new TemplateJournalItem_Factory();
            Button templBtn;

            StackPanel container = new StackPanel();
            foreach (tblTemplate temp in templateFac.SearchTemplateByType(SearchTxttmp.Text, 2))
            {

                templBtn = new Button();
                templBtn.Name = "t_"+temp.fldId;
                templBtn.Width = 300;
                templBtn.Height = 50;
                templBtn.FontSize = 20;
                templBtn.Margin = new Thickness(10, 10, 0, 0);
                templBtn.ToolTip = FacTemplateItems.GetTemplateJournalItemByTemplateId(temp.fldId).fldText;
                templBtn.Content = temp.fldTemplateName;
                templBtn.HorizontalAlignment = HorizontalAlignment.Left;
                templBtn.Click += B_Click;

                container.Children.Add(templBtn);
            }
            lwTemp.Children.Add(container);
        }

     
        /// <summary>
        /// Rebuilds the suggestions on every keystroke by case-insensitive prefix match against
        /// Names, e.g. typing "ab" matches "Abc" because both sides are lowered.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            string typed = txtApotek.Text;
            List<string> Sugestions = new List<string>();
            foreach (string name in Names)
            {               
                // The empty check keeps an empty box from matching every name, as every string
                // starts with "".
                if (!String.IsNullOrEmpty(txtApotek.Text) && name.ToLower().StartsWith(typed.ToLower()))
                {                   
                    Sugestions.Add(name);
                }               
            }

            if (Sugestions.Count > 0)
            {                
                // Top-left of the text box in this control's coordinates; the popup is placed 40
                // units lower so it appears below the box.
                Point p = txtApotek.TranslatePoint(new Point(0, 0), this);
                popupauto.VerticalOffset = p.Y + 40;
                popupauto.HorizontalOffset = p.X;
                popupauto.IsOpen = true;

                lbSuggestion.ItemsSource = Sugestions;
                lbSuggestion.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                // Both branches hide the list and drop its source; txtApotek_GotFocus reads that
                // null source to decide not to reshow it.
                if (txtApotek.Text.Equals(""))
                {
                    lbSuggestion.Visibility = System.Windows.Visibility.Hidden;
                    lbSuggestion.ItemsSource = null;
                }
                else
                {
                    lbSuggestion.Visibility = System.Windows.Visibility.Hidden;
                    lbSuggestion.ItemsSource = null;
                }
                
            }
        }

        /// <summary>
        /// Drops the form without saving and shows the Default view.
        /// </summary>
        private void btnBack(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Default());
        }

        /// <summary>
        /// Adds a row only when all four fields have text; otherwise nothing happens and no message
        /// is shown.
        /// </summary>
        private void btnAddProdukt_Click(object sender, RoutedEventArgs e)
        {
            if (txtRecept.Text != "" && txtDosis.Text != "" && txtVarighed.Text != "" && txtFor.Text != "")
            {
                var item = new ReceptData();
                item.Recept = txtRecept.Text;
                item.Dosis = txtDosis.Text;
                item.Varighed = txtVarighed.Text;
                item.For = txtFor.Text;

               

                lstProdukter.Items.Add(item);

                Autocomplete_Factory facAuto = new Autocomplete_Factory();
                // The Recept text is also stored as an autocomplete entry of type 2, but only
                // under 500 characters and when not already stored, so repeated adds make no
                // duplicates.
                if (txtRecept.Text.Length < 500 && !facAuto.Checkifexists(txtRecept.Text, 2))
                {
                    tblAutocomplete AutocompleteItem = new tblAutocomplete();
                    AutocompleteItem.fldText = txtRecept.Text;
                    AutocompleteItem.fldType = 2;
                    facAuto.Insert(AutocompleteItem);
                }

                // The fields are cleared only after the row and the autocomplete entry are stored.
                txtRecept.Text = "";
                txtDosis.Text = "";
                txtVarighed.Text = "";
                txtFor.Text = "";
            }
        }

        /// <summary>
        /// Stores the apotek name, then, if recipient fields and at least one row are present,
        /// creates the PDF, loads it into a viewer, prints if the dialog is confirmed and returns
        /// to Default; with missing input the form stays open.
        /// </summary>
        private void btnGem_Click(object sender, RoutedEventArgs e)
        {
            var apoFac = new apotek_factory();
            // Runs before the validation below, so the name is stored even when the save stops
            // there; Names itself is not refreshed until the control is built again.
            if (!apoFac.Checkifexists(txtApotek.Text))
            {
                tblApotek apo = new tblApotek();
                apo.fldApotek = txtApotek.Text.Trim();
                apoFac.Insert(apo);
            }

            if (txtName.Text != "" && txtAdresse.Text != "" && txtApotek.Text != "" && txtPostnr.Text != "" && lstProdukter.Items.Count > 0)
            {
                // Must come before LoadFromFile because it sets printFile; its return value is not
                // used.
                CreateRecept();

                Spire.PdfViewer.Wpf.PdfViewer pw = new Spire.PdfViewer.Wpf.PdfViewer();

                pw.LoadFromFile(printFile);

                PrintDialog pd = new PrintDialog();
                // ShowDialog returns a nullable bool, so only an explicit OK prints; cancel or
                // closing skips printing.
                if (pd.ShowDialog() == true)
                {
                    pw.PrintDialog = pd;
                    pd.PrintDocument(pw.PrintDocument.DocumentPaginator, "Print Document");
                }

                // Reached whether or not anything was printed.
                Switcher.Switch(new Default());
            }
        }

        /// <summary>
        /// Temp path of the last PDF written; empty until CreateRecept runs, then read by
        /// btnGem_Click and SendEmail.
        /// </summary>
        string printFile = "";

        /// <summary>
        /// Apotek names filled once in the constructor and searched by TextBox_TextChanged.
        /// </summary>
        List<string> Names = new List<string>();

        /// <summary>
        /// Builds XHTML from the form and the rows in lstProdukter, renders it over a background
        /// image into an encrypted A4 PDF in the temp folder, copies that into a year/month archive
        /// folder under GetDropBoxPath, overwriting a same-named file, and stores the temp path in
        /// printFile.
        /// </summary>
        public string CreateRecept()
        {
            // These byte arrays are handed to SetEncryption below as user and owner password.
            byte[] userPassword = System.Text.Encoding.UTF8.GetBytes("");
            byte[] ownerPassword = System.Text.Encoding.UTF8.GetBytes("World");

            // DateTime.Now gives a time of day with colons, and in some cultures a date with
            // slashes, which Windows file names cannot hold, so they become underscores.
            string fileName = "Recept" + DateTime.Now + ".pdf";
            fileName = fileName.Replace(':', '_').Replace('/', '_');





            // The texts go into XHTML, so '&', '<' and '>' are written as entities.
            string apo = WebUtility.HtmlEncode(txtApotek.Text);
            string name = WebUtility.HtmlEncode(txtName.Text);
            string adr = WebUtility.HtmlEncode(txtAdresse.Text);
            string post = WebUtility.HtmlEncode(txtPostnr.Text);





            // The markup is a chain of tables: blank rows as top spacing, a heading cell, the
            // addressee block with date and apotek, then the rows table; the empty cells and
            // &nbsp; rows only push content down the page.
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("<table><tr><td>&nbsp;</td></tr><tr><td>&nbsp;</td></tr></table>");
            strBuilder.Append("<table width=\"100%\" border=\"0\">");
            strBuilder.Append("<tr>");
            strBuilder.Append("<td height=\"153\"></td>");
            strBuilder.Append("<td></td>");
            strBuilder.Append("<td></td>");
            strBuilder.Append("</tr>");
            strBuilder.Append("<tr>");
            strBuilder.Append("<td>&nbsp;</td>");
            strBuilder.Append("<td></td>");

            strBuilder.Append("<td width=\"100\" align=\"center\">");
            strBuilder.Append("<font size=\"4\" face=\"Calibri\">Recept</font><br />");
            strBuilder.Append("</td>");
            

            strBuilder.Append("<td width=\"10\"></td>");
            strBuilder.Append("</tr>");
            strBuilder.Append("</table>");

            strBuilder.Append("<table><tr><td>&nbsp;</td></tr><tr><td>&nbsp;</td></tr><tr><td>&nbsp;</td></tr><tr><td>&nbsp;</td></tr><tr><td>&nbsp;</td></tr><tr><td>&nbsp;</td></tr></table>");
            strBuilder.Append("<table width=\"100%\">");
            strBuilder.Append("<tr>");
            strBuilder.Append("<td>");
            strBuilder.Append("<font size=\"3\" face=\"Calibri\"><b>Til</b></font>");
            strBuilder.Append("</td>");
            strBuilder.Append("<td align=\"right\">");
            // The date is inserted as ToShortDateString returns it, without encoding.
            strBuilder.Append("<font size=\"3\" face=\"Calibri\">" + DateTime.Now.ToShortDateString() + "</font>");
            strBuilder.Append("</td>");
            strBuilder.Append("</tr>");
            strBuilder.Append("<tr>");
            strBuilder.Append("<td><font size=\"3\" face=\"Calibri\">"+name+"</font></td>");
            strBuilder.Append("<td align=\"right\"><font size=\"3\" face=\"Calibri\">"+apo+"</font></td>");
            strBuilder.Append("</tr>");
            strBuilder.Append("<tr>");
            strBuilder.Append("<td colspan=\"2\">");
            strBuilder.Append("<font size=\"3\" face=\"Calibri\">" + adr + ", " + post);
            strBuilder.Append("</font>");
            strBuilder.Append("</td>");
            strBuilder.Append("</tr>");
            strBuilder.Append("</table>");
            strBuilder.Append("<br /><br /><br />");

            // Header row of the rows table; each row after it comes from one ReceptData.
            strBuilder.Append("<table style=\"border-collapse:collapse; border: 1px solid black;\" cellpadding=\"4\" width=\"100%\">");
            strBuilder.Append("<tr>");

            strBuilder.Append("<td style=\"background-color: #D3D3D3; border-bottom: 1px solid black; border-right: 1px solid black;\" width=\"140\"><font size=\"3\" face=\"Calibri\"><b>Recept</b></font></td>");
            strBuilder.Append("<td style=\"background-color: #D3D3D3; border-bottom: 1px solid black; border-right: 1px solid black;\" width=\"80px\"><font size=\"3\" face=\"Calibri\"><b>Dosis</b></font></td>");
            strBuilder.Append("<td style=\"background-color: #D3D3D3; border-bottom: 1px solid black;border-right: 1px solid black;\" width=\"140\"><font size=\"3\" face=\"Calibri\"><b>For</b></font></td>");

            strBuilder.Append("</tr>");
            // Rows print in list order; each field is encoded here because ReceptData keeps the
            // raw typed text.
            foreach (ReceptData obj in lstProdukter.Items)
            {
                strBuilder.Append("<tr>");
                strBuilder.Append("<td style=\"vertical-align: top; border-bottom: 1px solid black; border-right: 1px solid black; \">");
                strBuilder.Append("<font size=\"3\" face=\"Calibri\">");
                strBuilder.Append(WebUtility.HtmlEncode(obj.Recept));
                strBuilder.Append("</font>");
                strBuilder.Append("</td>");
                // Dosis and Varighed share one cell, e.g. Dosis "A" and Varighed "B" print as "A",
                // a line break, then "i B".
                strBuilder.Append("<td style=\"vertical-align: top; border-bottom: 1px solid black;border-right: 1px solid black;\" align=\"left\"><font size=\"3\" face=\"Calibri\">" + WebUtility.HtmlEncode(obj.Dosis) + "<br/>i " + WebUtility.HtmlEncode(obj.Varighed) + "</font></td>");
                strBuilder.Append("<td style=\"vertical-align: top;border-bottom: 1px solid black; border-right: 1px solid black;\"><font size=\"3\" face=\"Calibri\">" + WebUtility.HtmlEncode(obj.For) + "</font></td>");
                strBuilder.Append("</tr>");
            }

            strBuilder.Append("</table>");

            iTextSharp.text.Document doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
            // Each folder level is made in turn, e.g. a save in month 3 of year Y ends in
            // ...\Recept\Y\03, since "{0:00}" pads the month to two digits.
            if (!Directory.Exists(GetDropBoxPath() + "\\ZALVEZO"))
            { Directory.CreateDirectory(GetDropBoxPath() + "\\ZALVEZO"); }
            if (!Directory.Exists(GetDropBoxPath() + "\\ZALVEZO\\Recept"))
            { Directory.CreateDirectory(GetDropBoxPath() + "\\ZALVEZO\\Recept"); }
            if (!Directory.Exists(GetDropBoxPath() + "\\ZALVEZO\\Recept\\" + DateTime.Now.Year ))
            { Directory.CreateDirectory(GetDropBoxPath() + "\\ZALVEZO\\Recept\\" + DateTime.Now.Year); }
            if (!Directory.Exists(GetDropBoxPath() + "\\ZALVEZO\\Recept\\" + DateTime.Now.Year + "\\" + string.Format("{0:00}", DateTime.Now.Month)))
            { Directory.CreateDirectory(GetDropBoxPath() + "\\ZALVEZO\\Recept\\" + DateTime.Now.Year + "\\" + string.Format("{0:00}", DateTime.Now.Month)); }

            // The same month folder built above plus the cleaned file name.
            String path = GetDropBoxPath() + "\\ZALVEZO\\Recept\\" + DateTime.Now.Year + "\\" + string.Format("{0:00}", DateTime.Now.Month) + "\\" + fileName;

            // The stream is closed also when the image or the markup fails, so the temp file is
            // not left locked.
            using (FileStream fs = new FileStream(System.IO.Path.GetTempPath() + fileName, FileMode.Create))
            {
                // The writer is attached and encryption set before doc.Open, because iText accepts
                // encryption settings only before the document is opened.
                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, fs);
                // Printing is the only permission granted, with 128-bit standard encryption.
                writer.SetEncryption(userPassword, ownerPassword, iTextSharp.text.pdf.PdfWriter.ALLOW_PRINTING, iTextSharp.text.pdf.PdfWriter.STANDARD_ENCRYPTION_128);

                doc.Open();

                // Added right after opening, so it lands on the first page; position (0,0) is the
                // page's lower-left corner in PDF coordinates.
                iTextSharp.text.Image background = iTextSharp.text.Image.GetInstance(AppDomain.CurrentDomain.BaseDirectory + "\\Grafik\\Untitled-1.png");
                background.SetAbsolutePosition(0, 0); // activate the image path show in the left corner of the pdf
                doc.Add(background);

                iTextSharp.tool.xml.XMLWorkerHelper worker = iTextSharp.tool.xml.XMLWorkerHelper.GetInstance();

                TextReader reader = new StringReader(strBuilder.ToString());
                // ParseXHtml turns the markup into iText elements and adds them to doc through the
                // writer.
                worker.ParseXHtml(writer, doc, reader);

                // Closing doc finishes the PDF, and the using then closes fs; only after that does
                // File.Copy read a complete file.
                doc.Close();
            }
            // The printed PDF is kept in the month's archive folder made above.
            File.Copy(System.IO.Path.GetTempPath() + fileName, path, true);

            // The temp path again, for the viewer in btnGem_Click and for SendEmail.
            printFile = System.IO.Path.GetTempPath() + "/" + fileName;

            return "";
        }

        /// <summary>
        /// Looks for host.db under roaming, then local application data, and returns null when
        /// neither has it; otherwise the file's second line is Base64 that decodes as UTF-8 into
        /// the folder path.
        /// </summary>
        private string GetDropBoxPath()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            var infoPath = Path.Combine(appData, "Dropbox\\host.db");

            if (!File.Exists(infoPath))
                infoPath = Path.Combine(localAppData, "Dropbox\\host.db");

            // Can't found any Dropbox path in both situation
            if (!File.Exists(infoPath))
                return null;

            // Index 1 is the second line; a file with fewer lines throws IndexOutOfRangeException.
            var encBase64 = File.ReadAllLines(infoPath)[1];
            var dropBoxPath = Encoding.UTF8.GetString(Convert.FromBase64String(encBase64));

            return dropBoxPath;
        }

        /// <summary>
        /// Mails the file at printFile to the given address over SMTP with SSL, using sender,
        /// password, host and port from staticData, with a fixed subject and HTML body; printFile
        /// must already be set by CreateRecept.
        /// </summary>
        private void SendEmail(string email)
        {
            MailAddress fromAddress = new MailAddress(staticData.MailUser);
            MailAddress toAddress = new MailAddress(email);
            string fromPassword = staticData.MailPass;
            string subject = "Faktura";
            string body = "Din faktura fra Nordvang Dyreklinik er vedhæftet denne mail. <br/><br/> Mvh Nordvang Dyreklinik";

            SmtpClient smtpClient = new SmtpClient();
            smtpClient.Host = staticData.MailHost;
            smtpClient.Port = staticData.MailPort;
            smtpClient.EnableSsl = true;
            smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtpClient.UseDefaultCredentials = false;
            smtpClient.Credentials = new NetworkCredential(fromAddress.Address, fromPassword);

            MailMessage message = new MailMessage(fromAddress, toAddress);
            // The stream stays open while Send reads the attachment and is closed only after it
            // returns.
            FileStream attachFs = new FileStream(printFile, FileMode.Open);
            message.Attachments.Add(new Attachment(attachFs, Path.GetFileName(printFile)));
            message.Subject = subject;
            message.Body = body;
            message.IsBodyHtml = true;
            message.BodyEncoding = Encoding.GetEncoding("utf-8");
            smtpClient.Send(message);
            attachFs.Close();
        }

        /// <summary>
        /// Clicking the background moves focus to Wrapper and away from the text boxes, so
        /// txtApotek_LostFocus hides the suggestions.
        /// </summary>
        private void Wrapper_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Wrapper.Focus();
        }

        /// <summary>
        /// Setting Handled keeps the typed text from reaching the box.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// IsMatch is true when the text holds at least one digit, '.' or ','; for single typed
        /// characters only those get through.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex(@"[0-9\.,]");
            return regex.IsMatch(text);
        }

        private void TextBox_PreviewTextInputPrice(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowedPrice(e.Text);
        }

        /// <summary>
        /// Same test as IsTextAllowed, with '-' also admitted.
        /// </summary>
        private static bool IsTextAllowedPrice(string text)
        {
            Regex regex = new Regex(@"[0-9\.,-]");
            return regex.IsMatch(text);
        }

        /// <summary>
        /// The clicked button's DataContext is its row's ReceptData; selecting it lets
        /// SelectedIndex give the position to remove.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            lstProdukter.SelectedItem = ((Button)sender).DataContext;

            lstProdukter.Items.RemoveAt(lstProdukter.SelectedIndex);
        }

        /// <summary>
        /// Moves the clicked row back into the entry fields and removes it from the list; if the
        /// fields already hold a complete entry, that entry is first added as a new row so it is
        /// not overwritten.
        /// </summary>
        private void button_edit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (txtRecept.Text != "" && txtDosis.Text != "" && txtVarighed.Text != "" && txtFor.Text != "")
            {
                var item = new ReceptData();
                item.Recept = txtRecept.Text;
                item.Dosis = txtDosis.Text;
                item.Varighed = txtVarighed.Text;
                item.For = txtFor.Text;



                lstProdukter.Items.Add(item);

                txtRecept.Text = "";
                txtDosis.Text = "";
                txtVarighed.Text = "";
                txtFor.Text = "";


                
                    // The clicked row's DataContext is a different object from the row just added,
                    // so it is still the one selected.
                    lstProdukter.SelectedItem = ((Button)sender).DataContext;

                    txtRecept.Text = ((ReceptData)lstProdukter.SelectedItem).Recept;
                    txtDosis.Text = ((ReceptData)lstProdukter.SelectedItem).Dosis;
                    txtVarighed.Text = ((ReceptData)lstProdukter.SelectedItem).Varighed;
                    txtFor.Text = ((ReceptData)lstProdukter.SelectedItem).For;

                    lstProdukter.Items.RemoveAt(lstProdukter.SelectedIndex);
                
            }
            else
            {
                lstProdukter.SelectedItem = ((Button)sender).DataContext;

                txtRecept.Text = ((ReceptData)lstProdukter.SelectedItem).Recept;
                txtDosis.Text = ((ReceptData)lstProdukter.SelectedItem).Dosis;
                txtVarighed.Text = ((ReceptData)lstProdukter.SelectedItem).Varighed;
                txtFor.Text = ((ReceptData)lstProdukter.SelectedItem).For;

                lstProdukter.Items.RemoveAt(lstProdukter.SelectedIndex);
            }




        }

        /// <summary>
        /// Copies the chosen suggestion into txtApotek; TextChanged is unhooked meanwhile so
        /// setting the text does not rebuild and reopen the list.
        /// </summary>
        private void lbSuggestion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbSuggestion.ItemsSource != null)
            {
                lbSuggestion.Visibility = System.Windows.Visibility.Hidden;
                txtApotek.TextChanged -= TextBox_TextChanged;
                if (lbSuggestion.SelectedIndex != -1)
                {
                    txtApotek.Text = lbSuggestion.SelectedItem.ToString();
                    // If clearing the source raises SelectionChanged again, the null check above
                    // makes that nested call do nothing.
                    lbSuggestion.ItemsSource = null;
                }
                
                // Re-hooked in both cases, so the handler is attached exactly once after each
                // pass.
                txtApotek.TextChanged += TextBox_TextChanged;                
            }
        }

        private void txtApotek_LostFocus(object sender, RoutedEventArgs e)
        {
            lbSuggestion.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Reshows suggestions only when a list from the last keystroke is still loaded.
        /// </summary>
        private void txtApotek_GotFocus(object sender, RoutedEventArgs e)
        {
            if (lbSuggestion.ItemsSource != null && lbSuggestion.Items.Count > 0)
            {
                lbSuggestion.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void ddlDyr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Index 0 is the "Vælg dyr" placeholder, so only a real animal loads text; its Tag
            // holds the animal id set in txtSoegEjer_TextChanged.
            if (ddlDyr.SelectedIndex > 0)
            {
                var jourFac = new journalFactory();
                AnimalJournaltxt.Text = jourFac.GetNewestJournalByAnimalId(Convert.ToInt32(((ComboBoxItem)ddlDyr.SelectedItem).Tag)).fldTekst;

            }
        }

        /// <summary>
        /// On each change searches customers by phone and name and lists the animals of the first
        /// match only; with no match the previous list stays.
        /// </summary>
        private void txtSoegEjer_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtSoegEjer.Text != "")
            {
                var customerFactory = new customer_factory();
                var customers = customerFactory.SearchCustomersByPhoneANDName(txtSoegEjer.Text, 0, false);

                if (customers.Count > 0)
                {
                    ddlDyr.Items.Clear();
                    ComboBoxItem item1 = new ComboBoxItem();
                    item1.Content = "Vælg dyr";
                    item1.Tag = "0";
                    ddlDyr.Items.Add(item1);
                    var AnimalFac = new Animal_Factory();
                    foreach (tblAnimal animal in AnimalFac.GetAnimalsByUserId(customers[0].fldId))
                    {                        
                            item1 = new ComboBoxItem();
                            item1.Content = animal.fldName;
                            item1.Tag = animal.fldId;

                            ddlDyr.Items.Add(item1);
                    }
                    // Selecting the placeholder raises SelectionChanged, which skips index 0, so
                    // an earlier animal's journal text stays shown.
                    ddlDyr.SelectedIndex = 0;
                }
            }
        }
    }
}
