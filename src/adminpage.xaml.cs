/*
 * Manages the records behind an admin screen: templates of three kinds, a search over deleted
 * customers, and one stored invoice text. Templates of type 0 hold invoice item lists, type 1
 * holds journal text, and any other type is handled as a recept. FillTemplateGrid builds a button
 * row for each template, and the button names carry the template id. Clicking a button opens the
 * matching popup, whose save handler inserts or updates depending on the shared field templateId.
 * The customer search runs on a background thread and touches controls only through the
 * dispatcher. Several fields carry state between the popups' handlers, so each save or cancel
 * resets the state it used.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Repository;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace Klinik.Menu
{
    /// <summary>
    /// Interaction logic for AdminPage.xaml
    /// </summary>
    public partial class AdminPage : UserControl
    {
        /// <summary>
        /// Holds 0 while a create popup is open and the id of the template being edited after
        /// B_Click. The save handlers update when it is above 0 and insert otherwise. The create
        /// buttons reset it to 0, and so do the journal and recept saves.
        /// </summary>
        int templateId = 0;
        /// <summary>
        /// Name of the delete button last clicked, such as "D2_15". It is parsed by
        /// btnDeleteYes_Click and set to "" by either confirm button.
        /// </summary>
        string deleteid;
        /// <summary>
        /// Ids of invoice rows that Button_Click removed from lstProdukter. They are deleted from
        /// the database only when an existing template is saved, and the list is emptied on save or
        /// cancel.
        /// </summary>
        List<int> templateItemDeleteIds = new List<int>();
        /// <summary>
        /// Id of the stored invoice item now loaded into the entry boxes by Button_Red_Click, or 0
        /// when none is loaded. When the item is added back, it keeps this id, so
        /// editTemplate_Click updates that item rather than inserting a copy.
        /// </summary>
        int templateItemid = 0;

        /// <summary>
        /// Row object shown in SearchResult. The customer search fills only fldId, Name, Address
        /// and Tlf, and selecting a row reads only fldId.
        /// </summary>
        public class Datatmp
        {
            public int fldId { get; set; }
            public int fldOwnerId { get; set; }
            public string Name { get; set; }
            public string Address { get; set; }
            public string Tlf { get; set; }
            public string AnimalName { get; set; }
            public string Race { get; set; }
            public string Breed { get; set; }
           
            public string ApointmentAddAnimalName { get; set; }
            public string AnimalRaceAddApointment { get; set; }
            public string VacDate { get; set; }
            public string VacPhone { get; set; }

            public string MouseOverApointmentAnimalNameOpen { get; set; }
            public string MouseOverApointmentAnimalName { get; set; }
            public string MouseOverApointmentAnimalBreedOpen { get; set; }
            public string MouseOverApointmentAnimalBreed { get; set; }

            public int fldReferenceId { get; set; }
        }

        /// <summary>
        /// Builds the template list as soon as the page is created.
        /// </summary>
        public AdminPage()
        {
            InitializeComponent();
            FillTemplateGrid();
        }
        /// <summary>
        /// Rebuilds lwTemp from every stored template. Each row holds a name button that opens the
        /// editor and an "X" button that asks to delete. It is called again after every save and
        /// delete, so the list matches the database.
        /// </summary>
        private void FillTemplateGrid()
        {
            Repo<tblTemplate> template_repo = new Repo<tblTemplate>();
            templateitem_factory ti = new templateitem_factory();
            TemplateJournalItem_Factory ji = new TemplateJournalItem_Factory();
            ReceptJournalItem_factory fi = new ReceptJournalItem_factory();
            lwTemp.Children.Clear();

            StackPanel SP = new StackPanel();
            foreach (tblTemplate item in template_repo.GetAll())
            {
                StackPanel sp1 = new StackPanel();
                sp1.Orientation = Orientation.Horizontal;
                Button b1 = new Button();
                // B_Click splits this name at '_' to get the id back; "t_12" gives 12.
                b1.Name = "t_" + item.fldId;
                b1.Width = 300;
                b1.Height = 50;
                b1.FontSize = 20;
                b1.Margin = new Thickness(10, 10, 0, 0);
                // The tooltip summarises the template's content. For type 0 it lists one item per
                // line as name, count, type and price. For type 1 it shows the journal text. Any
                // other type shows "recept, dose i duration, for".
                string ProdukterStr = "";
                if (item.fldTemplateType == 0)
                {
                    foreach (var i in ti.GetTemplateItemsByTemplateId(item.fldId))
                    {
                        if (ProdukterStr != "")
                        {
                            ProdukterStr += Environment.NewLine;
                        }
                        ProdukterStr += i.fldItemName + " " + i.fldItemAntal + " " + i.fldItemType + " " + i.fldItemPris;
                    }
                }
                else if (item.fldTemplateType == 1)
                {
                    ProdukterStr = ji.GetTemplateJournalItemByTemplateId(item.fldId).fldText;
                }
                else
                {
                    var recept = fi.GetTemplateReceptItemByTemplateId(item.fldId);
                    ProdukterStr = recept.fldRecept +", " + recept.fldDosis +" i "+recept.fldVarighed + ", " +recept.fldFor;
                }
                    
                b1.ToolTip = ProdukterStr;
                b1.Content = item.fldTemplateName;
                b1.HorizontalAlignment = HorizontalAlignment.Left;
                b1.Click += new RoutedEventHandler(B_Click);
                sp1.Children.Add(b1);
                // The variable is reused for the delete button, because the name button has
                // already been added to sp1.
                b1 = new Button();
                // The prefix records the template kind, so btnDeleteYes_Click knows which child
                // records to remove; a journal template with id 15 gives "D2_15".
                if (item.fldTemplateType == 0)
                    b1.Name = "D1_" + item.fldId;
                else if (item.fldTemplateType == 1)
                    b1.Name = "D2_" + item.fldId;
                else
                    b1.Name = "D3_" + item.fldId;
                b1.Width = 30;
                b1.Height = 50;
                b1.FontSize = 25;
                b1.Margin = new Thickness(5, 10, 0, 0);
                b1.ToolTip = "Slet Denne skabelon";
                b1.Content = "X";
                b1.HorizontalAlignment = HorizontalAlignment.Left;
                b1.Click += new RoutedEventHandler(B_DeleteClick);
                sp1.Children.Add(b1);
                SP.Children.Add(sp1);
            }
            lwTemp.Children.Add(SP);
        }

        /// <summary>
        /// Only remembers which template was chosen and asks for confirmation; btnDeleteYes_Click
        /// does the deletion.
        /// </summary>
        private void B_DeleteClick(object sender, RoutedEventArgs e)
        {
            deleteid = ((Button)sender).Name;
            DeleteTemplatePopup.IsOpen = true;
        }

        /// <summary>
        /// Runs on the thread that btnSearch_Click starts, not on the UI thread, so every control
        /// access goes through Dispatcher.Invoke. It searches deleted customers page by page and
        /// adds each found row while this thread is still the newest search.
        /// </summary>
        private void btnSearchForCustomer_Click(object sender, RoutedEventArgs e)
        {
            string searchText = "";
            // Only the newest search may change the list: rows of a search that a newer one has
            // replaced in staticData.SearchThread are dropped on the UI thread.
            Thread search = Thread.CurrentThread;
            
            // Invoke is synchronous, so searchText holds the box's text before the next line tests
            // it.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                new ThreadStart(delegate
                {
                    searchText = SearchTxt.Text;
                }));
            // With empty text nothing happens, and the earlier results stay in the list.
            if (searchText != "")
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                new ThreadStart(delegate
                {
                    if (staticData.SearchThread == search)
                        SearchResult.Items.Clear();
                }));
                customer_factory o_customer_factory = new customer_factory();

                // Pages hold 10 customers and are numbered from 1; a page count of 3 fetches pages
                // 1, 2 and 3.
                int pagecount = o_customer_factory.SeachDeletedCustomersPageCount(searchText, 10);
                for (int i = 1; i <= pagecount; i++)
                {
                    foreach (tblCustomerReturn Customer in o_customer_factory.SearchDeletedCustomers(searchText, i, 10))
                    {
                        Datatmp Data = new Datatmp();
                        Data.fldId = Customer.fldId;
                        Data.Name = Customer.fldName;
                        // Only the part of the address before the first ';' is shown.
                        Data.Address = Customer.fldAddress.Split(';')[0];
                        // The phone field may hold several numbers separated by ';', and at most
                        // the first two are shown. For example, "111;222;333" becomes "111 / 222".
                        if (Customer.fldPhone != null)
                        {
                            string[] split = Customer.fldPhone.Split(';');
                            for (int i2 = 0; i2 < 2 && i2 < split.Length; i2++)
                            {
                                // The separator goes in only once a first number is present, so a
                                // single number gets no " / ".
                                if (Data.Tlf != null && Data.Tlf != "")
                                {
                                    Data.Tlf += " / ";
                                }
                                Data.Tlf += split[i2];
                            }

                        }
                        
                        // Each customer is posted to the UI thread on its own. Data is a new local
                        // in each pass, so every delegate adds its own row.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                        new ThreadStart(delegate
                        {
                            if (staticData.SearchThread == search)
                                SearchResult.Items.Add(Data);
                        }));
                    }
                }
                    
                

            }
        }
        /// <summary>
        /// Opens the edit popup for the clicked template. It reads the id from the button name,
        /// loads the template and fills the popup that matches its type. Setting templateId here
        /// makes that popup's save handler update the stored records.
        /// </summary>
        void B_Click(object sender, RoutedEventArgs e)
        {
            lstProdukter.Items.Clear();
            templateId = Convert.ToInt32(((Button)sender).Name.Split('_')[1]);
            Repo<tblTemplate> t_repo = new Repo<tblTemplate>();
            tblTemplate tmp = t_repo.Get(templateId);
            if (tmp.fldTemplateType == 0) //Faktura skabelon
            {

                editName.Text = tmp.fldTemplateName;
                templateLabel.Content = "Rediger skabelon";
                // Clears the entry boxes, so no half-typed item from an earlier edit is carried
                // over.
                cmbYdelse.SelectedIndex = 0;
                txtAntal.Text = "";
                txtPris.Text = "";
                txtProdukt.Text = "";

                templateitem_factory ti = new templateitem_factory();
                List<FakturaData> FakData = new List<FakturaData>();
                List<tblTemplateItem> templateItemList = ti.GetTemplateItemsByTemplateId(templateId);

                foreach (var t in templateItemList)
                {
                    FakturaData data = new FakturaData();
                    data.Description = t.fldItemName;
                    data.Count = t.fldItemAntal;
                    data.Price = t.fldItemPris;
                    data.Ydelse = t.fldItemYdelse;
                    // Keeping the stored id lets editTemplate_Click update this item rather than
                    // insert a new one.
                    data.id = t.fldId;
                    lstProdukter.Items.Add(data);
                }
                TemplateRedigerPopUp.IsOpen = true;
            }
            else if (tmp.fldTemplateType == 1) //Journal skabelon
            {
                TemplateJournalItem_Factory tf = new TemplateJournalItem_Factory();
                AnimalJournalPopupName.Content = "Rediger Journal skabelon";
                btn_JournalTemplate.Content = "Rediger";
                txtJournalName.Text = tmp.fldTemplateName;
                AnimalJournaltxt.Text = tf.GetTemplateJournalItemByTemplateId(tmp.fldId).fldText;
                JournalTemplatePopUp.IsOpen = true;
            }
            else //Recept Skabelon
            {
                // Any type other than 0 or 1 is treated as a recept template.
                var fi = new ReceptJournalItem_factory();
                var recept = fi.GetTemplateReceptItemByTemplateId(tmp.fldId);

                lblRecept.Content = "Rediger Recept skabelon";
                btnReceptTemplate.Content = "Rediger";
                txtReceptName.Text = tmp.fldTemplateName;
                txtRecept.Text = recept.fldRecept;
                txtReceptDose.Text = recept.fldDosis;
                txtReceptTime.Text = recept.fldVarighed;
                txtReceptFor.Text = recept.fldFor;
                ReceptTemplatePopUp.IsOpen = true;
            }
        }

        
        private void btnBack(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Default());
        }
        private void btnCustomerUD_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Opens the invoice template popup empty. templateId 0 makes editTemplate_Click insert a
        /// new template.
        /// </summary>
        private void btnTemplate_Click(object sender, RoutedEventArgs e)
        {
            templateId = 0;
            
            lstProdukter.Items.Clear();
            templateLabel.Content = "Opret skabelon";
            editTemplate.Content = "Opret";
            
            editName.Text = "";
            cmbYdelse.SelectedIndex = 0;
            txtAntal.Text = "";
            txtPris.Text = "";
            txtProdukt.Text = "";
            TemplateRedigerPopUp.IsOpen = true;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // A new thread starts on every change to SearchTxt. Its reference replaces the
            // previous one in staticData.SearchThread; earlier threads keep running, but no longer
            // change the list.
            staticData.SearchThread = new Thread(new ThreadStart(delegate
            {
                // The handler is called directly on the new thread, so it must reach controls only
                // through the dispatcher.
                btnSearchForCustomer_Click(this, new RoutedEventArgs());
            }));
            staticData.SearchThread.Start();
        }

        private void SearchResult_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click that leaves no row selected does nothing.
            if(SearchResult.SelectedIndex >= 0)
            {
                
                // Rows in SearchResult are Datatmp objects, so the selected value can be cast back
                // to read the customer id.
                staticData.Id = ((Datatmp)SearchResult.SelectedValue).fldId;
                Switcher.Switch(new CustomerInfo());
            }
        }

        private void SearchResult_Click(object sender, RoutedEventArgs e)
        {

        }
        
        

        /// <summary>
        /// Saves the invoice template only if it has a name and at least one item. For an existing
        /// template, it updates the header and updates or inserts each listed item by its id, then
        /// deletes the removed ids. For a new one, it inserts the header and then inserts every
        /// item under the returned id.
        /// </summary>
        private void editTemplate_Click(object sender, RoutedEventArgs e)
        {
            if(editName.Text.Trim() != "" && lstProdukter.Items.Count > 0)
            {
                Repo<tblTemplate> t_repo = new Repo<tblTemplate>();
                Repo<tblTemplateItem> ti_repo = new Repo<tblTemplateItem>();
                tblTemplate t = new tblTemplate();
                t.fldTemplateName = editName.Text;
                // Every save, updates included, stamps the current time and sets the count to 0.
                t.fldTemplateDate = DateTime.Now;
                t.fldTemplateCount = 0;
                t.fldTemplateType = 0;
                int id = templateId;
                if (id > 0)
                {
                    t.fldId = templateId;
                    t_repo.Update(t);
                    foreach (FakturaData data in lstProdukter.Items)
                    {

                        tblTemplateItem item = new tblTemplateItem();
                        item.fldItemName = data.Description;
                        item.fldItemAntal = data.Count;
                        item.fldItemPris = data.Price;
                        item.fldItemYdelse = data.Ydelse;
                        item.fldItemType = "";
                        item.tblTemplateId = id;
                        if (data.id > 0)
                        {
                            item.fldId = data.id;
                            ti_repo.Update(item);
                        }
                        else
                        {
                            ti_repo.Insert(item);
                        }

                        
                        foreach (int i in templateItemDeleteIds)
                        {
                            ti_repo.Delete(i);
                        }
                    }
                }
                else
                {
                    // Insert returns the new template's id, which then serves as each item's
                    // tblTemplateId.
                    id = t_repo.Insert(t);
                    foreach (FakturaData data in lstProdukter.Items)
                    {

                        tblTemplateItem item = new tblTemplateItem();
                        item.fldItemName = data.Description;
                        item.fldItemAntal = data.Count;
                        item.fldItemPris = data.Price;
                        item.fldItemYdelse = data.Ydelse;
                        item.tblTemplateId = id;
                        item.fldItemType = "";
                        ti_repo.Insert(item);
                    }
                }
                // Resets the row-edit state, so the next open of the popup starts with nothing
                // queued for deletion and no item loaded.
                templateItemDeleteIds = new List<int>();
                templateItemid = 0;
                TemplateRedigerPopUp.IsOpen = false;
                FillTemplateGrid();
            }
        }

        /// <summary>
        /// Closes without saving. The rows stay in lstProdukter until B_Click or btnTemplate_Click
        /// clears them.
        /// </summary>
        private void cancelEdit_Click(object sender, RoutedEventArgs e)
        {
            TemplateRedigerPopUp.IsOpen = false;
            templateItemDeleteIds = new List<int>();
            templateItemid = 0;
        }

        /// <summary>
        /// Adds the typed item to lstProdukter. All three boxes must be non-empty and differ from
        /// their placeholder words, and a service must be chosen, as index 0 does not count. Both
        /// numbers must also parse. Replacing '.' with ',' makes a typed point act as the decimal
        /// comma under a culture that uses one: "2.5" is read as 2,5 and stored as "2,50".
        /// </summary>
        private void btnAddProdukt_Click(object sender, RoutedEventArgs e)
        {
            float f_antal;
            float f_pris;
            if (txtProdukt.Text != "" && txtProdukt.Text != "Produkt" &&
                txtAntal.Text != "" && txtAntal.Text != "Antal" &&
                txtPris.Text != "Pris" && txtPris.Text != "" &&
                cmbYdelse.SelectedIndex > 0 && float.TryParse(txtAntal.Text.Replace('.', ','), out f_antal) &&
                float.TryParse(txtPris.Text.Replace('.', ','), out f_pris))
            {
                FakturaData item = new FakturaData();
                item.Description = txtProdukt.Text;
                // An item loaded by Button_Red_Click gets its stored id back, and the slot is
                // freed for the next edit.
                if(templateItemid > 0)
                {
                    item.id = templateItemid;
                    templateItemid = 0;
                }
                item.Count = f_antal.ToString("0.00");
                item.Price = f_pris.ToString("0.00");
                item.Ydelse = cmbYdelse.SelectedValue.ToString();
                lstProdukter.Items.Add(item);
                cmbYdelse.SelectedIndex = 0;
                txtAntal.Text = "";
                txtPris.Text = "";
                txtProdukt.Text = "";
            }
        }
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text, so only input that IsTextAllowed
            // accepts reaches the box.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private static bool IsTextAllowed(string text)
        {
            // IsMatch succeeds if any one character of the text is a digit, '.' or ','; a single
            // keystroke is accepted only if it is one of these.
            Regex regex = new Regex("[0-9\\.,]"); //regex that matches allowed text
            return regex.IsMatch(text);
        }

        private void TextBox_PreviewTextInputPrice(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowedPrice(e.Text);
        }

        private static bool IsTextAllowedPrice(string text)
        {
            // The same as IsTextAllowed, but '-' is also allowed, so prices may be negative.
            Regex regex = new Regex("[0-9\\.,-]"); //regex that matches allowed text
            return regex.IsMatch(text);
        }

        /// <summary>
        /// Delete button inside an invoice row. Its DataContext is that row's FakturaData, so
        /// selecting it gives the index to remove. The id is queued for deletion when the template
        /// is saved.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            lstProdukter.SelectedItem = ((Button)sender).DataContext;
            templateItemDeleteIds.Add(((FakturaData)lstProdukter.SelectedItem).id);
            lstProdukter.Items.RemoveAt(lstProdukter.SelectedIndex);
        }

        /// <summary>
        /// Loads the clicked invoice row into the entry boxes for editing and takes it out of the
        /// list. If the boxes already hold a valid item, that item is added back first, keeping its
        /// id when it was loaded for editing. An item already loaded, with templateItemid above 0,
        /// is never dropped: when the boxes then fail validation, the click does nothing.
        /// </summary>
        private void Button_Red_Click(object sender, RoutedEventArgs e)
        {
            if(templateItemid == 0)
            {
                // Nothing is loaded. Filled boxes must hold a valid item, which is added before
                // the switch; when any box is blank, a placeholder, or has no service chosen, the
                // row is loaded at once. Filled boxes whose numbers fail to parse make the click
                // do nothing.
                if (txtProdukt.Text != "" && txtProdukt.Text != "Produkt" &&
                    txtAntal.Text != "" && txtAntal.Text != "Antal" &&
                    txtPris.Text != "Pris" && txtPris.Text != "" &&
                    cmbYdelse.SelectedIndex > 0)
                {
                    float f_antal;
                    float f_pris;
                    if (float.TryParse(txtAntal.Text.Replace('.', ','), out f_antal) &&
                        float.TryParse(txtPris.Text.Replace('.', ','), out f_pris))
                    {
                        FakturaData item = new FakturaData();
                        item.Description = txtProdukt.Text;

                        item.Count = f_antal.ToString("0.00");
                        item.Price = f_pris.ToString("0.00");
                        item.Ydelse = cmbYdelse.SelectedValue.ToString();
                        lstProdukter.Items.Add(item);
                        cmbYdelse.SelectedIndex = 0;
                        txtAntal.Text = "";
                        txtPris.Text = "";
                        txtProdukt.Text = "";

                        // The clicked row is found through its DataContext, and SelectedIndex then
                        // gives its position for RemoveAt.
                        lstProdukter.SelectedItem = ((Button)sender).DataContext;
                        // A row never stored has id 0, so loading it leaves templateItemid at 0,
                        // and the next click takes the first branch again.
                        templateItemid = ((FakturaData)lstProdukter.SelectedItem).id;
                        txtProdukt.Text = ((FakturaData)lstProdukter.SelectedItem).Description;
                        cmbYdelse.SelectedValue = ((FakturaData)lstProdukter.SelectedItem).Ydelse;
                        txtAntal.Text = ((FakturaData)lstProdukter.SelectedItem).Count;
                        txtPris.Text = ((FakturaData)lstProdukter.SelectedItem).Price;
                        lstProdukter.Items.RemoveAt(lstProdukter.SelectedIndex);

                    }
                }
                else
                {

                    lstProdukter.SelectedItem = ((Button)sender).DataContext;
                    templateItemid = ((FakturaData)lstProdukter.SelectedItem).id;
                    txtProdukt.Text = ((FakturaData)lstProdukter.SelectedItem).Description;
                    cmbYdelse.SelectedValue = ((FakturaData)lstProdukter.SelectedItem).Ydelse;
                    txtAntal.Text = ((FakturaData)lstProdukter.SelectedItem).Count;
                    txtPris.Text = ((FakturaData)lstProdukter.SelectedItem).Price;
                    lstProdukter.Items.RemoveAt(lstProdukter.SelectedIndex);
                }
            }
            else
            {
                // An item is already loaded. It must be valid so it can be returned to the list
                // with its id before the clicked row replaces it.
                float f_antal;
                float f_pris;
                if (txtProdukt.Text != "" && txtProdukt.Text != "Produkt" &&
                    txtAntal.Text != "" && txtAntal.Text != "Antal" &&
                    txtPris.Text != "Pris" && txtPris.Text != "" &&
                    cmbYdelse.SelectedIndex > 0 && 
                    float.TryParse(txtAntal.Text.Replace('.', ','), out f_antal) &&
                    float.TryParse(txtPris.Text.Replace('.', ','), out f_pris))
                {
                    FakturaData item = new FakturaData();
                    item.Description = txtProdukt.Text;
                    if (templateItemid > 0)
                    {
                        item.id = templateItemid;
                        templateItemid = 0;
                    }
                    item.Count = f_antal.ToString("0.00");
                    item.Price = f_pris.ToString("0.00");
                    item.Ydelse = cmbYdelse.SelectedValue.ToString();
                    lstProdukter.Items.Add(item);
                    cmbYdelse.SelectedIndex = 0;
                    txtAntal.Text = "";
                    txtPris.Text = "";
                    txtProdukt.Text = "";

                    lstProdukter.SelectedItem = ((Button)sender).DataContext;
                    templateItemid = ((FakturaData)lstProdukter.SelectedItem).id;
                    txtProdukt.Text = ((FakturaData)lstProdukter.SelectedItem).Description;
                    cmbYdelse.SelectedValue = ((FakturaData)lstProdukter.SelectedItem).Ydelse;
                    txtAntal.Text = ((FakturaData)lstProdukter.SelectedItem).Count;
                    txtPris.Text = ((FakturaData)lstProdukter.SelectedItem).Price;
                    lstProdukter.Items.RemoveAt(lstProdukter.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// Fills lwTemp with the templates that match SearchTxttmp. The rows have only the name
        /// button, with no delete button. Each tooltip lists the template's invoice items, whatever
        /// its type.
        /// </summary>
        private void btnSearchtmp_Click(object sender, RoutedEventArgs e)
        {

            lwTemp.Children.Clear();

            template_factory t = new template_factory();
            templateitem_factory ti = new templateitem_factory();
            List<tblTemplate> templatelist = t.SearchTemplate(SearchTxttmp.Text);

            StackPanel SP = new StackPanel();

            foreach (tblTemplate item in templatelist)
            {
                Button b1 = new Button();
                b1.Name = "t_" + item.fldId;
                b1.Width = 300;
                b1.Height = 50;
                b1.FontSize = 20;
                b1.Margin = new Thickness(10, 10, 0, 0);
                string ProdukterStr = "";
                foreach (var i in ti.GetTemplateItemsByTemplateId(item.fldId))
                {
                    if (ProdukterStr != "")
                    {
                        ProdukterStr += Environment.NewLine;
                    }
                    ProdukterStr += i.fldItemName + " " + i.fldItemAntal + " " + i.fldItemType + " " + i.fldItemPris;
                }
                    
                b1.ToolTip = ProdukterStr;
                b1.Content = item.fldTemplateName;
                b1.HorizontalAlignment = HorizontalAlignment.Left;
                b1.Click += new RoutedEventHandler(B_Click);
                SP.Children.Add(b1);
            }
            lwTemp.Children.Add(SP);
        }

        /// <summary>
        /// Opens the journal popup empty. templateId 0 makes btn_JournalTemplate_Click insert.
        /// </summary>
        private void btnTemplateJournal_Click(object sender, RoutedEventArgs e)
        {
            templateId = 0;
            AnimalJournalPopupName.Content = "Opret Dyre Journal skabelon";
            btn_JournalTemplate.Content = "Opret";
            txtJournalName.Text = "";
            AnimalJournaltxt.Text = "";
            JournalTemplatePopUp.IsOpen = true;
        }

        /// <summary>
        /// Saves a journal template when both name and text are non-blank. When editing, it updates
        /// the header and fetches the stored journal item; otherwise it inserts the header and uses
        /// the returned id. The item is then updated if it has a stored id, or inserted if not.
        /// Afterwards the list is rebuilt and templateId goes back to 0.
        /// </summary>
        private void btn_JournalTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (txtJournalName.Text.Trim() != "" && AnimalJournaltxt.Text.Trim() != "")
            {
                tblTemplate tmp = new tblTemplate();
                tblJournalTemplateItem itm = new tblJournalTemplateItem();
                Repo<tblTemplate> t_repo = new Repo<tblTemplate>();
                TemplateJournalItem_Factory tf = new TemplateJournalItem_Factory();
                tmp.fldTemplateCount = 0;
                tmp.fldTemplateDate = DateTime.Now;
                tmp.fldTemplateName = txtJournalName.Text;
                tmp.fldTemplateType = 1;
                if (templateId > 0)
                {
                    tmp.fldId = templateId;
                    t_repo.Update(tmp);
                    itm = tf.GetTemplateJournalItemByTemplateId(templateId);
                }
                else
                {
                    itm.tblTemplateId = t_repo.Insert(tmp);
                    templateId = itm.tblTemplateId;
                }
                // Set in both paths, so the item always points at the header saved above.
                itm.tblTemplateId = templateId;
                itm.fldText = AnimalJournaltxt.Text;
                // A fetched item carries its stored id and is updated; the new object made for a
                // created template is inserted.
                if (itm.fldId > 0)
                {
                    tf.Update(itm);
                }
                else
                {
                    tf.Insert(itm);
                }
                txtJournalName.Text = "";
                AnimalJournaltxt.Text = "";
                JournalTemplatePopUp.IsOpen = false;
                FillTemplateGrid();
                templateId = 0;
            }
        }

        /// <summary>
        /// Resetting templateId means the next save in any popup counts as a create unless an edit
        /// click sets it again.
        /// </summary>
        private void btn_JournalTemplateCancel_Click(object sender, RoutedEventArgs e)
        {
            templateId = 0;
            JournalTemplatePopUp.IsOpen = false;
        }

        private void btnDeepAdmin_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new DeepAdmin());
        }

        /// <summary>
        /// Deletes the template named in deleteid. The name is split at '_', so "D1_7" gives prefix
        /// "D1" and id 7. Child records go first: every invoice item for D1, the journal item for
        /// D2, and the recept item for any other prefix. The template itself is deleted after them.
        /// If the id does not parse, id stays 0.
        /// </summary>
        private void btnDeleteYes_Click(object sender, RoutedEventArgs e)
        {
            DeleteTemplatePopup.IsOpen = false;
            if(deleteid != null && deleteid.Length > 0)
            {
                string[] split = deleteid.Split('_');
                int id = 0;
                int.TryParse(split[1], out id);

                templateitem_factory ti = new templateitem_factory();
                TemplateJournalItem_Factory tjf = new TemplateJournalItem_Factory();
                template_factory tf = new template_factory();
                ReceptJournalItem_factory rjf = new ReceptJournalItem_factory();
                if (split[0] == "D1")
                {
                    foreach (var t in ti.GetTemplateItemsByTemplateId(id))
                    {
                        ti.Delete(t.fldId);
                    }
                }
                else if (split[0] == "D2")
                {
                    tjf.Delete(tjf.GetTemplateJournalItemByTemplateId(id).fldId);
                }
                else
                {
                    rjf.Delete(rjf.GetTemplateReceptItemByTemplateId(id).fldId);
                }
                tf.Delete(id);
            }
            // Cleared and redrawn in every case, so a later confirm click cannot reuse an old id.
            deleteid = "";
            FillTemplateGrid();
        }

        private void btnDeleteNo_Click(object sender, RoutedEventArgs e)
        {
            deleteid = "";
            DeleteTemplatePopup.IsOpen = false;
        }

        /// <summary>
        /// Opens the recept popup. templateId 0 makes btnReceptTemplate_Click insert.
        /// </summary>
        private void btnTemplateRecept_Click(object sender, RoutedEventArgs e)
        {
            templateId = 0;
            ReceptTemplatePopUp.IsOpen = true;
            lblRecept.Content = "Opret Recept skabelon";
            btnReceptTemplate.Content = "Opret";
        }

        /// <summary>
        /// Saves a recept template when all five boxes are non-blank. It follows the same create or
        /// update steps as the journal save, with type 2 and a recept item in place of a journal
        /// item. Afterwards it clears the boxes, rebuilds the list and resets templateId.
        /// </summary>
        private void btnReceptTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (txtReceptName.Text.Trim() != "" && txtRecept.Text.Trim() != "" && txtReceptDose.Text.Trim() != "" && txtReceptTime.Text.Trim() != "" && txtReceptFor.Text.Trim() != "")
            {
                tblTemplate tmp = new tblTemplate();
                TblTemplateRecept itm = new TblTemplateRecept();
                Repo<tblTemplate> t_repo = new Repo<tblTemplate>();
                ReceptJournalItem_factory tf = new ReceptJournalItem_factory();
                tmp.fldTemplateCount = 0;
                tmp.fldTemplateDate = DateTime.Now;
                tmp.fldTemplateName = txtReceptName.Text;
                tmp.fldTemplateType = 2;
                if (templateId > 0)
                {
                    tmp.fldId = templateId;
                    t_repo.Update(tmp);
                    itm = tf.GetTemplateReceptItemByTemplateId(templateId);
                }
                else
                {
                    itm.tblTemplateid = t_repo.Insert(tmp);
                    templateId = itm.tblTemplateid;
                }
                // Set in both paths, so the recept item points at the header saved above.
                itm.tblTemplateid = templateId;
                itm.fldRecept = txtRecept.Text;

                itm.fldDosis = txtReceptDose.Text;
                itm.fldVarighed = txtReceptTime.Text;
                itm.fldFor = txtReceptFor.Text;
                if (itm.fldId > 0)
                {
                    tf.Update(itm);
                }
                else
                {
                    tf.Insert(itm);
                }

                txtReceptName.Text = "";
                txtRecept.Text = "";
                txtReceptDose.Text = "";
                txtReceptTime.Text = "";
                txtReceptFor.Text = "";
                ReceptTemplatePopUp.IsOpen = false;
                FillTemplateGrid();
                templateId = 0;

            }
        }

        private void btnReceptTemplateCancel_Click(object sender, RoutedEventArgs e)
        {
            ReceptTemplatePopUp.IsOpen = false;
        }

        /// <summary>
        /// Writes the edited invoice text back into tblSettings row 2. It reads the row first so
        /// its other columns are kept by the update.
        /// </summary>
        private void btnFakturaUpdate_Click(object sender, RoutedEventArgs e)
        {
            PopupFakturaTekst.IsOpen = false;
            Repo<tblSettings> t_repo = new Repo<tblSettings>();
            tblSettings s = t_repo.Get(2);
            s.fldFakturaTekst = txtFakturaTekst.Text;
            t_repo.Update(s);
        }

        private void btnFakturaCancel_Click(object sender, RoutedEventArgs e)
        {
            PopupFakturaTekst.IsOpen = false;
        }

        /// <summary>
        /// Loads the stored text from tblSettings row 2 before opening, so the box shows the
        /// current value.
        /// </summary>
        private void btnFakturaPopup_Click(object sender, RoutedEventArgs e)
        {
            Repo<tblSettings> t_repo = new Repo<tblSettings>();
            txtFakturaTekst.Text = t_repo.Get(2).fldFakturaTekst;
            PopupFakturaTekst.IsOpen = true;
        }
    }
}
