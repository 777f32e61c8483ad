/*
 * A WPF form that books an appointment for one customer and links any number of that customer's
 * animals to it. The customer comes from staticData.Id when the form is built, from a phone
 * search, or from the new-customer popup, and each route stores the id in apointmentUserId and
 * refills the animal combo box. An animal is moved from the combo box into ApointmentAnimalList
 * when picked and moved back when deleted, so at any moment it sits in one of the two. Saving, and
 * adding an animal, do nothing until a customer id has been set; saving inserts the appointment
 * first and then one reference row per listed animal.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Repository;
using System.Diagnostics.Contracts;

namespace Klinik.Menu
{
    /// <summary>
    /// Interaction logic for CreateAppointment.xaml
    /// </summary>
    public partial class CreateAppointment : UserControl
    {
        /// <summary>
        /// Id of the chosen customer; it stays 0 until one is loaded, and Addbtn_Click and
        /// AnimalAdd_Click both require it to be above 0.
        /// </summary>
        private int apointmentUserId;

        /// <summary>
        /// Starts with today's date and empty fields; the customer block runs only when
        /// staticData.Id is positive and the lookup returns a row with a positive fldId.
        /// </summary>
        public CreateAppointment()
        {
            InitializeComponent();
            datePicker1.SelectedDate = DateTime.Now;
            ApointmentAnimalList.Items.Clear();
            ApointmentAddTexttxt.Text = "";
            ApointmentAddTimetxt.Text = "";
            ApointmentAddTlftxt.Text = "";
            ApointmentAddNametxt.Text = "";

            if (staticData.Id > 0)
            {
                tblCustomer c = new customer_factory().Get(staticData.Id);
                if (c.fldId > 0)
                {
                    apointmentUserId = c.fldId;
                    ApointmentAddNametxt.Text = c.fldName;


                    if (c.fldPhone != null)
                    {
                        // fldPhone can hold several numbers joined by ';' (as CostumerAdd_Click
                        // writes them), and only the first is shown; for "11111111;22222222" the
                        // box gets "11111111".
                        string[] phone = c.fldPhone.Split(';');
                        ApointmentAddTlftxt.Text = phone[0];
                    }

                    ApointmentAnimals.Items.Clear();
                    Animal_Factory factory = new Animal_Factory();

                    // Index 0 is a placeholder with Tag "0", which
                    // ApointmentAnimalList_SelectionChanged ignores because it acts only on an
                    // index above 0.
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Tag = "0";
                    comboBoxItem.Content = "Vælg dyr";
                    ApointmentAnimals.Items.Add(comboBoxItem);

                    foreach (tblAnimal a in factory.GetAnimalsByUserId(c.fldId))
                    {
                        comboBoxItem = new ComboBoxItem();
                        comboBoxItem.Tag = a.fldId.ToString();
                        comboBoxItem.Content = a.fldName;
                        ApointmentAnimals.Items.Add(comboBoxItem);
                    }
                    ApointmentAnimals.SelectedIndex = 0;
                    AddAnimal.Visibility = Visibility.Visible;
                }
            }
        }

        private void Wrapper_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Wrapper.Focus();
        }

        /// <summary>
        /// Cancelling the text event stops the input from reaching the box; the same pattern backs
        /// the time and price handlers below.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void TextBox_PreviewTextInputTime(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowedTime(e.Text);
        }

        /// <summary>
        /// The pattern is not anchored, so a piece of input passes if any one of its characters is
        /// a digit, dot or comma.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[0-9\\.,]");
            return regex.IsMatch(text);
        }

        /// <summary>
        /// Allows digits, dot and colon so a time such as 14.30 or 14:30, or a plain row number,
        /// can be typed.
        /// </summary>
        private static bool IsTextAllowedTime(string text)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[0-9\\.:]");
            return regex.IsMatch(text);
        }


        private void TextBox_PreviewTextInputPrice(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowedPrice(e.Text);
        }

        /// <summary>
        /// Like IsTextAllowed but also lets a minus sign through.
        /// </summary>
        private static bool IsTextAllowedPrice(string text)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[0-9\\.,-]");
            return regex.IsMatch(text);
        }

        private void btnBack(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Menu.Default());
        }

        /// <summary>
        /// Reads the combo box, not the list named in the handler; the selected value is converted
        /// to an int and used as the animal id to load its name and fldType into a Datatmp row.
        /// </summary>
        private void ApointmentAnimalList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ApointmentAnimals.SelectedIndex > 0)
            {
                AdminPage.Datatmp temp = new AdminPage.Datatmp();

                Repo<tblAnimal> repo = new Repo<tblAnimal>();
                temp.fldId = Convert.ToInt32(ApointmentAnimals.SelectedValue);
                tblAnimal pet = repo.Get(temp.fldId);
                temp.ApointmentAddAnimalName = pet.fldName;
                temp.AnimalRaceAddApointment = pet.fldType;
                // Removing the picked item and resetting to index 0 both raise SelectionChanged
                // again, but those events see an index of -1 or 0 and pass the guard without doing
                // anything.
                ApointmentAnimals.Items.RemoveAt(ApointmentAnimals.SelectedIndex);
                ApointmentAnimals.SelectedIndex = 0;
                ApointmentAnimalList.Items.Add(temp);
            }

        }

        /// <summary>
        /// Nothing is saved unless text, a date, a time entry and a customer are all present; a
        /// failed check leaves the form unchanged with no message.
        /// </summary>
        private void Addbtn_Click(object sender, RoutedEventArgs e)
        {
            if (ApointmentAddTexttxt.Text != "")
            {
                if (datePicker1.SelectedDate.HasValue && ApointmentAddTimetxt.Text != "" && apointmentUserId > 0)
                {
                    tblAppointments tempApointment = new tblAppointments();
                    tempApointment.tblCustomerfldId = apointmentUserId;
                    tempApointment.fldText = ApointmentAddTexttxt.Text;
                    tempApointment.fldDate = datePicker1.SelectedDate.Value;
                    // A dot or colon means a clock time: "14.30" becomes "14:30" and parses to
                    // 14:30:00 with row number 0. If parsing fails, TryParse leaves timeOfDay at
                    // zero, which is then stored.
                    if (ApointmentAddTimetxt.Text.Contains('.') || ApointmentAddTimetxt.Text.Contains(':'))
                    {
                        TimeSpan timeOfDay;
                        if (ApointmentAddTimetxt.Text.Contains('.'))
                        {
                            TimeSpan.TryParse(ApointmentAddTimetxt.Text.Replace('.', ':'), out timeOfDay);
                        }
                        else
                        {
                            TimeSpan.TryParse(ApointmentAddTimetxt.Text, out timeOfDay);
                        }
                        tempApointment.fldTime = timeOfDay;
                        tempApointment.fldRowNumber = 0;
                    }
                    else
                    {
                        // With no separator the entry is read as a row number, e.g. "3" gives
                        // fldRowNumber 3 and a zero time; if it does not parse as an int, neither
                        // field is set here.
                        int number;
                        if (Int32.TryParse(ApointmentAddTimetxt.Text, out number))
                        {
                            tempApointment.fldTime = new TimeSpan();
                            tempApointment.fldRowNumber = number;
                        }
                    }

                    // The new appointment's id returned by Insert is needed before the animal
                    // references can be written, so this insert must come first.
                    int newAppointmentId;
                    Repo<tblAppointments> appointmentRepo = new Repo<tblAppointments>();
                    newAppointmentId = appointmentRepo.Insert(tempApointment);
                    Repo<tblAppointments_AnimalReferences> referenceRepo = new Repo<tblAppointments_AnimalReferences>();

                    // One reference row is written per animal in the list; an empty list saves the
                    // appointment with no animals.
                    foreach (AdminPage.Datatmp a in ApointmentAnimalList.Items)
                    {
                        tblAppointments_AnimalReferences reference = new tblAppointments_AnimalReferences();
                        reference.tblAnimalfldId = a.fldId;
                        reference.tblAppointmentsfldId = newAppointmentId;
                        referenceRepo.Insert(reference);
                    }

                    Switcher.Switch(new Menu.Default());
                }
            }
        }

        /// <summary>
        /// The clicked button's DataContext is the Datatmp row it sits in; selecting it gives the
        /// index to remove.
        /// </summary>
        private void DeleteFromAnimalList_Button(object sender, RoutedEventArgs e)
        {
            ApointmentAnimalList.SelectedItem = ((Button)sender).DataContext;
            AdminPage.Datatmp tmp = (AdminPage.Datatmp)ApointmentAnimalList.SelectedItem;
            ComboBoxItem comboBoxItem = new ComboBoxItem();
            comboBoxItem.Tag = tmp.fldId.ToString();
            comboBoxItem.Content = tmp.ApointmentAddAnimalName;
            // The animal goes back to the end of the combo box, not to its earlier position.
            ApointmentAnimals.Items.Add(comboBoxItem);
            ApointmentAnimalList.Items.RemoveAt(ApointmentAnimalList.SelectedIndex);
        }

        /// <summary>
        /// Opens the add-animal popup with every field emptied.
        /// </summary>
        private void AddAnimal_Click(object sender, RoutedEventArgs e)
        {
            AnimalAddPopUp.IsOpen = true;

            AnimalAddName.Text = "";
            AnimalAddRace.Text = "";
            AnimalAddBreed.Text = "";
            AnimalAddBorn.Text = "";
            AnimalAddChip.Text = "";
            AnimalAddExtra.Text = "";
        }

        private void AnimalAdd_Click(object sender, RoutedEventArgs e)
        {
            // Name, race, breed and birth date are required, chip and extra are optional, and a
            // customer must be set; if any check fails the popup stays open.
            if (AnimalAddName.Text != "" && AnimalAddRace.Text != "" && AnimalAddBreed.Text != "" && AnimalAddBorn.Text != "" && apointmentUserId > 0)
            {
                Repo<tblAnimal> repo = new Repo<tblAnimal>();
                tblAnimal animal = new tblAnimal();

                animal.fldName = AnimalAddName.Text;
                animal.fldBirthDate = AnimalAddBorn.Text;
                animal.fldRace = AnimalAddRace.Text;
                // The breed box fills fldType, which is the value
                // ApointmentAnimalList_SelectionChanged shows as the race column.
                animal.fldType = AnimalAddBreed.Text;
                animal.fldAnimalId = AnimalAddChip.Text;
                animal.fldEkstra = AnimalAddExtra.Text;
                animal.tblCustomerfldId = apointmentUserId;
                repo.Insert(animal);

                AnimalAddName.Text = "";
                AnimalAddBorn.Text = "";
                AnimalAddRace.Text = "";
                AnimalAddBreed.Text = "";
                AnimalAddChip.Text = "";
                AnimalAddExtra.Text = "";

                // The combo box is rebuilt from the database so the new animal appears, with the
                // placeholder again at index 0. Animals already in the list stay out of it.
                ApointmentAnimals.Items.Clear();
                Animal_Factory factory = new Animal_Factory();

                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Tag = "0";
                comboBoxItem.Content = "Vælg dyr";
                ApointmentAnimals.Items.Add(comboBoxItem);

                foreach (tblAnimal a in factory.GetAnimalsByUserId(apointmentUserId))
                {
                    if (ApointmentAnimalList.Items.Cast<AdminPage.Datatmp>().Any(d => d.fldId == a.fldId))
                        continue;
                    comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Tag = a.fldId.ToString();
                    comboBoxItem.Content = a.fldName;
                    ApointmentAnimals.Items.Add(comboBoxItem);
                }
                ApointmentAnimals.SelectedIndex = 0;

                // The popup closes only after a successful insert.
                AnimalAddPopUp.IsOpen = false;
            }
        }

        /// <summary>
        /// Looks up a customer by the typed phone; when the result's fldId is not positive, the
        /// current customer, list and combo box are left as they were.
        /// </summary>
        private void SearchNumber_Click(object sender, RoutedEventArgs e)
        {
            tblCustomer tempCustomer = new Repository.customer_factory().SearchCustomerByPHone(ApointmentAddTlftxt.Text);
            if (tempCustomer.fldId > 0)
            {
                apointmentUserId = tempCustomer.fldId;
                if (tempCustomer.fldPhone != null)
                {
                    string[] phone = tempCustomer.fldPhone.Split(';');
                    ApointmentAddTlftxt.Text = phone[0];
                }

                ApointmentAddNametxt.Text = tempCustomer.fldName;

                // Animals picked for an earlier customer do not belong to this one.
                ApointmentAnimalList.Items.Clear();
                ApointmentAnimals.Items.Clear();
                Animal_Factory factory = new Animal_Factory();

                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Tag = "0";
                comboBoxItem.Content = "Vælg dyr";
                ApointmentAnimals.Items.Add(comboBoxItem);

                foreach (tblAnimal a in factory.GetAnimalsByUserId(tempCustomer.fldId))
                {
                    comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Tag = a.fldId.ToString();
                    comboBoxItem.Content = a.fldName;
                    ApointmentAnimals.Items.Add(comboBoxItem);
                }
                ApointmentAnimals.SelectedIndex = 0;
                AddAnimal.Visibility = Visibility.Visible;
            }

        }

        private void AnimalAddCancel_Click(object sender, RoutedEventArgs e)
        {
            AnimalAddPopUp.IsOpen = false;
        }

        private void btnNewCustomer_Click(object sender, RoutedEventArgs e)
        {
            CustomerAddPopUp.IsOpen = true;
        }

        /// <summary>
        /// Name, address, postal code and first phone are required; email, extra and the second
        /// phone may be empty.
        /// </summary>
        private void CostumerAdd_Click(object sender, RoutedEventArgs e)
        {
            if (CustomerAddName.Text != "" && CustomerAddAddress.Text != "" && CustomerAddPostal.Text != "" && CustomerAddTlf1.Text != "")
            {
                tblCustomer newCustomer = new tblCustomer();
                newCustomer.fldName = CustomerAddName.Text;
                // Address and postal code are stored in one field joined by ';', e.g. "Main St
                // 1;1234".
                newCustomer.fldAddress = CustomerAddAddress.Text + ";" + CustomerAddPostal.Text;
                newCustomer.fldEmail = CustomerAddEmail.Text;
                newCustomer.fldExtra = CustomerAddExtra.Text;
                newCustomer.fldOffline = false;

                Repo<tblCustomer> repo = new Repo<tblCustomer>();
                newCustomer.fldPhone = CustomerAddTlf1.Text;
                // A second phone is appended after ';', giving "11111111;22222222", the format the
                // phone boxes later split on.
                if (CustomerAddTlf2.Text != "")
                {
                    newCustomer.fldPhone += ";" + CustomerAddTlf2.Text;
                }
                // Insert's return value is used as the new customer's id, then the row is read
                // back by that id and its fields fill the form.
                apointmentUserId = repo.Insert(newCustomer);

                CustomerAddName.Text = "";
                CustomerAddAddress.Text = "";
                CustomerAddPostal.Text = "";
                CustomerAddEmail.Text = "";
                CustomerAddTlf1.Text = "";
                CustomerAddTlf2.Text = "";
                CustomerAddExtra.Text = "";

                CustomerAddPopUp.IsOpen = false;

                newCustomer = new customer_factory().Get(apointmentUserId);
                apointmentUserId = newCustomer.fldId;
                ApointmentAddNametxt.Text = newCustomer.fldName;
                if (newCustomer.fldPhone != null)
                    ApointmentAddTlftxt.Text = newCustomer.fldPhone.Split(';')[0];

                // A new customer owns none of the previously picked animals, so the list is
                // emptied and the combo box refilled from this customer's animals.
                ApointmentAnimalList.Items.Clear();
                ApointmentAnimals.Items.Clear();
                Animal_Factory factory = new Animal_Factory();

                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Tag = "0";
                comboBoxItem.Content = "Vælg dyr";
                ApointmentAnimals.Items.Add(comboBoxItem);

                foreach (tblAnimal a in factory.GetAnimalsByUserId(newCustomer.fldId))
                {
                    comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Tag = a.fldId.ToString();
                    comboBoxItem.Content = a.fldName;
                    ApointmentAnimals.Items.Add(comboBoxItem);
                }
                ApointmentAnimals.SelectedIndex = 0;
                AddAnimal.Visibility = Visibility.Visible;
            }
        }

        private void CostumerAddCancel_Click(object sender, RoutedEventArgs e)
        {
            CustomerAddPopUp.IsOpen = false;
        }
    }
}
