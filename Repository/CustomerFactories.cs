using System.Collections.Generic;

namespace Repository
{
    /// <summary>
    /// Customer searches. Text matches when the name or the phone field contains it, without
    /// regard to case. Pages are numbered from 1.
    /// </summary>
    public class customer_factory : Repo<tblCustomer>
    {
        private const string Match = "(contains(fldName, @p0) OR contains(fldPhone, @p0))";
        // @p1 is 1 for archived customers too, 0 for active ones only.
        private const string Active = " AND (@p1 = 1 OR fldOffline = 0)";
        private const string Deleted = " AND fldOffline = 1";
        private const string Columns = "SELECT fldId, fldName, fldAddress, fldPhone FROM tblCustomer WHERE ";
        private const string Page = " ORDER BY fldName, fldId LIMIT @p2 OFFSET @p3";

        public int SeachCustomers2PageCount(string text, int size, bool offlineToo)
        {
            return Database.PageCount(Database.Scalar("SELECT COUNT(*) FROM tblCustomer WHERE " + Match + Active, text, offlineToo), size);
        }

        public List<tblCustomerReturn> SearchCustomers2(string text, int page, int size, bool offlineToo)
        {
            return Database.Query(Columns + Match + Active + Page, Database.Read<tblCustomerReturn>, text, offlineToo, size, (page - 1) * size);
        }

        public int SeachDeletedCustomersPageCount(string text, int size)
        {
            return Database.PageCount(Database.Scalar("SELECT COUNT(*) FROM tblCustomer WHERE " + Match + Deleted, text), size);
        }

        public List<tblCustomerReturn> SearchDeletedCustomers(string text, int page, int size)
        {
            return Database.Query(Columns + Match + Deleted + Page, Database.Read<tblCustomerReturn>, text, null, size, (page - 1) * size);
        }

        /// <summary>
        /// The active customer one of whose ';'-separated numbers is the phone, else a new
        /// tblCustomer with fldId 0.
        /// </summary>
        public tblCustomer SearchCustomerByPHone(string phone)
        {
            return Database.First<tblCustomer>("SELECT * FROM tblCustomer WHERE fldOffline = 0 AND instr(';' || fldPhone || ';', ';' || @p0 || ';') > 0 ORDER BY fldId LIMIT 1", phone);
        }

        /// <summary>
        /// At most max customers by name; max 0 means no limit.
        /// </summary>
        public List<tblCustomerReturn> SearchCustomersByPhoneANDName(string text, int max, bool offlineToo)
        {
            return Database.Query(Columns + Match + Active + " ORDER BY fldName, fldId LIMIT @p2", Database.Read<tblCustomerReturn>, text, offlineToo, max > 0 ? max : -1);
        }
    }

    public class Animal_Factory : Repo<tblAnimal>
    {
        public List<tblAnimal> GetAnimalsByUserId(int customerId)
        {
            return Database.Query("SELECT * FROM tblAnimal WHERE tblCustomerfldId = @p0 ORDER BY fldId", Database.Read<tblAnimal>, customerId);
        }
    }

    public class journalFactory : Repo<tblJournal>
    {
        /// <summary>
        /// Journals whose text, animal name or owner name contains the text, newest first. An
        /// empty text gives every journal.
        /// </summary>
        public List<tblJournalReturn> SearchJournals(string text)
        {
            return Database.Query("SELECT j.fldId, j.fldDate, j.fldTekst, a.fldName AS fldAnimalName, c.fldName AS fldOwnerName, c.fldId AS tblCustomerfldId " +
                "FROM tblJournal j LEFT JOIN tblAnimal a ON a.fldId = j.tblAnimalfldId LEFT JOIN tblCustomer c ON c.fldId = a.tblCustomerfldId " +
                "WHERE @p0 = '' OR contains(j.fldTekst, @p0) OR contains(a.fldName, @p0) OR contains(c.fldName, @p0) ORDER BY j.fldDate DESC, j.fldId DESC",
                Database.Read<tblJournalReturn>, text ?? "");
        }

        /// <summary>
        /// The animal's newest journal, or a new tblJournal when it has none.
        /// </summary>
        public tblJournal GetNewestJournalByAnimalId(int animalId)
        {
            return Database.First<tblJournal>("SELECT * FROM tblJournal WHERE tblAnimalfldId = @p0 ORDER BY fldDate DESC, fldId DESC LIMIT 1", animalId);
        }
    }
}
