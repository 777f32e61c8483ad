/*
 * Checks the repository's query rules through the factories and Repo<T>. Each test starts from a
 * database with only the seed rows, which the zero counts and single-row checks rely on. It adds
 * rows through the base class helpers (customers, invoices, templates, animals, appointments),
 * then compares the ids, counts, order or field values that come back. Two tests change shared
 * static state partway through: the week test sets CultureInfo.CurrentCulture and the seed test
 * extends Database.ConnectionString.
 */
using System;
using System.Globalization;
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    /// <summary>
    /// The rules the jobs rest on: paging, sorting, filters, periods, empty results and seeds.
    /// </summary>
    public class RuleTests : DatabaseTest
    {
        /// <summary>
        /// A fixed date so that the day, month and week queries have a known target, 10 March 2026.
        /// </summary>
        private static readonly DateTime day = new DateTime(2026, 3, 10);

        [Fact]
        public void PageCountsRoundUpAndPagesStopAtTheEnd()
        {
            var c = new customer_factory();
            var ff = new Faktura_Factory();
            // Zero matching rows give a page count of 0, not 1, and page 1 comes back empty rather
            // than failing; "hansen" is lowercase so the search must also match "Hansen".
            Assert.Equal(0, c.SeachCustomers2PageCount("hansen", 10, false));
            Assert.Empty(c.SearchCustomers2("hansen", 1, 10, false));
            Assert.Equal(0, ff.GetPageCount(day, Faktura_Factory.FakturaGetType.ByDay, 20));

            for (int i = 0; i < 10; i++)
            {
                Customer("Hansen " + i, "1000000" + i);
                // A customer id of 0 stores an invoice with no customer; 10 invoices on the same
                // day fill exactly one page of 10.
                Faktura(0, i.ToString(), day, 10m, 0m);
            }
            Assert.Equal(1, c.SeachCustomers2PageCount("hansen", 10, false));
            Assert.Equal(1, ff.GetPageCount(day, Faktura_Factory.FakturaGetType.ByDay, 10));

            Customer("Hansen 10", "10000010");
            Faktura(0, "10", day, 10m, 0m);
            // The 11th row rounds the count up: 11 rows at 10 per page give 2 pages, page 2 holds
            // one row and page 3 is empty.
            Assert.Equal(2, c.SeachCustomers2PageCount("hansen", 10, false));
            Assert.Equal(2, ff.GetPageCount(day, Faktura_Factory.FakturaGetType.ByDay, 10));
            Assert.Equal(10, c.SearchCustomers2("hansen", 1, 10, false).Count);
            Assert.Single(c.SearchCustomers2("hansen", 2, 10, false));
            Assert.Empty(c.SearchCustomers2("hansen", 3, 10, false));
            Assert.Single(ff.GetFakturasWithPaging(day, 2, 10, Faktura_Factory.FakturaGetType.ByDay));
        }

        /// <summary>
        /// Sort codes traced from the three invoices below: 0 is the invoice number compared as a
        /// number (9 &lt; 10 &lt; 100, where text order would give 10,100,9), 1 is the customer
        /// name (Anna, Bo, Carl), 2 is the date (day-1, day, day+1) and 3 is the price (50, 75.5,
        /// 300).
        /// </summary>
        [Theory]
        [InlineData(0, true, "9,10,100")]
        [InlineData(0, false, "100,10,9")]
        [InlineData(1, true, "10,9,100")]
        [InlineData(1, false, "100,9,10")]
        [InlineData(2, true, "100,9,10")]
        [InlineData(2, false, "10,9,100")]
        [InlineData(3, true, "9,100,10")]
        [InlineData(3, false, "10,100,9")]
        public void UnpaidInvoicesSortByEachColumnBothWays(int sort, bool asc, string expected)
        {
            // Each rest is 1 so all three count as unpaid and appear in the list.
            Faktura(Customer("Bo", "11111111"), "9", day, 50m, 1m);
            Faktura(Customer("Anna", "22222222"), "10", day.AddDays(1), 300m, 1m);
            Faktura(Customer("Carl", "33333333"), "100", day.AddDays(-1), 75.5m, 1m);

            // A page size of 14 holds all three rows, so only the order is tested.
            var rows = new Faktura_Factory().GetAllUnpaidFakturasWithPaging(1, 14, sort, asc);

            Assert.Equal(expected, string.Join(",", rows.Select(f => f.fldFakturanr)));
        }

        [Fact]
        public void UnpaidMeansRestAboveZero()
        {
            // Rests of 0.01, 0 and -5 mark the boundary: only a rest above zero counts as unpaid,
            // and GetCount counts those same rows.
            Faktura(0, "1", day, 100m, 0.01m);
            Faktura(0, "2", day, 100m, 0m);
            Faktura(0, "3", day, 100m, -5m);
            var ff = new Faktura_Factory();

            Assert.Equal(1, ff.GetCount());
            tblFakturaReturn unpaid = Assert.Single(ff.GetAllUnpaidFakturasWithPaging(1, 14, 0, false));
            // fldIndbetalt is expected to be price minus rest, 100 - 0.01 = 99.99.
            Assert.Equal(("1", 0.01m, 99.99m), (unpaid.fldFakturanr, unpaid.fldRestBetaling, unpaid.fldIndbetalt));
        }

        [Fact]
        public void InvoiceWithoutCustomerHasEmptyNameAndPhone()
        {
            // Payment id 2 maps to "Dankort" through the seeded payment rows checked at the end of
            // this class.
            Faktura(0, "1", day, 100m, 100m, "Faktura", 2);

            tblFakturaReturn f = Assert.Single(new Faktura_Factory().SearchFakturaByDate(day, 0));

            Assert.Equal((0, "", "", "Dankort"), (f.tblCustomerfldId, f.fldName, f.fldPhone, f.fldPayment));
            // fldDate is a string formatted by ToShortDateString, so its text depends on the
            // current culture.
            Assert.Equal(day.ToShortDateString(), f.fldDate);
        }

        [Fact]
        public void InvoicesByDayCanBeLimitedToOneCustomer()
        {
            int søren = Customer("Søren", "11111111");
            Faktura(søren, "1", day, 100m, 0m);
            Faktura(Customer("Anna", "22222222"), "2", day, 100m, 0m);

            // The second argument limits the search to one customer id, and 0 returns every
            // customer's invoices for that day.
            Assert.Equal("1", Assert.Single(new Faktura_Factory().SearchFakturaByDate(day, søren)).fldFakturanr);
            Assert.Equal(2, new Faktura_Factory().SearchFakturaByDate(day, 0).Count);
        }

        [Fact]
        public void PeriodsEndBeforeTheNextDayMonthAndYear()
        {
            // 23:59 on 31 March must still fall on that day, while the invoice at midnight on 1
            // April belongs to the next day and month.
            Faktura(0, "1", new DateTime(2026, 3, 31, 23, 59, 0), 100m, 0m);
            Faktura(0, "2", new DateTime(2026, 4, 1), 100m, 0m);
            Faktura(0, "3", new DateTime(2027, 1, 1), 100m, 0m);
            var ff = new Faktura_Factory();

            Assert.Equal("1", Assert.Single(ff.GetFakturasWithPaging(new DateTime(2026, 3, 31), 1, 20, Faktura_Factory.FakturaGetType.ByDay)).fldFakturanr);
            // Any date inside a month selects the whole month, and any date inside a year selects
            // the whole year, so 2 March and 7 July work as well as the first day.
            Assert.Equal("1", Assert.Single(ff.GetFakturasWithPaging(new DateTime(2026, 3, 2), 1, 20, Faktura_Factory.FakturaGetType.ByMonth)).fldFakturanr);
            Assert.Equal(new[] { "1", "2" }, ff.GetFakturasWithPaging(new DateTime(2026, 7, 7), 1, 20, Faktura_Factory.FakturaGetType.ByYear).Select(f => f.fldFakturanr));
            // The argument order is month first, then year.
            Assert.Equal("2", Assert.Single(ff.GetFakturasByMonthAndYear(4, 2026)).fldFakturanr);
        }

        [Fact]
        public void WeekNumbersFollowTheCurrentCulture()
        {
            // Under da-DK (Monday, first four-day week) 1-3 January 2027 are still week 53, and
            // 1-2 January 2022 fall in week 52 like the end of December 2022.
            Faktura(0, "1", new DateTime(2027, 1, 1), 100m, 0m);
            Faktura(0, "2", new DateTime(2027, 1, 4), 100m, 0m);
            Faktura(0, "3", new DateTime(2022, 1, 2), 100m, 0m);
            // The 15 June invoice lies in another week of 2022 and must not match week 52.
            Faktura(0, "4", new DateTime(2022, 6, 15), 100m, 0m);
            Faktura(0, "5", new DateTime(2022, 12, 31), 100m, 0m);
            // The same factory is used before and after the culture switch, so the week is worked
            // out from the current culture on each call, not when the factory is made.
            var ff = new Faktura_Factory();

            Assert.Equal("1", Assert.Single(ff.GetFakturasByWeek(53, 2027)).fldFakturanr);
            Assert.Equal("2", Assert.Single(ff.GetFakturasByWeek(1, 2027)).fldFakturanr);
            // Week 52 of 2022 gathers both 2 January and 31 December, so the year is matched on
            // the calendar year of each date.
            Assert.Equal(new[] { "3", "5" }, ff.GetFakturasByWeek(52, 2022).Select(f => f.fldFakturanr));

            // Under en-US (Sunday, the week of 1 January) 1 January 2027 is week 1 and 4 January
            // week 2.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal("1", Assert.Single(ff.GetFakturasByWeek(1, 2027)).fldFakturanr);
            Assert.Equal("2", Assert.Single(ff.GetFakturasByWeek(2, 2027)).fldFakturanr);
            // Week 53 of 2027 is now empty because the 1 January invoice moved to week 1; the same
            // stored rows give different answers per culture.
            Assert.Empty(ff.GetFakturasByWeek(53, 2027));
        }

        [Fact]
        public void MissingRowsGiveNewObjectsWithIdZero()
        {
            // Id 99 does not exist, so each lookup returns a new object with fldId 0 instead of
            // null.
            Assert.Equal(0, new Repo<tblCustomer>().Get(99).fldId);
            Assert.Equal(0, new appointment_Factory().Get(99).fldId);
            Assert.Equal(0, new journalFactory().GetNewestJournalByAnimalId(99).fldId);
            Assert.Equal(0, new customer_factory().SearchCustomerByPHone("99999999").fldId);
        }

        [Fact]
        public void PhoneSearchMatchesAWholeNumberOfAnActiveCustomer()
        {
            // One phone field holds two numbers separated by ';', and each must be found on its
            // own.
            int active = Customer("Søren", "11111111;22222222");
            Customer("Gammel", "33333333", true);
            var c = new customer_factory();

            Assert.Equal(active, c.SearchCustomerByPHone("11111111").fldId);
            Assert.Equal(active, c.SearchCustomerByPHone("22222222").fldId);
            // A partial number does not match, and an archived customer (third argument true) is
            // never returned.
            Assert.Equal(0, c.SearchCustomerByPHone("2222").fldId);
            Assert.Equal(0, c.SearchCustomerByPHone("33333333").fldId);
        }

        [Fact]
        public void CustomerSearchesFilterActiveArchivedAndDeleted()
        {
            int active = Customer("Ærø Hansen", "11111111");
            int archived = Customer("Anders Ærø", "22222222", true);
            Customer("Jensen", "33333333");
            var c = new customer_factory();

            // The search folds case for Æ and Ø as well as ASCII letters, so "ærø" and "ÆRØ" both
            // match "Ærø".
            Assert.Equal(new[] { active }, c.SearchCustomers2("ærø", 1, 10, false).Select(r => r.fldId));
            // With the last flag true the archived customer is included, and it is expected before
            // the active one.
            Assert.Equal(new[] { archived, active }, c.SearchCustomers2("ÆRØ", 1, 10, true).Select(r => r.fldId));
            Assert.Equal(new[] { archived }, c.SearchDeletedCustomers("ærø", 1, 10).Select(r => r.fldId));
            // SearchCustomers2 also matches on the phone field.
            Assert.Equal(new[] { archived }, c.SearchCustomers2("2222", 1, 10, true).Select(r => r.fldId));
            // The second argument behaves as a row offset: 0 returns both matches and 1 returns
            // one; true includes archived customers.
            Assert.Equal(2, c.SearchCustomersByPhoneANDName("ærø", 0, true).Count);
            Assert.Single(c.SearchCustomersByPhoneANDName("ærø", 1, true));
            Assert.Equal(active, Assert.Single(c.SearchCustomersByPhoneANDName("ærø", 0, false)).fldId);
        }

        [Fact]
        public void TemplateOfAnotherTypeGivesEmptyItems()
        {
            int journal = Template("Journal", 1);
            // The journal template gets an item so that a lookup ignoring the template type would
            // find a row.
            new TemplateJournalItem_Factory().Insert(new tblJournalTemplateItem { tblTemplateId = journal, fldText = "Tekst" });
            int recept = Template("Recept", 2);

            TblTemplateRecept r = new ReceptJournalItem_factory().GetTemplateReceptItemByTemplateId(journal);
            tblJournalTemplateItem j = new TemplateJournalItem_Factory().GetTemplateJournalItemByTemplateId(recept);

            // Asking for a template of the other type returns an empty object with id 0 and null
            // text.
            Assert.Equal((0, null), (r.fldId, r.fldRecept));
            Assert.Equal((0, null), (j.fldId, j.fldText));
        }

        [Fact]
        public void JournalSearchMatchesTextAnimalOrOwnerAndCarriesTheOwner()
        {
            // A customer without journals first, so no owner id equals a journal id.
            Customer("Jensen", "33333333");
            // Jensen takes a customer id first, so if ids are handed out in order the owner ids
            // run one ahead of the journal ids.
            int søren = Customer("Søren", "11111111");
            int anna = Customer("Anna", "22222222");
            var jf = new journalFactory();
            jf.Insert(new tblJournal { tblAnimalfldId = Animal(søren, "Rex"), fldDate = day, fldTekst = "Halter" });
            jf.Insert(new tblJournal { tblAnimalfldId = Animal(anna, "Mis"), fldDate = day, fldTekst = "Vaccination" });

            // Matches on the journal text, the animal name and the owner name in turn, each
            // ignoring case, and each row carries the owner's customer id.
            Assert.Equal(søren, Assert.Single(jf.SearchJournals("halter")).tblCustomerfldId);
            Assert.Equal(anna, Assert.Single(jf.SearchJournals("mis")).tblCustomerfldId);
            Assert.Equal(anna, Assert.Single(jf.SearchJournals("anna")).tblCustomerfldId);
        }

        [Fact]
        public void AppointmentsOfADayOrderByTimeThenQueueNumber()
        {
            int c = Customer("Søren", "11111111");
            // Arguments are customer, date, time, queue number and text.
            Appointment(c, day, new TimeSpan(9, 0, 0), 0, "Tid");
            Appointment(c, day, TimeSpan.Zero, 2, "Kø 2");
            // "Kø 1" has 13:00 in its date yet still comes first: ordering uses fldTime and then
            // the queue number, and the day match covers the whole date.
            Appointment(c, day.AddHours(13), TimeSpan.Zero, 1, "Kø 1");

            Assert.Equal(new[] { "Kø 1", "Kø 2", "Tid" }, new appointment_Factory().GetAppointmentByDate(day).Select(a => a.fldText));
        }

        [Fact]
        public void ReusedObjectInsertedTwiceGivesTwoRows()
        {
            var repo = new Repo<tblMassSms>();
            var item = new tblMassSms { fldPhone = "11111111", fldMessage = "Hej" };

            // Insert returns a new id each time instead of treating a second insert of the same
            // object as an update.
            int first = repo.Insert(item);
            int second = repo.Insert(item);

            Assert.NotEqual(first, second);
            // The new id is not written back into the object, which keeps fldId at 0.
            Assert.Equal(0, item.fldId);
            Assert.Equal(2, repo.GetAll().Count);
        }

        [Fact]
        public void ValuesKeepTheirTypesBothWays()
        {
            var repo = new Repo<tblFaktura>();
            DateTime when = new DateTime(2026, 3, 10, 14, 5, 30);
            // The values include seconds in the date, cents in the decimals, a true bool and a
            // null string, so each type's round trip is checked.
            int id = repo.Insert(new tblFaktura { fldFakturanr = null, fldDate = when, fldPrice = 1234.56m, fldRestBetaling = 0.5m, fldChecked = true });
            int appointment = Appointment(0, day, new TimeSpan(23, 59, 0));

            tblFaktura f = repo.Get(id);

            Assert.Equal((when, 1234.56m, 0.5m, true, null), (f.fldDate, f.fldPrice, f.fldRestBetaling, f.fldChecked, f.fldFakturanr));
            // A TimeSpan of 23:59 must read back unchanged.
            Assert.Equal(new TimeSpan(23, 59, 0), new Repo<tblAppointments>().Get(appointment).fldTime);
        }

        [Fact]
        public void SeedsAreThereAndASecondSchemaRunKeepsTheData()
        {
            // The four payment seeds have ids 1 to 4 in this order.
            Assert.Equal(new[] { "1 Kontant", "2 Dankort", "3 MobilePay", "4 Ikke Betalt" }, new Repo<tblPayment>().GetAll().Select(p => p.fldId + " " + p.fldPayment));
            // The seeded fldArkivPwd value is compared exactly as stored.
            Assert.Equal("ddHWQWo+Hkpvqub91Wjhyo9tfYkkOcA1jSPF4wInH8U=", Assert.Single(new Repo<tblSettings>().GetAll()).fldArkivPwd);
            Assert.Equal(2, new Repo<tblSettings>().GetAll()[0].fldId);
            Assert.Equal(1, Assert.Single(new Repo<tblSmsSettings>().GetAll()).fldId);

            var settings = new Repo<tblSettings>();
            tblSettings s = settings.Get(2);
            s.fldArkivPwd = "andet";
            settings.Update(s);
            // Adds a customer row so there is user data that a second schema run must keep.
            Customer("Søren", "11111111");
            // Another connection string for the same file runs the schema again.
            Database.ConnectionString += ";Cache=Shared";

            // The updated value survives, so the schema run does not reseed settings.
            Assert.Equal("andet", settings.Get(2).fldArkivPwd);
            Assert.Single(new Repo<tblCustomer>().GetAll());
            // Still four payment rows, so seeding does not duplicate them.
            Assert.Equal(4, new Repo<tblPayment>().GetAll().Count);
        }
    }
}
