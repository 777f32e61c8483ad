/*
 * Runs the clinic's jobs against a fresh database: each test makes the data-layer calls its screen
 * makes and asserts what that screen would show. Every test seeds rows through the DatabaseTest
 * helpers, with dates set as offsets from one fixed day, and then calls the factories in the order
 * the screens need. Links are deleted before the rows they point at, and a record is read with
 * Get, changed and written back whole with Update. Paging tests first ask for a page count and
 * then fetch the pages, numbered from one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Repository;
using Xunit;

namespace Repository.Tests
{
    /// <summary>
    /// One test a job of the program (jobs 2 to 34), through the data-layer calls its screen
    /// makes, in their order and with the screen's arguments.
    /// </summary>
    public class JobTests : DatabaseTest
    {
        /// <summary>
        /// All seeded dates are offsets from this one day, so the by-day, by-month and by-year
        /// queries can be told apart.
        /// </summary>
        private static readonly DateTime day = new DateTime(2026, 3, 10);

        [Fact]
        public void Job02_CalendarShowsTheDaysAppointmentsAndTheYears()
        {
            // Phone numbers are kept as one string joined by ';', and the screen shows the first
            // part.
            int c = Customer("Søren Hansen", "11111111;22222222");
            Appointment(c, day, new TimeSpan(10, 0, 0));
            // This booking is inserted after the 10:00 one, so the expected order shows that the
            // day's appointments come back sorted by time, not by insertion.
            Appointment(c, day, new TimeSpan(9, 5, 0));
            // A booking a year earlier stays out of the day's list but adds its year to GetYears,
            // which returns each year once, as a string, earliest first.
            Appointment(c, day.AddYears(-1), new TimeSpan(9, 0, 0));
            var repo = new appointment_Factory();

            var appointments = repo.GetAppointmentByDate(day);

            Assert.Equal(new[] { new TimeSpan(9, 5, 0), new TimeSpan(10, 0, 0) }, appointments.Select(a => a.fldTime));
            Assert.Equal("Søren Hansen", appointments[0].fldName);
            Assert.Equal("11111111", appointments[0].fldPhone.Split(';')[0]);
            // The next day has no bookings, and Assert.Empty passes, so the query returns an empty
            // list, not null.
            Assert.Empty(repo.GetAppointmentByDate(day.AddDays(1)));
            Assert.Equal(new List<string> { "2025", "2026" }, repo.GetYears());
        }

        [Fact]
        public void Job03_CalendarSearchFindsByNameOrPhoneOrderedByDate()
        {
            int c = Customer("Søren Hansen", "11111111");
            // This booking is inserted before the earlier one, so the expected order shows that
            // the search sorts by date.
            Appointment(c, day.AddDays(2), new TimeSpan(9, 0, 0));
            Appointment(c, day, new TimeSpan(9, 0, 0));
            Appointment(Customer("Anna", "33333333"), day, new TimeSpan(8, 0, 0));
            var repo = new appointment_Factory();

            // The lowercase name still finds the capitalised customer, so the name match ignores
            // case.
            Assert.Equal(new[] { day, day.AddDays(2) }, repo.GetAppointmentByNameorPhone("søren").Select(a => a.fldDate));
            // Part of a phone number is enough, and only the other customer's booking matches it.
            Assert.Single(repo.GetAppointmentByNameorPhone("3333"));
        }

        [Fact]
        public void Job04_EditAppointmentChangesTimeTextAndAnimals()
        {
            int c = Customer("Søren", "11111111");
            int rex = Animal(c, "Rex"), mis = Animal(c, "Mis");
            int id = Appointment(c, day, new TimeSpan(9, 0, 0));
            var refs = new appointmentAnimalReferenceFactory();
            refs.Insert(new tblAppointments_AnimalReferences { tblAnimalfldId = rex, tblAppointmentsfldId = id });
            var repo = new appointment_Factory();

            tblAppointments appointment = repo.Get(id);
            var linked = repo.GetAnimalsByApointmentId(id);
            // The screen offers only those of the customer's animals that are not linked yet; Rex
            // is already linked, so only Mis is left.
            var offered = new Animal_Factory().GetAnimalsByUserId(appointment.tblCustomerfldId).Where(a => linked.All(l => l.fldId != a.fldId));
            Assert.Equal("Mis", Assert.Single(offered).fldName);

            appointment.fldDate = day.AddDays(1);
            appointment.fldText = "Kontrol";
            // A zero TimeSpan is stored like any other time, and the check below expects
            // TimeSpan.Zero back.
            appointment.fldTime = new TimeSpan();
            appointment.fldRowNumber = 3;
            new Repo<tblAppointments>().Update(appointment);
            // Links are replaced, not merged: all of the appointment's links are deleted first,
            // and then the chosen animals are inserted again.
            refs.DeleteReferenceByApointmentId(id);
            refs.Insert(new tblAppointments_AnimalReferences { tblAnimalfldId = mis, tblAppointmentsfldId = id });

            tblAppointments saved = repo.Get(id);
            Assert.Equal((day.AddDays(1), "Kontrol", 3, TimeSpan.Zero), (saved.fldDate, saved.fldText, saved.fldRowNumber, saved.fldTime));
            Assert.Equal("Mis", Assert.Single(repo.GetAnimalsByApointmentId(id)).fldName);
        }

        [Fact]
        public void Job05_DeleteAppointmentRemovesItAndItsLinks()
        {
            int c = Customer("Søren", "11111111");
            int id = Appointment(c, day, new TimeSpan(9, 0, 0));
            var refs = new appointmentAnimalReferenceFactory();
            refs.Insert(new tblAppointments_AnimalReferences { tblAnimalfldId = Animal(c, "Rex"), tblAppointmentsfldId = id });
            var repo = new appointment_Factory();

            // The links go first, before the appointment they point at.
            refs.DeleteReferenceByApointmentId(id);
            repo.Delete(id);

            // Get on a deleted id returns an empty record whose fldId is 0, not null, so callers
            // have to test the id.
            Assert.Equal(0, repo.Get(id).fldId);
            Assert.Empty(refs.GetAll());
            Assert.Empty(repo.GetAppointmentByDate(day));
        }

        [Fact]
        public void Job06_AnimalAddedFromCalendarIsLinkedByItsNewId()
        {
            int c = Customer("Søren", "11111111");
            int appointment = Appointment(c, day, new TimeSpan(9, 0, 0));

            // Insert returns the new row's id, and that id is used directly as the animal id of
            // the link.
            int id = new Repo<tblAnimal>().Insert(new tblAnimal { tblCustomerfldId = c, fldName = "Rex", fldRace = "Puddel", fldType = "Hund", fldBirthDate = "2020", fldEkstra = "", fldAnimalId = "" });
            new Repo<tblAppointments_AnimalReferences>().Insert(new tblAppointments_AnimalReferences { tblAnimalfldId = id, tblAppointmentsfldId = appointment });

            tblAnimalReturn linked = Assert.Single(new appointment_Factory().GetAnimalsByApointmentId(appointment));
            Assert.Equal((id, "Rex", "Hund"), (linked.fldId, linked.fldName, linked.fldType));
        }

        [Fact]
        public void Job07_BookAnAppointmentForAFoundOrNewCustomer()
        {
            int known = Customer("Søren", "11111111;22222222");
            // Searching by the second of the stored numbers still finds the customer, so the phone
            // search looks inside the ';'-joined string.
            Assert.Equal(known, new customer_factory().SearchCustomerByPHone("22222222").fldId);

            int id = new Repo<tblCustomer>().Insert(new tblCustomer { fldName = "Anna", fldAddress = "Gade 2;8000 Aarhus", fldPhone = "33333333;44444444", fldEmail = "", fldExtra = "", fldOffline = false });
            tblCustomer customer = ((Repo<tblCustomer>)new customer_factory()).Get(id);
            Assert.Equal(("Anna", "33333333;44444444"), (customer.fldName, customer.fldPhone));
            int animal = Animal(customer.fldId, "Mis");

            int appointment = new Repo<tblAppointments>().Insert(new tblAppointments { tblCustomerfldId = customer.fldId, fldText = "Vaccination", fldDate = day, fldTime = new TimeSpan(14, 30, 0) });
            new Repo<tblAppointments_AnimalReferences>().Insert(new tblAppointments_AnimalReferences { tblAnimalfldId = animal, tblAppointmentsfldId = appointment });

            // The new customer's name comes back with the booking, so the day query brings in the
            // customer's row.
            tblAppointmentReturn booked = Assert.Single(new appointment_Factory().GetAppointmentByDate(day));
            Assert.Equal(("Anna", new TimeSpan(14, 30, 0)), (booked.fldName, booked.fldTime));
            Assert.Single(new appointment_Factory().GetAnimalsByApointmentId(appointment));
        }

        [Fact]
        public void Job08_IncomeOfAMonthInPagesOfTwenty()
        {
            int c = Customer("Søren", "11111111");
            // Twenty-one invoices spread over five days of the same month. Only the first one
            // still has 25 owing, so 25 less has been paid in.
            for (int i = 0; i < 21; i++)
            {
                Faktura(c, (i + 1).ToString(), day.AddDays(i % 5), 125m, i == 0 ? 25m : 0m);
            }
            // A credit note with no customer on the same day. It adds a row and 50 to the paid
            // sum, but nothing to income, which counts only the type Faktura.
            Faktura(0, "99", day, 50m, 0m, "Kreditnota");
            // Dated a month later, so it falls outside the by-month query.
            Faktura(c, "100", day.AddMonths(1), 1000m, 0m);
            var ff = new Faktura_Factory();

            // The month holds 22 rows, and at 20 rows a page that makes 2 pages.
            int pageCount = ff.GetPageCount(day, Faktura_Factory.FakturaGetType.ByMonth, 20);
            var rows = new List<tblFakturaReturn>();
            for (int i = 1; i <= pageCount; i++)
            {
                rows.AddRange(ff.GetFakturasWithPaging(day, i, 20, Faktura_Factory.FakturaGetType.ByMonth));
            }

            Assert.Equal(2, pageCount);
            Assert.Equal(22, rows.Count);
            decimal income = rows.Where(f => f.fakturaType == "Faktura").Sum(f => f.fldPrice);
            decimal paid = rows.Sum(f => f.fldIndbetalt);
            Assert.Equal(21 * 125m, income);
            // The paid sum adds up fldIndbetalt: 21 × 125 = 2625 invoiced, less the 25 still
            // owing, plus the credit note's 50, gives 2650.
            Assert.Equal(21 * 125m - 25m + 50m, paid);
            // Payment id 1, the helper's default, reads back as Kontant.
            Assert.Equal("Kontant", rows[0].fldPayment);
        }

        [Fact]
        public void Job09_TickAnInvoiceAsChecked()
        {
            int id = Faktura(0, "1", day, 100m, 0m);
            var fct = new Faktura_Factory();

            // The invoice is read, changed and written back whole, and the check then reads it
            // through the by-day page.
            tblFaktura f = fct.Get(id);
            f.fldChecked = true;
            fct.Update(f);

            Assert.True(fct.GetFakturasWithPaging(day, 1, 20, Faktura_Factory.FakturaGetType.ByDay).Single().fldChecked);
        }

        [Fact]
        public void Job10_ExportByDayMonthYearAndWeek()
        {
            // An invoice at 15:00 still counts for its day, so the by-day search ignores the time
            // of day.
            Faktura(0, "1", new DateTime(2026, 3, 10, 15, 0, 0), 100m, 0m);
            Faktura(0, "2", new DateTime(2026, 3, 11), 100m, 0m);
            Faktura(0, "3", new DateTime(2026, 5, 1), 100m, 0m);
            Faktura(0, "4", new DateTime(2025, 3, 10), 100m, 0m);
            var ff = new Faktura_Factory();

            Assert.Equal("1", ff.SearchFakturaByDate(day, 0).Single().fldFakturanr);
            Assert.Equal(new[] { "1", "2" }, ff.GetFakturasByMonthAndYear(3, 2026).Select(f => f.fldFakturanr));
            // The year count of 3 leaves out the invoice from the year before.
            Assert.Equal(3, ff.GetFakturasByYear(2026).Count);
            // 10 and 11 March 2026 are a Tuesday and a Wednesday of week 11.
            Assert.Equal(2, ff.GetFakturasByWeek(11, 2026).Count);
            // Week 12 holds none of these invoices, so the result is an empty list.
            Assert.Empty(ff.GetFakturasByWeek(12, 2026));
        }

        [Fact]
        public void Job11_InvoiceTemplateCreatedAndEditedWithLines()
        {
            var t_repo = new Repo<tblTemplate>();
            var ti_repo = new Repo<tblTemplateItem>();
            int id = t_repo.Insert(new tblTemplate { fldTemplateName = "Vaccination", fldTemplateDate = DateTime.Now, fldTemplateType = 0 });
            // Quantities and prices are stored as strings in the Danish decimal form.
            int first = ti_repo.Insert(new tblTemplateItem { tblTemplateId = id, fldItemName = "Vaccine", fldItemAntal = "1,00", fldItemPris = "300,00", fldItemYdelse = "Ydelse", fldItemType = "" });
            int second = ti_repo.Insert(new tblTemplateItem { tblTemplateId = id, fldItemName = "Ormekur", fldItemAntal = "1,00", fldItemPris = "80,00", fldItemYdelse = "Vare", fldItemType = "" });
            var ti = new templateitem_factory();

            var items = ti.GetTemplateItemsByTemplateId(id);
            // The items come back in the order they were inserted.
            Assert.Equal(new[] { "Vaccine", "Ormekur" }, items.Select(i => i.fldItemName));

            // Update writes a whole object that is built anew with the template's id, so every
            // column has to be set again.
            t_repo.Update(new tblTemplate { fldId = id, fldTemplateName = "Vaccination hund", fldTemplateDate = DateTime.Now, fldTemplateType = 0 });
            ti_repo.Update(new tblTemplateItem { fldId = first, tblTemplateId = id, fldItemName = "Vaccine", fldItemAntal = "2,00", fldItemPris = "300,00", fldItemYdelse = "Ydelse", fldItemType = "" });
            ti_repo.Insert(new tblTemplateItem { tblTemplateId = id, fldItemName = "Klo", fldItemAntal = "1,00", fldItemPris = "50,00", fldItemYdelse = "Ydelse", fldItemType = "" });
            // Editing a template updates the lines it keeps, inserts the new ones and deletes the
            // removed ones. After these steps only Vaccine at 2,00 and Klo are left.
            ti_repo.Delete(second);

            Assert.Equal("Vaccination hund", t_repo.Get(id).fldTemplateName);
            Assert.Equal(new[] { "Vaccine 2,00", "Klo 1,00" }, ti.GetTemplateItemsByTemplateId(id).Select(i => i.fldItemName + " " + i.fldItemAntal));
        }

        [Fact]
        public void Job12_JournalTemplateCreatedAndEdited()
        {
            var tf = new TemplateJournalItem_Factory();
            // Template type 1 marks a journal template, which holds a single journal item.
            int id = new Repo<tblTemplate>().Insert(new tblTemplate { fldTemplateName = "Kontrol", fldTemplateType = 1, fldTemplateDate = DateTime.Now });
            tf.Insert(new tblJournalTemplateItem { tblTemplateId = id, fldText = "Alt fint" });

            // The item is found by its template's id, changed, and written back with Update.
            tblJournalTemplateItem itm = tf.GetTemplateJournalItemByTemplateId(id);
            itm.fldText = "Alt fint, kom igen om et år";
            tf.Update(itm);

            Assert.Equal("Alt fint, kom igen om et år", Assert.Single(tf.GetAll()).fldText);
        }

        [Fact]
        public void Job13_ReceptTemplateCreatedAndEdited()
        {
            var tf = new ReceptJournalItem_factory();
            // Type 2 marks a recept template. Its one item carries the recept, the dose, the
            // duration and the kind of animal.
            int id = new Repo<tblTemplate>().Insert(new tblTemplate { fldTemplateName = "Antibiotika", fldTemplateType = 2, fldTemplateDate = DateTime.Now });
            tf.Insert(new TblTemplateRecept { tblTemplateid = id, fldRecept = "Amoxicillin", fldDosis = "1 tablet", fldVarighed = "7 dage", fldFor = "Hund" });

            TblTemplateRecept itm = tf.GetTemplateReceptItemByTemplateId(id);
            itm.fldDosis = "2 tabletter";
            tf.Update(itm);

            TblTemplateRecept saved = tf.GetTemplateReceptItemByTemplateId(id);
            Assert.Equal(("Amoxicillin", "2 tabletter", "7 dage", "Hund"), (saved.fldRecept, saved.fldDosis, saved.fldVarighed, saved.fldFor));
        }

        [Fact]
        public void Job14_DeleteTemplatesWithTheirItems()
        {
            var ti = new templateitem_factory();
            var tjf = new TemplateJournalItem_Factory();
            var rjf = new ReceptJournalItem_factory();
            var tf = new template_factory();
            int invoice = Template("Faktura", 0), journal = Template("Journal", 1), recept = Template("Recept", 2);
            ti.Insert(new tblTemplateItem { tblTemplateId = invoice, fldItemName = "A" });
            ti.Insert(new tblTemplateItem { tblTemplateId = invoice, fldItemName = "B" });
            tjf.Insert(new tblJournalTemplateItem { tblTemplateId = journal, fldText = "Tekst" });
            rjf.Insert(new TblTemplateRecept { tblTemplateid = recept, fldRecept = "R" });

            // Each template's items are deleted before the template itself. An invoice template
            // can hold many items; in this test the journal and recept templates hold one each.
            foreach (var t in ti.GetTemplateItemsByTemplateId(invoice))
            {
                ti.Delete(t.fldId);
            }
            tf.Delete(invoice);
            tjf.Delete(tjf.GetTemplateJournalItemByTemplateId(journal).fldId);
            tf.Delete(journal);
            rjf.Delete(rjf.GetTemplateReceptItemByTemplateId(recept).fldId);
            tf.Delete(recept);

            // After these deletions every template table is empty.
            Assert.Empty(tf.GetAll());
            Assert.Empty(ti.GetAll());
            Assert.Empty(tjf.GetAll());
            Assert.Empty(rjf.GetAll());
        }

        [Fact]
        public void Job15_SearchTemplatesOfAnyType()
        {
            Template("Vaccination", 0);
            Template("Vaccinationsjournal", 1);
            Template("Ormekur", 2);

            // The search ignores case and template type: "vacc" matches the names of type 0 and
            // type 1, but not Ormekur.
            Assert.Equal(new[] { "Vaccination", "Vaccinationsjournal" }, new template_factory().SearchTemplate("vacc").Select(t => t.fldTemplateName));
        }

        [Fact]
        public void Job16_FindDeletedCustomers()
        {
            // The third argument sets fldOffline, and offline customers are the deleted ones that
            // this search finds.
            int deleted = Customer("Søren Gammel", "11111111", true);
            Customer("Søren Ny", "22222222");
            var c = new customer_factory();

            // One match in pages of ten gives one page, and the customer who is not deleted is
            // left out.
            int pagecount = c.SeachDeletedCustomersPageCount("søren", 10);
            var found = c.SearchDeletedCustomers("søren", 1, 10);

            Assert.Equal(1, pagecount);
            Assert.Equal(deleted, Assert.Single(found).fldId);
            // The address keeps its ';'-joined parts, and the screen shows the first of them.
            Assert.Equal("Vej 1", found[0].fldAddress.Split(';')[0]);
        }

        [Fact]
        public void Job17_InvoiceTextIsKeptInSettingsRowTwo()
        {
            var t_repo = new Repo<tblSettings>();
            // The invoice text lives in the settings row with id 2, which a fresh database already
            // holds.
            tblSettings s = t_repo.Get(2);
            s.fldFakturaTekst = "Betales inden 8 dage";
            t_repo.Update(s);

            Assert.Equal("Betales inden 8 dage", t_repo.Get(2).fldFakturaTekst);
        }

        [Fact]
        public void Job18_MailSettingsKeepTheOtherColumns()
        {
            var repo = new Repo<tblSettings>();
            // The archive password is read first, so the check can show that saving the mail
            // columns leaves it unchanged.
            string password = repo.Get(2).fldArkivPwd;

            tblSettings s = repo.Get(2);
            s.fldEmailAdresse = "klinik@example.org";
            s.fldEmailPassword = "hemmelig";
            s.fldSmtp = "localhost";
            s.fldSmtpPort = "587";
            s.fldId = 2;
            repo.Update(s);

            tblSettings saved = repo.Get(2);
            Assert.Equal(("klinik@example.org", "hemmelig", "localhost", "587", password), (saved.fldEmailAdresse, saved.fldEmailPassword, saved.fldSmtp, saved.fldSmtpPort, saved.fldArkivPwd));
        }

        [Fact]
        public void Job19_ArchiveSearchesEveryPageWithArchivedCustomers()
        {
            // Twelve Hansen customers, every other one offline. With the archive flag set to true,
            // the search finds all twelve across two pages of ten, and never Jensen.
            for (int i = 0; i < 12; i++)
            {
                Customer("Hansen " + i, "1000000" + i, i % 2 == 0);
            }
            Customer("Jensen", "20000000");
            var repo = new customer_factory();

            var found = new List<tblCustomerReturn>();
            int maxnum = repo.SeachCustomers2PageCount("hansen", 10, true);
            for (int i = 1; i <= maxnum; i++)
            {
                found.AddRange(repo.SearchCustomers2("hansen", i, 10, true));
            }

            Assert.Equal(2, maxnum);
            // Counting distinct ids shows that all twelve customers turn up across the two pages.
            Assert.Equal(12, found.Select(f => f.fldId).Distinct().Count());
        }

        [Fact]
        public void Job20_ArchivePasswordChangesFromTheEmptyOne()
        {
            var repo = new Repo<tblSettings>();
            tblSettings ep = repo.Get(2);
            // A fresh database starts with this value in fldArkivPwd, and the update below
            // replaces it.
            Assert.Equal("ddHWQWo+Hkpvqub91Wjhyo9tfYkkOcA1jSPF4wInH8U=", ep.fldArkivPwd);

            ep.fldArkivPwd = "nyt-hash";
            repo.Update(ep);

            Assert.Equal("nyt-hash", repo.Get(2).fldArkivPwd);
        }

        [Fact]
        public void Job21_JournalSearchPagesOfSixCarryTheOwner()
        {
            int owner = Customer("Søren", "11111111");
            int rex = Animal(owner, "Rex");
            var jf = new journalFactory();
            for (int i = 0; i < 7; i++)
            {
                // Seven journals for one animal, on seven days in a row.
                jf.Insert(new tblJournal { tblAnimalfldId = rex, fldDate = day.AddDays(i), fldTekst = "Besøg " + i });
            }

            // An empty search term returns every journal.
            var journals = jf.SearchJournals("");
            // Pages hold six rows: 7 / 6 = 1, plus 1 for the remainder of 1, gives 2 pages.
            int lastPage = journals.Count / 6 + (journals.Count % 6 > 0 ? 1 : 0);

            Assert.Equal(2, lastPage);
            // The newest date comes first, so the visit inserted last is at index 0.
            Assert.Equal("Besøg 6", journals[0].fldTekst);
            // The oldest row still carries the animal's name and the owner's name and id.
            Assert.Equal(("Rex", "Søren", owner), (journals[6].fldAnimalName, journals[6].fldOwnerName, journals[6].tblCustomerfldId));
        }

        [Fact]
        public void Job22_UnpaidInvoicesInPagesOfFourteen()
        {
            int c = Customer("Søren", "11111111;22222222");
            // Fifteen invoices for one customer, each with payment id 4 and 10 still owing.
            for (int i = 1; i <= 15; i++)
            {
                Faktura(c, i.ToString(), day, 100m, 10m, payment: 4);
            }
            // One more invoice with no customer. Invoice 17 below has nothing left to pay, so it
            // is not counted.
            Faktura(0, "16", day, 100m, 10m, payment: 4);
            Faktura(c, "17", day, 100m, 0m);
            var ff = new Faktura_Factory();

            // GetCount counts the 16 invoices that still have money owing, not all 17 rows.
            int count = ff.GetCount();
            var page1 = ff.GetAllUnpaidFakturasWithPaging(1, 14, 0, false);
            var page2 = ff.GetAllUnpaidFakturasWithPaging(2, 14, 0, false);

            Assert.Equal(16, count);
            Assert.Equal(14, page1.Count);
            // Page one holds fourteen rows, from invoice 16 down to 3, and page two holds the last
            // two, newest first.
            Assert.Equal(new[] { "2", "1" }, page2.Select(f => f.fldFakturanr));
            // An invoice with customer id 0 gets an empty name, not null.
            Assert.Equal((0, ""), (page1[0].tblCustomerfldId, page1[0].fldName));
            // Payment id 4 reads back as Ikke Betalt.
            Assert.Equal("Ikke Betalt", new Repo<tblPayment>().Get(page1[0].tblPaymentfldId).fldPayment);
            Assert.Equal("Søren", page1[1].fldName);
        }

        [Fact]
        public void Job23_PartPaymentLowersTheRestAndAPaidInvoiceLeaves()
        {
            int id = Faktura(Customer("Søren", "11111111"), "1", day, 500m, 500m, payment: 4);
            // The payment names other than Ikke Betalt. A name's position in this list plus one is
            // used as its payment id.
            var types = new Repo<tblPayment>().GetAll().Select(p => p.fldPayment).Where(p => p != "Ikke Betalt").ToList();
            var f = new Repo<tblFaktura>();

            foreach (decimal amount in new[] { 200m, 300m })
            {
                tblFaktura faktura = f.Get(id);
                var bet = new tblBetaling { tblFakturaid = faktura.fldId, fldBeloeb = amount, fldDate = DateTime.Now, fldPayment = types.IndexOf("MobilePay") + 1 };
                // The new rest is stored both on the payment row and on the invoice: 500 − 200 =
                // 300, then 300 − 300 = 0.
                bet.fldRestBeloeb = faktura.fldRestBetaling = faktura.fldRestBetaling - amount;
                new Repo<tblBetaling>().Insert(bet);
                f.Update(faktura);
                // The invoice stays in the unpaid count while 300 is left and drops out at 0, even
                // though its own payment id stays at 4.
                Assert.Equal(amount == 200m ? 1 : 0, new Faktura_Factory().GetCount());
            }

            var payments = new Repo<tblBetaling>().GetAll();
            Assert.Equal(new[] { 300m, 0m }, payments.Select(p => p.fldRestBeloeb));
            // The id taken from the list position reads back as MobilePay.
            Assert.Equal("MobilePay", new Repo<tblPayment>().Get(payments[0].fldPayment).fldPayment);
        }

        [Fact]
        public void Job24_InvoiceKnowsItsPdfFile()
        {
            int id = Faktura(0, "42", day, 100m, 100m);

            Assert.Equal("Faktura42.pdf", new Repo<tblFaktura>().Get(id).fldFile);
        }

        [Fact]
        public void Job25_ReceptTemplatesListSearchAndFillTheForm()
        {
            int used = Template("Antibiotika stærk", 2);
            // A second recept template, whose count starts at 1, and a journal template that the
            // type filter leaves out.
            Template("Antibiotika mild", 2, 1);
            Template("Antibiotika journal", 1);
            new ReceptJournalItem_factory().Insert(new TblTemplateRecept { tblTemplateid = used, fldRecept = "Amoxicillin", fldDosis = "1", fldVarighed = "7 dage", fldFor = "Hund" });
            var TYFac = new template_factory();

            Assert.Equal(2, TYFac.GetAllByType(2).Count);
            // Each call raises the template's count, so after two calls the used template stands
            // at 2 against the other's 1.
            TYFac.UpdateCount(used);
            TYFac.UpdateCount(used);
            TblTemplateRecept rec = new ReceptJournalItem_factory().GetTemplateReceptItemByTemplateId(used);

            // The search ignores case and returns only type 2, with the used template first.
            Assert.Equal(new[] { "Antibiotika stærk", "Antibiotika mild" }, TYFac.SearchTemplateByType("antibiotika", 2).Select(t => t.fldTemplateName));
            Assert.Equal("Amoxicillin", rec.fldRecept);
            // Asking for the journal item of a template that has none returns a record with null
            // text, not null.
            Assert.Null(new TemplateJournalItem_Factory().GetTemplateJournalItemByTemplateId(used).fldText);
        }

        [Fact]
        public void Job26_PharmacyNamesAreSuggested()
        {
            var apoFac = new apotek_factory();
            apoFac.Insert(new tblApotek { fldApotek = "Løve Apotek" });
            apoFac.Insert(new tblApotek { fldApotek = "Svane Apotek" });

            // A suggestion is any name whose lowercase form begins with what was typed.
            var names = apoFac.GetAll().Select(a => a.fldApotek).Where(n => n.ToLower().StartsWith("lø"));

            Assert.Equal("Løve Apotek", Assert.Single(names));
        }

        [Fact]
        public void Job27_ReceptFindsOwnerAnimalAndNewestJournal()
        {
            int owner = Customer("Søren", "11111111");
            // An offline customer with the same name stays out of the recept search.
            Customer("Gammel Søren", "22222222", true);
            int rex = Animal(owner, "Rex");
            var jf = new journalFactory();
            jf.Insert(new tblJournal { tblAnimalfldId = rex, fldDate = day, fldTekst = "Ny" });
            jf.Insert(new tblJournal { tblAnimalfldId = rex, fldDate = day.AddDays(-30), fldTekst = "Gammel" });

            // Only the customer who is not offline comes back.
            var customers = new customer_factory().SearchCustomersByPhoneANDName("søren", 0, false);
            var animals = new Animal_Factory().GetAnimalsByUserId(customers[0].fldId);

            Assert.Equal(owner, Assert.Single(customers).fldId);
            // The newest journal is chosen by date, not by insertion order: Ny is dated 30 days
            // after Gammel, though it was inserted first.
            Assert.Equal("Ny", jf.GetNewestJournalByAnimalId(Assert.Single(animals).fldId).fldTekst);
        }

        [Fact]
        public void Job28_ReceptTextsAreKeptOnceForSuggestions()
        {
            var facAuto = new Autocomplete_Factory();
            foreach (string text in new[] { "Amoxicillin", "Amoxicillin" })
            {
                // A text is stored only if it is under 500 characters and not yet kept for type 2,
                // so the repeated Amoxicillin is stored once.
                if (text.Length < 500 && !facAuto.Checkifexists(text, 2))
                {
                    facAuto.Insert(new tblAutocomplete { fldText = text, fldType = 2 });
                }
            }

            Assert.Single(facAuto.GetAll());
            // The check is made per type, so the same text is not found under type 1.
            Assert.False(facAuto.Checkifexists("Amoxicillin", 1));
        }

        [Fact]
        public void Job29_SavingAReceptStoresANewPharmacyOnce()
        {
            var apoFac = new apotek_factory();
            foreach (string typed in new[] { "Løve Apotek ", "løve apotek" })
            {
                // The check treats the lowercase spelling as the same pharmacy, and the name is
                // stored trimmed, so a single row remains.
                if (!apoFac.Checkifexists(typed))
                {
                    apoFac.Insert(new tblApotek { fldApotek = typed.Trim() });
                }
            }

            Assert.Equal("Løve Apotek", Assert.Single(apoFac.GetAll()).fldApotek);
        }

        [Fact]
        public void Job30_SmsListsShowNewestFirstWithTheCustomer()
        {
            int c = Customer("Søren", "11111111");
            var received = new Repo<tblSMSBesked>();
            // Two received messages two hours apart, and the later one has to come first.
            received.Insert(new tblSMSBesked { fldCustomerid = c, fldtlf = "11111111", fldBesked = "Første", fldDate = day });
            received.Insert(new tblSMSBesked { fldCustomerid = c, fldtlf = "11111111", fldBesked = "Anden", fldDate = day.AddHours(2) });
            new Repo<tblSMSBeskedSent>().Insert(new tblSMSBeskedSent { fldCustomerid = c, fldtlf = "11111111", fldBesked = "Husk tid", fldDate = day });
            var smsbeskedFac = new smsBeskedFactory();

            // With 24 both messages come back, and with 1 only the newest.
            var newest = smsbeskedFac.GetNewestReceivedMessages(24);
            var sent = Assert.Single(smsbeskedFac.GetNewestSentMessages(24));

            Assert.Equal(new[] { "Anden", "Første" }, newest.Select(m => m.fldBesked));
            // The date comes back as a string made by DateTime.ToString under the Danish culture,
            // and the customer's name is joined in.
            Assert.Equal(("Søren", c, day.AddHours(2).ToString()), (newest[0].fldCustomerName, newest[0].fldCustomerid, newest[0].fldDate));
            Assert.Equal(("Husk tid", "Søren"), (sent.fldBesked, sent.fldCustomerName));
            Assert.Single(smsbeskedFac.GetNewestReceivedMessages(1));
        }

        [Fact]
        public void Job31_SmsTextsAreKeptInSmsSettingsRowOne()
        {
            var fac = new Repo<tblSmsSettings>();
            // The SMS texts live in the SMS settings row with id 1.
            tblSmsSettings smsSetting = fac.Get(1);
            smsSetting.fldVaccinationText = "Husk vaccination\nHilsen klinikken";
            fac.Update(smsSetting);
            // The row is read again before the second change, so the second change is saved on a
            // fresh copy of it.
            smsSetting = fac.Get(1);
            smsSetting.fldSmsText = "Husk din tid";
            fac.Update(smsSetting);

            Assert.Equal(("Husk vaccination\nHilsen klinikken", "Husk din tid"), (fac.Get(1).fldVaccinationText, fac.Get(1).fldSmsText));
        }

        [Fact]
        public void Job32_AutoSmsSwitches()
        {
            var _settingRepo = new Repo<tblSmsSettings>();
            tblSmsSettings settings = _settingRepo.Get(1);
            // Both automatic switches start off in a fresh database.
            Assert.False(settings.fldAutoSendReminders || settings.fldAutoSendVaccination);
            settings.fldAutoSendVaccination = true;
            settings.fldAutoSendReminders = false;
            _settingRepo.Update(settings);

            Assert.Equal((true, false), (_settingRepo.Get(1).fldAutoSendVaccination, _settingRepo.Get(1).fldAutoSendReminders));
        }

        [Fact]
        public void Job33_MassSmsQueuesOneRowPerDistinctValidNumber()
        {
            Customer("A", "11111111;22222222");
            Customer("B", "11111111");
            Customer("C", "123");
            Customer("D", "33333333");
            var phoneList = new HashSet<string>();
            var smsFac = new massSmsFactory();
            // One item object is reused for every row, with its customer and phone set anew before
            // each insert.
            var massSmsItem = new tblMassSms { fldMessage = "Lukket i morgen", fldDateTime = DateTime.Now, fldSent = false };

            foreach (tblCustomer customer in new customer_factory().GetAll())
            {
                massSmsItem.fldCustomerId = customer.fldId;
                // Only a customer's first number is used, and it is trimmed.
                massSmsItem.fldPhone = customer.fldPhone.Split(';')[0].Trim();
                // A number is queued only if it has eight characters and HashSet.Add reports it as
                // new. B's number repeats A's and C's is too short, which leaves two rows.
                if (massSmsItem.fldPhone.Length == 8 && phoneList.Add(massSmsItem.fldPhone))
                {
                    smsFac.Insert(massSmsItem);
                }
            }

            var rows = smsFac.GetAll();
            Assert.Equal(new[] { "11111111", "33333333" }, rows.Select(r => r.fldPhone));
            Assert.All(rows, r => Assert.Equal("Lukket i morgen", r.fldMessage));
        }

        [Fact]
        public void Job34_CustomerScreenShowsTheCustomerAndAnimals()
        {
            int id = Customer("Søren", "11111111;22222222");
            Animal(id, "Rex");
            Animal(Customer("Anna", "33333333"), "Mis");

            tblCustomer customer = new Repo<tblCustomer>().Get(id);

            // The address and the phone come back as the stored ';'-joined strings, and splitting
            // them is left to the screen.
            Assert.Equal(("Søren", "Vej 1;8000 Aarhus", "11111111;22222222"), (customer.fldName, customer.fldAddress, customer.fldPhone));
            // Only the customer's own animal comes back; the other customer's Mis is left out.
            Assert.Equal("Rex", Assert.Single(new Animal_Factory().GetAnimalsByUserId(id)).fldName);
        }
    }
}
