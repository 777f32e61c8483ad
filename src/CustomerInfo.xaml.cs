using System.Windows;
using System.Windows.Controls;
using Repository;

namespace Klinik.Menu
{
    /// <summary>
    /// Shows the customer whose id is in staticData.Id, with the customer's animals.
    /// </summary>
    public partial class CustomerInfo : UserControl
    {
        public CustomerInfo()
        {
            InitializeComponent();
            tblCustomer customer = new Repo<tblCustomer>().Get(staticData.Id);
            txtName.Text = customer.fldName;
            // The address is stored as "street;postcode town", and up to two phones joined by ';'.
            if (customer.fldAddress != null)
            {
                string[] address = customer.fldAddress.Split(';');
                txtAddress.Text = address[0];
                txtPostal.Text = address.Length > 1 ? address[1] : "";
            }
            if (customer.fldPhone != null)
            {
                txtPhone.Text = customer.fldPhone.Replace(";", " / ");
            }
            txtEmail.Text = customer.fldEmail;
            txtExtra.Text = customer.fldExtra;
            lstAnimals.ItemsSource = new Animal_Factory().GetAnimalsByUserId(customer.fldId);
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Default());
        }
    }
}
