/*
 * Gives every repository test its own empty database file and the Danish culture, and offers
 * helpers that insert customers, animals, appointments, invoices and templates with fixed filler
 * values. xUnit builds a new instance of the test class for each test, so the constructor points
 * the static Database.ConnectionString at a new file before each test, and Dispose deletes that
 * file afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using Repository;
using Xunit;

// Database.ConnectionString is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Repository.Tests
{
    /// <summary>
    /// Each test gets a fresh database file in the temp folder, and the clinic's culture.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps every test's file apart from the files of other tests
        /// and earlier runs.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "klinik-test-" + Guid.NewGuid() + ".db");

        protected DatabaseTest()
        {
            // Pooling is turned off so that no pooled connection still holds the file open when
            // Dispose deletes it.
            Database.ConnectionString = "Data Source=" + file + ";Pooling=False";
            // The tests compare amounts written with a decimal comma, such as "1,00", and dates
            // turned into strings, so their expected values depend on this culture.
            CultureInfo.CurrentCulture = new CultureInfo("da-DK");
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        protected static int Customer(string name, string phone, bool offline = false)
        {
            // Every helper customer gets the same two-part address joined by ';', and the phone
            // string is stored exactly as it is given.
            return new Repo<tblCustomer>().Insert(new tblCustomer { fldName = name, fldAddress = "Vej 1;8000 Aarhus", fldPhone = phone, fldOffline = offline });
        }

        protected static int Animal(int customerId, string name)
        {
            return new Repo<tblAnimal>().Insert(new tblAnimal { tblCustomerfldId = customerId, fldName = name, fldType = "Hund", fldRace = "Puddel", fldBirthDate = "2020" });
        }

        protected static int Appointment(int customerId, DateTime date, TimeSpan time, int rowNumber = 0, string text = "Vaccination")
        {
            return new Repo<tblAppointments>().Insert(new tblAppointments { tblCustomerfldId = customerId, fldDate = date, fldTime = time, fldRowNumber = rowNumber, fldText = text });
        }

        /// <summary>
        /// The defaults give a plain invoice with payment id 1, which Job08 expects to read back as
        /// Kontant. The file name is built from the number, so number 42 gives Faktura42.pdf.
        /// </summary>
        protected static int Faktura(int customerId, string number, DateTime date, decimal price, decimal rest, string type = "Faktura", int payment = 1)
        {
            return new Faktura_Factory().Insert(new tblFaktura { tblCustomerfldId = customerId, tblPaymentfldId = payment, fldFakturanr = number, fldDate = date, fldPrice = price, fldRestBetaling = rest, fakturaType = type, fldFile = "Faktura" + number + ".pdf" });
        }

        protected static int Template(string name, int type, int count = 0)
        {
            return new template_factory().Insert(new tblTemplate { fldTemplateName = name, fldTemplateType = type, fldTemplateCount = count, fldTemplateDate = DateTime.Now });
        }
    }
}
