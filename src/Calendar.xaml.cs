/*
 * Drives a WPF calendar screen that picks a year, month and day through buttons generated into
 * wpDays, and lays out that day's appointments, plus the next five days, as columns in the
 * lwCalendar grid. The selectedYear, selectedMonth and selectedDate fields hold the current day.
 * The year, month and day handlers update them and rebuild the buttons, and FillList reads them to
 * query the appointment repository, with AddItem building one expander per appointment. Each
 * expander's buttons carry customer and appointment ids in Tag; their handlers copy these into
 * selectedApointment and selectedCustomer before opening a popup, whose confirm handler writes
 * through the repositories and calls FillList again. Date buttons store a prefixed short-date
 * string in Tag, which Income turns into staticData.IncomeDate and IncomeType before switching to
 * the DateIncome screen.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Repository;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Datatmp = Klinik.Menu.AdminPage.Datatmp;

namespace Klinik.Menu
{
    /// <summary>
    /// Interaktionslogik für Calendar.xaml
    /// </summary>
    public partial class Calendar : UserControl
    {
        /// <summary>
        /// Year, month and day of the day shown first in the grid. The handlers that rebuild the
        /// day view always build it from these three fields, so they must together form a valid
        /// date.
        /// </summary>
        int selectedYear = 0;
        int selectedMonth = 0;
        int selectedDate = 0;
        /// <summary>
        /// Appointment id picked by the last delete, edit or create-animal button. The popup
        /// confirm handlers (btnDeleteOk_Click, AppointmentGem_Click, AnimalAdd_Click) read it, so
        /// it must be set before the popup opens.
        /// </summary>
        int selectedApointment = 0;
        /// <summary>
        /// Customer id from the last create-animal button, which AnimalAdd_Click uses as the owner
        /// of the new animal.
        /// </summary>
        int selectedCustomer = 0;

        public Calendar()
        {
            InitializeComponent();
            // A date left in staticData.IncomeDate is used once and then reset to MinValue.
            // Without one, today is used and also stored there, so the next Calendar built picks
            // it up from that field and clears it.
            if (staticData.IncomeDate != DateTime.MinValue)
            {
                selectedYear = staticData.IncomeDate.Year;
                btnYear.Content = selectedYear;
                selectedMonth = staticData.IncomeDate.Month;
                selectedDate = staticData.IncomeDate.Day;
                staticData.IncomeDate = DateTime.MinValue;
            }
            else
            {
                selectedYear = DateTime.Now.Year;
                btnYear.Content = selectedYear;
                selectedMonth = DateTime.Now.Month;
                selectedDate = DateTime.Now.Day;
                staticData.IncomeDate = new DateTime(selectedYear, selectedMonth, selectedDate);
            }
            // Only the month name is formatted here, so the fixed year has no effect. The name is
            // always Danish, whatever the current culture is.
            btnMonth.Content = new DateTime(2015, selectedMonth, 1).ToString("MMMM", System.Globalization.CultureInfo.CreateSpecificCulture("da-DK"));                                    
            wpDays.Children.Clear();
            // Builds one button per day of the selected month, the same layout that btnMonthClick
            // rebuilds. For example, February 2016 gives 29 buttons.
            for (int day = 1; day <= DateTime.DaysInMonth(selectedYear, selectedMonth); day++)
            {
                Button btnTag = new Button();
                // The tag is read back by btnDayClick on left click and by Income on right click.
                // Both parse it with the current culture, so the ToShortDateString output
                // round-trips.
                btnTag.Tag = "Day:" + new DateTime(selectedYear, selectedMonth, day).ToShortDateString();
                btnTag.Content = day;
                btnTag.FontSize = 18;
                btnTag.Width = 100;
                btnTag.Height = 30;
                btnTag.Margin = new Thickness(5);
                btnTag.Click += new RoutedEventHandler(btnDayClick);
                btnTag.MouseRightButtonUp += new MouseButtonEventHandler(Income);
                wpDays.Children.Add(btnTag);
            }
            // true asks FillList for six consecutive day columns starting at the selected day.
            FillList(new DateTime(selectedYear, selectedMonth, selectedDate),true);           
        }

        private void Wrapper_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Wrapper.Focus();
        }

        private void btnBack(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Default());
        }

        private void btnAppointment_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new CreateAppointment());
        }

        /// <summary>
        /// Shared by right-clicks on year, month and day buttons and by left-clicks on the date
        /// headers built in FillList. The tag prefix decides IncomeType: "Year" gives 1, "Month"
        /// gives 2, and anything else gives 3.
        /// </summary>
        private void Income(object sender, RoutedEventArgs e)
        {

            string tmptag = ((Button)sender).Tag.ToString();
            if (tmptag.Contains("Year"))
            {
                staticData.IncomeType = 1;
            }
            else if (tmptag.Contains("Month"))
            {
                staticData.IncomeType = 2;
            }
            else
            {
                staticData.IncomeType = 3;
            }
            // Removing every known prefix leaves only the short-date text, for example
            // "Month:15-03-2016" becomes "15-03-2016" under a culture with that short-date
            // pattern. Convert.ToDateTime then parses it with the current culture.
            tmptag = tmptag.Replace("Year:", "").Replace("Month:", "").Replace("Day:", "");
            staticData.IncomeDate = Convert.ToDateTime(tmptag);
            Switcher.Switch(new DateIncome());
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empty search text does nothing. Text that parses as a date shows that single day
                // (type false). Any other text is a name or phone search, and its results go to
                // the list overload of FillList, which groups them into columns by date.
                if (SearchTxt.Text != "")
                {
                    DateTime checkdate;
                    if (DateTime.TryParse(SearchTxt.Text, out checkdate))
                    {
                        FillList(checkdate, false);
                    }
                    else
                    {
                        appointment_Factory appointmentrepo = new appointment_Factory();
                        FillList(appointmentrepo.GetAppointmentByNameorPhone(SearchTxt.Text));
                    }
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Rebuilds the whole grid. Columns and children are cleared and a single row is re-added,
        /// so each call replaces the previous view. type true shows six days, and type false shows
        /// only the given date.
        /// </summary>
        private void FillList(DateTime date, bool type)
        {

            lwCalendar.Children.Clear();
            lwCalendar.RowDefinitions.Clear();
            lwCalendar.ColumnDefinitions.Clear();
            lwCalendar.RowDefinitions.Add(new RowDefinition());
            appointment_Factory appointmentrepo = new appointment_Factory();
            int j = 0;
            int Count = 1;

            if (type)
            {
                Count = 6;
            }
            // The repository is queried once per day, and AddDays moves across month and year
            // ends. For example, a start of 30 January gives columns for 30 January to 4 February.
            for (int i = 0; i < Count; i++)
            {
                System.Collections.Generic.List<tblAppointmentReturn> appointments = appointmentrepo.GetAppointmentByDate(date);
                Border border = new Border();
                border.BorderThickness = new Thickness(0, 0, 1, 0);
                border.BorderBrush = Brushes.Black;
                StackPanel sp = new StackPanel();
                Button dateButton = new Button();
                dateButton.Width = 260;
                dateButton.Height = 36;
                dateButton.Content = date.ToShortDateString();
                // The header button carries a "Day:" tag, so clicking a column's date goes to
                // Income with IncomeType 3 for that day.
                dateButton.Tag = "Day:" + date.ToShortDateString();
                dateButton.Background = new SolidColorBrush(Color.FromRgb(212, 212, 217));
                dateButton.Padding = new Thickness(0, 5, 0, 5);
                dateButton.FontSize = 16;
                dateButton.FontWeight = FontWeights.Bold;
                dateButton.Click += new RoutedEventHandler(Income);
                sp.Children.Add(dateButton);
                ColumnDefinition colDef = new ColumnDefinition();
                // Every column is 260 wide, fixed, so six days need 1560 units of width. The
                // 250-wide expanders fit inside.
                colDef.Width = new GridLength(260);
                lwCalendar.ColumnDefinitions.Add(colDef);
                for (int I = 0; I < appointments.Count; I++)
                {
                    // An appointment with a nonzero fldRowNumber is labelled with that number. A
                    // zero one is labelled with its time padded to HH:mm, so 9 h 5 min shows as
                    // "09:05".
                    string tekst = appointments[I].fldRowNumber.ToString();
                    if (appointments[I].fldRowNumber == 0)
                    {
                        tekst = String.Format("{0:00}", appointments[I].fldTime.Hours) + ":" + String.Format("{0:00}", appointments[I].fldTime.Minutes);
                    }
                    string phone = "";
                    if (appointments[I].fldPhone != null)
                    {
                        // Only the part before the first ';' is shown. For example, "a;b" shows
                        // "a", and a phone without ';' shows whole.
                        phone = appointments[I].fldPhone.Split(';')[0];
                    }
                    Expander ex = AddItem(appointments[I].tblCustomerfldId,appointments[I].fldId,appointments[I].fldName, phone, tekst, appointments[I].fldText);
                    // The expander's Tag repeats the appointment id that AddItem already stored in
                    // its buttons.
                    ex.Tag = appointments[I].fldId;               
                    sp.Children.Add(ex);
                }


                // j equals the index of the column definition just added, so each border lands in
                // its own day column.
                Grid.SetColumn(border, j);
                border.Child = sp;
                lwCalendar.Children.Add(border);
                j++;
                date = date.AddDays(1);
            }
        }

        /// <summary>
        /// Shows search results. A new column starts whenever an appointment's date differs from
        /// the one before, so dates are grouped only when equal dates are adjacent in the list. A
        /// date that comes back after another date gets a second column. An empty list leaves the
        /// grid with one row and no columns.
        /// </summary>
        private void FillList(System.Collections.Generic.List<tblAppointmentReturn> appointments)
        {

            lwCalendar.Children.Clear();
            lwCalendar.RowDefinitions.Clear();
            lwCalendar.ColumnDefinitions.Clear();
            lwCalendar.RowDefinitions.Add(new RowDefinition());
            // j starts at -1 so that the first date change moves it to column 0.
            int j = -1;
            // Searchdate starts at the default DateTime, so the first appointment normally opens
            // the first column and sets sp before it is used below.
            DateTime Searchdate = new DateTime();
            StackPanel sp = null;
            foreach (tblAppointmentReturn a in appointments)
            {
                if (Searchdate != a.fldDate)
                {
                    Searchdate = a.fldDate;
                    j++;

                    Border border = new Border();
                    border.BorderThickness = new Thickness(0, 0, 1, 0);
                    border.BorderBrush = Brushes.Black;
                    sp = new StackPanel();
                    // A new date starts a column of its own, which the later appointments of that
                    // date join. Search columns get a plain TextBlock header, so unlike the day
                    // view they carry no income link.
                    TextBlock DateTextBlock = new TextBlock();
                    DateTextBlock.Width = 260;
                    DateTextBlock.Text = Searchdate.ToShortDateString();
                    DateTextBlock.Background = new SolidColorBrush(Color.FromRgb(212, 212, 217));
                    DateTextBlock.Padding = new Thickness(0, 5, 0, 5);
                    DateTextBlock.TextAlignment = System.Windows.TextAlignment.Center;
                    DateTextBlock.FontSize = 16;
                    DateTextBlock.FontWeight = FontWeights.Bold;
                    sp.Children.Add(DateTextBlock);
                    ColumnDefinition colDef = new ColumnDefinition();
                    colDef.Width = new GridLength(260);
                    lwCalendar.ColumnDefinitions.Add(colDef);
                    Grid.SetColumn(border, j);
                    border.Child = sp;
                    lwCalendar.Children.Add(border);
                }
                string tekst = a.fldRowNumber.ToString();
                if (a.fldRowNumber == 0)
                {
                    tekst = String.Format("{0:00}", a.fldTime.Hours) + ":" + String.Format("{0:00}", a.fldTime.Minutes);
                }
                string phone = "";
                if (a.fldPhone != null)
                {
                    phone = a.fldPhone.Split(';')[0];
                }
                Expander ex = AddItem(a.tblCustomerfldId,a.fldId,a.fldName, phone, tekst, a.fldText);
                ex.Tag = a.fldId;            
                sp.Children.Add(ex);
            }
        }

        private void AnimalAddCancel_Buttom(object sender, RoutedEventArgs e)
        {
            AnimalAddPopUp.IsOpen = false;
        }

        /// <summary>
        /// Name, race, breed and birth date are required. Extra and chip may be empty. When a
        /// required field is blank, the popup stays open and nothing is saved.
        /// </summary>
        private void AnimalAdd_Click(object sender, RoutedEventArgs e)
        {
            if (AnimalAddName.Text != "" && AnimalAddRace.Text != "" && AnimalAddBreed.Text != "" && AnimalAddBorn.Text != "")
            {
                Repo<tblAnimal> rep1 = new Repo<tblAnimal>();
                tblAnimal animal = new tblAnimal();
                animal.tblCustomerfldId = selectedCustomer;
                animal.fldName = AnimalAddName.Text;
                animal.fldRace = AnimalAddRace.Text;
                // The text from the breed box is stored as fldType.
                animal.fldType = AnimalAddBreed.Text;
                animal.fldEkstra = AnimalAddExtra.Text;
                animal.fldBirthDate = AnimalAddBorn.Text;
                animal.fldAnimalId = AnimalAddChip.Text;
                // The id returned by Insert links the new animal to selectedApointment below. The
                // inputs are cleared first, so the popup opens empty next time.
                int id = rep1.Insert(animal);
                AnimalAddName.Text = "";
                AnimalAddRace.Text = "";
                AnimalAddBreed.Text = "";
                AnimalAddExtra.Text = "";
                AnimalAddBorn.Text = "";
                AnimalAddChip.Text = "";
                tblAppointments_AnimalReferences RF = new tblAppointments_AnimalReferences();
                Repo<tblAppointments_AnimalReferences> repoRF = new Repo<tblAppointments_AnimalReferences>();
                RF.tblAnimalfldId = id;
                RF.tblAppointmentsfldId = selectedApointment;
                repoRF.Insert(RF);
                AnimalAddPopUp.IsOpen = false;
                // Redraws the day view so the change shows. The animal link itself is not part of
                // the appointment card.
                FillList(new DateTime(selectedYear, selectedMonth, selectedDate),true);
            }
        }

        /// <summary>
        /// Builds one appointment card. The header shows the label (time or row number), name,
        /// first phone and text. The expanded content holds four icon buttons that pass ids through
        /// Tag: customer id, "customerId,appointmentId", appointment id, and appointment id. The
        /// click handlers parse these back.
        /// </summary>
        private Expander AddItem(int customerId,int appointmentId, string name, string phone, string time, string tekst)
        {
            // ArrowlessExpanderTemplate is looked up through FindResource, which searches up from
            // this control, so the resource must be defined where that search reaches.
            Expander expander = new Expander()
            {
                Style = (Style)this.FindResource("ArrowlessExpanderTemplate"),
                Background = new SolidColorBrush(Color.FromRgb(192, 192, 192)),
                Margin = new Thickness(0, 5, 0, 0),
                Width = 250
            };
            StackPanel headerPanel = new StackPanel();

            StackPanel timeAndName = new StackPanel();
            timeAndName.Orientation = Orientation.Horizontal;
            TextBlock timeText = new TextBlock();
            timeText.Height = 40;
            timeText.Width = 60;
            timeText.Background = new SolidColorBrush(Color.FromRgb(212, 212, 212));
            timeText.FontSize = 18;
            timeText.FontWeight = FontWeights.Bold;
            timeText.TextAlignment = System.Windows.TextAlignment.Center;
            timeText.Padding = new Thickness(0, 8, 0, 0);
            timeText.Text = time;
            timeAndName.Children.Add(timeText);
            StackPanel nameAndPhone = new StackPanel();
            TextBlock name1 = new TextBlock();
            name1.Margin = new Thickness(10, 0, 0, 0);
            name1.FontSize = 14;
            name1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            name1.Text = name;
            nameAndPhone.Children.Add(name1);
            name1 = new TextBlock();
            name1.Margin = new Thickness(10, 0, 0, 0);
            name1.FontSize = 14;
            name1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            name1.Text = phone;
            nameAndPhone.Children.Add(name1);
            timeAndName.Children.Add(nameAndPhone);
            headerPanel.Children.Add(timeAndName);

            TextBlock Taskdesc = new TextBlock();
            Taskdesc.Margin = new Thickness(5);
            Taskdesc.Padding = new Thickness(3);
            Taskdesc.Background = Brushes.White;
            Taskdesc.TextWrapping = TextWrapping.Wrap;
            Taskdesc.Text = tekst;
            Taskdesc.Width = 235;
            // The text box has a fixed 235 by 50 size. It wraps inside that box, so very long text
            // is cut off at the bottom.
            Taskdesc.Height = 50;

            headerPanel.Children.Add(Taskdesc);
            expander.Header = headerPanel;

            Grid buttonGrid = new Grid();
            buttonGrid.Height = 27;
            buttonGrid.Width = 248;
            buttonGrid.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
            buttonGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            buttonGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            RowDefinition rowD1 = new RowDefinition();
            rowD1.Height = new GridLength(27);
            buttonGrid.RowDefinitions.Add(rowD1);
            StackPanel sp1 = new StackPanel();
            // buttonGrid defines only one row. Grid places an out-of-range row index in the last
            // row, so sp1 ends up in row 0.
            Grid.SetRow(sp1, 1);
            sp1.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            sp1.Margin = new Thickness(2, 0, 2, 0);
            sp1.Orientation = Orientation.Horizontal;
            sp1.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            Button btnAdd = new Button();
            btnAdd.Height = 22;
            btnAdd.Width = 22;
            btnAdd.Margin = new Thickness(3, 0, 3, 0);
            // This is the only one of the four buttons given a Name, and its Tag is the bare
            // customer id read by btnGoToCustomer_Click.
            btnAdd.Name = "btnGoToCustomer";
            btnAdd.ToolTip = "Gå til kunde";
            btnAdd.Click += new RoutedEventHandler(btnGoToCustomer_Click);
            btnAdd.Tag = customerId;
            Image imageAdd = new Image();
            // Icons load from relative pack paths, so these images must be resources of the
            // application assembly.
            Uri uriAdd = new Uri("/Grafik/1440264313_vector_65_01.png", UriKind.Relative);
            imageAdd.Source = new BitmapImage(uriAdd);
            imageAdd.Margin = new Thickness(2);
            btnAdd.Content = imageAdd;
            sp1.Children.Add(btnAdd);

            btnAdd = new Button();
            // Both ids are joined with a comma. For example, customer 7 and appointment 42 give
            // "7,42", which btnCreateAnimal_Click splits back into index 0 (customer) and index 1
            // (appointment).
            btnAdd.Tag = customerId + "," + appointmentId;
            btnAdd.Height = 22;
            btnAdd.Width = 22;
            btnAdd.Margin = new Thickness(3, 0, 3, 0);
            btnAdd.ToolTip = "Opret dyr";
            btnAdd.Click += new RoutedEventHandler(btnCreateAnimal_Click);
            imageAdd = new Image();
            uriAdd = new Uri("/Grafik/1437678627_51.png", UriKind.Relative);
            imageAdd.Source = new BitmapImage(uriAdd);
            imageAdd.Margin = new Thickness(2);
            btnAdd.Content = imageAdd;
            sp1.Children.Add(btnAdd);

            btnAdd = new Button();
            btnAdd.Tag = appointmentId;
            btnAdd.Height = 22;
            btnAdd.Width = 22;
            btnAdd.Margin = new Thickness(3, 0, 3, 0);
            btnAdd.ToolTip = "Rediger aftale";
            btnAdd.Click += new RoutedEventHandler(btnEditAppointment_Click);
            imageAdd = new Image();
            uriAdd = new Uri("/Grafik/1479663475_edit2.png", UriKind.Relative);
            imageAdd.Source = new BitmapImage(uriAdd);
            imageAdd.Margin = new Thickness(2);
            btnAdd.Content = imageAdd;
            sp1.Children.Add(btnAdd);

            btnAdd = new Button();
            btnAdd.Click += new RoutedEventHandler(btnDeleteAppointment_Click);
            btnAdd.Tag = appointmentId;
            btnAdd.Height = 22;
            btnAdd.Width = 22;
            btnAdd.Margin = new Thickness(3, 0, 3, 0);
            btnAdd.ToolTip = "Slet aftale";
            imageAdd = new Image();
            uriAdd = new Uri("/Grafik/1437681767_Delete.png", UriKind.Relative);
            imageAdd.Source = new BitmapImage(uriAdd);
            imageAdd.Margin = new Thickness(2);
            btnAdd.Content = imageAdd;
            sp1.Children.Add(btnAdd);

            buttonGrid.Children.Add(sp1);
            expander.Content = buttonGrid;
            return expander;




        }

        /// <summary>
        /// Deletion is split in two steps. This handler only records the id and shows a
        /// confirmation with the appointment's date, loaded by a repository Get. btnDeleteOk_Click
        /// carries out the delete.
        /// </summary>
        private void btnDeleteAppointment_Click(object sender, RoutedEventArgs e)
        {
            selectedApointment = Convert.ToInt32(((Button)sender).Tag);
            appointment_Factory repo = new appointment_Factory();
            tbDelete.Text = "Er du sikker på du vil slette Aftale med Kunde, Den " + repo.Get(selectedApointment).fldDate.ToShortDateString();
            MyPopUp.IsOpen = true;
        }

        private void btnGoToCustomer_Click(object sender, RoutedEventArgs e)
        {
            // The customer id is passed through staticData.Id, which the CustomerInfo screen is
            // given no other way.
            staticData.Id = Convert.ToInt32(((Button)sender).Tag);

            Switcher.Switch(new CustomerInfo());
        }

        private void btnCreateAnimal_Click(object sender, RoutedEventArgs e)
        {
            string[] id = ((Button)sender).Tag.ToString().Split(',');
            selectedApointment = Convert.ToInt32(id[1]);
            selectedCustomer = Convert.ToInt32(id[0]);
            AnimalAddPopUp.IsOpen = true;

        }

        /// <summary>
        /// Fills the edit popup from the stored appointment. The time box shows the row number when
        /// it is above 0, and otherwise HH:mm. The list shows the animals already linked to the
        /// appointment. The combo box offers the customer's other animals after a "Vælg dyr"
        /// placeholder at index 0, tagged "0".
        /// </summary>
        private void btnEditAppointment_Click(object sender, RoutedEventArgs e)
        {
            selectedApointment = Convert.ToInt32(((Button)sender).Tag);
            EditPopUp.IsOpen = true;
            appointment_Factory repo = new appointment_Factory();
            tblAppointments tappoint = repo.Get(selectedApointment);

            if (tappoint.fldRowNumber > 0)
            {
                AppointmentTime.Text = tappoint.fldRowNumber.ToString();
            }
            else
            {
                AppointmentTime.Text = String.Format("{0:00}", tappoint.fldTime.Hours) + ":" + String.Format("{0:00}", tappoint.fldTime.Minutes);
            }
            // SelectedDate keeps the full stored DateTime, and AppointmentGem_Click writes back
            // whatever the picker holds.
            datePicker.SelectedDate = tappoint.fldDate;
            Appointmenttekst.Text = tappoint.fldText;
            ApointmentAnimalList.Items.Clear();
            System.Collections.Generic.List<tblAnimalReturn> references = repo.GetAnimalsByApointmentId(selectedApointment);
            foreach (tblAnimalReturn reference in references)
            {
                Datatmp row = new Datatmp();
                row.fldId = reference.fldId;
                row.ApointmentAddAnimalName = reference.fldName;
                row.AnimalRaceAddApointment = reference.fldType;
                row.fldReferenceId = reference.fldReferenceId;
                ApointmentAnimalList.Items.Add(row);
            }

            ApointmentAnimals.Items.Clear();   // Combobox cleaning
            Animal_Factory animalrepo = new Animal_Factory();
            ComboBoxItem comboItem = new ComboBoxItem();
            comboItem.Tag = "0";
            comboItem.Content = "Vælg dyr";
            ApointmentAnimals.Items.Add(comboItem);
            // An animal is left out of the combo box if any linked reference has the same fldId.
            // Each animal is thus offered in only one of the two lists.
            foreach (tblAnimal a in animalrepo.GetAnimalsByUserId(tappoint.tblCustomerfldId))
            {
                bool exist = false;
                foreach (tblAnimalReturn r in references)
                {
                    if (a.fldId == r.fldId)
                    {
                        exist = true;
                    }
                }
                if (!exist)
                {
                    comboItem = new ComboBoxItem();
                    comboItem.Tag = a.fldId.ToString();
                    comboItem.Content = a.fldName;
                    ApointmentAnimals.Items.Add(comboItem);

                }
            }

            // The placeholder is selected so the combo starts on "Vælg dyr".
            // ApointmentAnimalList_SelectionChanged ignores index 0.
            ApointmentAnimals.SelectedIndex = 0;
            
        }

        /// <summary>
        /// Moves the chosen combo box animal into the linked-animal list. The animal's name and
        /// type are loaded by the id converted from the combo's selected value. Nothing is saved
        /// until AppointmentGem_Click.
        /// </summary>
        private void ApointmentAnimalList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ApointmentAnimals.SelectedIndex > 0)
            {
                Datatmp move = new Datatmp();
                Repo<tblAnimal> rep = new Repo<tblAnimal>();
                move.fldId = Convert.ToInt32(ApointmentAnimals.SelectedValue);
                tblAnimal tmpAnimal = rep.Get(move.fldId);
                move.ApointmentAddAnimalName = tmpAnimal.fldName;
                move.AnimalRaceAddApointment = tmpAnimal.fldType;
                // Removing the item and going back to index 0 returns the combo to the
                // placeholder, so a later call with index 0 does nothing.
                ApointmentAnimals.Items.RemoveAt(ApointmentAnimals.SelectedIndex);
                ApointmentAnimals.SelectedIndex = 0;
                ApointmentAnimalList.Items.Add(move);
            }
        }

        /// <summary>
        /// Replaces the day buttons with one button per year from repo.GetYears(). Each tag keeps
        /// the selected month and clamps the day to that month in that year. For example, a
        /// selected 29 February gives 28 February for a common year.
        /// </summary>
        private void btnYear_Click(object sender, RoutedEventArgs e)
        {
            appointment_Factory repo = new appointment_Factory();
            wpDays.Children.Clear();
            foreach (string year in repo.GetYears())
            {
                Button btnTag = new Button();
                btnTag.Tag = "Year:" + new DateTime(Convert.ToInt32(year), selectedMonth, Math.Min(selectedDate, DateTime.DaysInMonth(Convert.ToInt32(year), selectedMonth))).ToShortDateString();
                btnTag.Content = year;
                btnTag.FontSize = 18;
                btnTag.Width = 100;
                btnTag.Height = 30;
                btnTag.Margin = new Thickness(5);
                btnTag.Click += new RoutedEventHandler(btnYearClick);
                btnTag.MouseRightButtonUp += new MouseButtonEventHandler(Income);
                wpDays.Children.Add(btnTag);
            }

        }
        /// <summary>
        /// Replaces the buttons with the twelve months, named in Danish. Each tag clamps the
        /// selected day to the month's length in the selected year. For example, day 31 gives 30
        /// for April.
        /// </summary>
        private void btnMonth_Click(object sender, RoutedEventArgs e)
        {
            wpDays.Children.Clear();
            for (int month = 1; month < 13; month++)
            {
                Button btnTag = new Button();
                btnTag.Content = new DateTime(2015, month, 1).ToString("MMMM", System.Globalization.CultureInfo.CreateSpecificCulture("da-DK"));
                btnTag.FontSize = 18;
                btnTag.Tag = "Month:" + new DateTime(selectedYear, month, Math.Min(selectedDate, DateTime.DaysInMonth(selectedYear, month))).ToShortDateString();
                btnTag.Width = 100;
                btnTag.Height = 30;
                btnTag.Margin = new Thickness(5);
                btnTag.Click += new RoutedEventHandler(btnMonthClick);
                btnTag.MouseRightButtonUp += new MouseButtonEventHandler(Income);
                wpDays.Children.Add(btnTag);
            }
        }

        private void btnYearClick(object sender, RoutedEventArgs e)
        {
            DateTime date;
            // Only the year is taken from the tag. The month stays as it was, the day is kept
            // valid for it (29 February becomes 28 in a common year), and the month buttons are
            // shown next.
            DateTime.TryParse(((Button)sender).Tag.ToString().Replace("Year:", ""), out date);
            selectedYear = date.Year;
            selectedDate = Math.Min(selectedDate, DateTime.DaysInMonth(selectedYear, selectedMonth));
            btnYear.Content = selectedYear;
            // Calling btnMonth_Click directly shows the month buttons for the new year, without a
            // real click.
            btnMonth_Click(this, new RoutedEventArgs());
        }
        /// <summary>
        /// Uses the parsed month only, clamps the selected day to it, and rebuilds the day buttons.
        /// The grid is not refilled until a day is clicked.
        /// </summary>
        private void btnMonthClick(object sender, RoutedEventArgs e)
        {
            DateTime date;
            DateTime.TryParse(((Button)sender).Tag.ToString().Replace("Month:", ""), out date);
            btnMonth.Content = new DateTime(2015, date.Month, 1).ToString("MMMM", System.Globalization.CultureInfo.CreateSpecificCulture("da-DK"));
            selectedMonth = date.Month;
            // Clamping keeps the three fields a valid date. For example, 31 January followed by a
            // switch to February 2016 gives 29.
            selectedDate = Math.Min(selectedDate, DateTime.DaysInMonth(selectedYear, selectedMonth));
            wpDays.Children.Clear();
            for (int day = 1; day <= DateTime.DaysInMonth(selectedYear, selectedMonth); day++)
            {
                Button btnTag = new Button();
                btnTag.Tag = "Day:" + new DateTime(selectedYear, selectedMonth, day).ToShortDateString();
                btnTag.Content = day;
                btnTag.FontSize = 18;
                btnTag.Width = 100;
                btnTag.Height = 30;
                btnTag.Margin = new Thickness(5);
                btnTag.Click += new RoutedEventHandler(btnDayClick);
                btnTag.MouseRightButtonUp += new MouseButtonEventHandler(Income);
                wpDays.Children.Add(btnTag);
            }
        }
        /// <summary>
        /// Only the day is taken from the tag, because year and month already match the shown
        /// buttons. Then the six-day view is rebuilt from that day.
        /// </summary>
        private void btnDayClick(object sender, RoutedEventArgs e)
        {
            DateTime date;
            DateTime.TryParse(((Button)sender).Tag.ToString().Replace("Day:", ""), out date);
            selectedDate = date.Day;
            FillList(new DateTime(selectedYear, selectedMonth, selectedDate),true);
        }

        private void btnDeleteOk_Click(object sender, RoutedEventArgs e)
        {
            MyPopUp.IsOpen = false;
            appointment_Factory repo = new appointment_Factory();
            appointmentAnimalReferenceFactory refrep = new appointmentAnimalReferenceFactory();
            // The animal references are removed before the appointment itself, so no link row is
            // left pointing at a deleted appointment.
            refrep.DeleteReferenceByApointmentId(selectedApointment);
            repo.Delete(selectedApointment);
            FillList(new DateTime(selectedYear, selectedMonth, selectedDate),true);
        }

        private void btnDeleteCancel_Click(object sender, RoutedEventArgs e)
        {
            MyPopUp.IsOpen = false;
        }

        private void AppointmentCancel_Click(object sender, RoutedEventArgs e)
        {
            EditPopUp.IsOpen = false;
        }

        /// <summary>
        /// The button sits inside a list row, and its DataContext is that row's Datatmp item.
        /// Selecting the item first lets SelectedIndex find it for removal. The animal goes back to
        /// the end of the combo box, after the placeholder.
        /// </summary>
        private void DeleteFromAnimalList_Button(object sender, RoutedEventArgs e)
        {
            ApointmentAnimalList.SelectedItem = ((Button)sender).DataContext;
            Datatmp move = (Datatmp)ApointmentAnimalList.SelectedItem;
            ComboBoxItem item = new ComboBoxItem();
            item.Tag = move.fldId.ToString();
            item.Content = move.ApointmentAddAnimalName;
            ApointmentAnimals.Items.Add(item);
            ApointmentAnimalList.Items.RemoveAt(ApointmentAnimalList.SelectedIndex);


        }

        /// <summary>
        /// Saving needs text, a time entry and a picked date. When any of them is missing, the
        /// popup stays open and nothing is written.
        /// </summary>
        private void AppointmentGem_Click(object sender, RoutedEventArgs e)
        {
            if (Appointmenttekst.Text != "" && AppointmentTime.Text != "")
            {
                if (datePicker.SelectedDate != null)
                {
                    Repo<tblAppointments> repo = new Repo<tblAppointments>();
                    tblAppointments tmp = repo.Get(selectedApointment);
                    tmp.fldDate = datePicker.SelectedDate.Value;
                    tmp.fldText = Appointmenttekst.Text;

                    // A '.' or ':' means a clock time, and "9.30" becomes "9:30", which is
                    // 09:30:00. A failed TryParse leaves a zero TimeSpan. The row number is set to
                    // 0, so the time label is used.
                    if (AppointmentTime.Text.Contains('.') || AppointmentTime.Text.Contains(':'))
                    {
                        TimeSpan tmptime;
                        if (AppointmentTime.Text.Contains('.'))
                        {
                            TimeSpan.TryParse(AppointmentTime.Text.Replace('.', ':'), out tmptime);
                        }
                        else
                        {
                            TimeSpan.TryParse(AppointmentTime.Text, out tmptime);
                        }
                        tmp.fldTime = tmptime;
                        tmp.fldRowNumber = 0;
                    }
                    else
                    {
                        int rowtime;
                        // A plain integer becomes the row number and zeroes the time. Text that is
                        // neither a time nor an integer leaves both stored values unchanged.
                        if (int.TryParse(AppointmentTime.Text, out rowtime))
                        {
                            tmp.fldTime = new TimeSpan();
                            tmp.fldRowNumber = rowtime;
                        }
                    }

                    repo.Update(tmp);
                    appointmentAnimalReferenceFactory refrep = new appointmentAnimalReferenceFactory();
                    // Links are replaced, not merged. All references of the appointment are
                    // deleted, then one is inserted for each animal now in the list, so animals
                    // removed in the popup lose their link.
                    refrep.DeleteReferenceByApointmentId(tmp.fldId);
                    foreach (Datatmp item in ApointmentAnimalList.Items)
                    {
                        tblAppointments_AnimalReferences reference = new tblAppointments_AnimalReferences();
                        reference.tblAnimalfldId = item.fldId;
                        reference.tblAppointmentsfldId = tmp.fldId;
                        refrep.Insert(reference);
                    }

                    EditPopUp.IsOpen = false;
                    // The view is rebuilt from the selected day, not from the appointment's new
                    // date. An appointment moved to another date stays visible only if that date
                    // falls within the six days shown.
                    FillList(new DateTime(selectedYear, selectedMonth, selectedDate),true);

                }
            }
        }
    }

}
