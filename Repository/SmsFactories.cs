using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Repository
{
    public class massSmsFactory : Repo<tblMassSms>
    {
    }

    /// <summary>
    /// The SMS lists. Their rows come from the SMS gateway; each gets the customer's name and its
    /// date and time in the current culture.
    /// </summary>
    public class smsBeskedFactory
    {
        private const string Newest = "SELECT s.fldCustomerid, c.fldName AS fldCustomerName, s.fldtlf, s.fldBesked, s.fldDate AS smsDate FROM {0} s " +
            "LEFT JOIN tblCustomer c ON c.fldId = s.fldCustomerid ORDER BY s.fldDate DESC, s.fldId DESC LIMIT @p0";

        private static R ReadSms<R>(SqliteDataReader reader) where R : tblSMSBeskedReturn, new()
        {
            R sms = Database.Read<R>(reader);
            sms.fldDate = reader.IsDBNull(4) ? "" : reader.GetDateTime(4).ToString();
            return sms;
        }

        public List<tblSMSBeskedReturn> GetNewestReceivedMessages(int count)
        {
            return Database.Query(string.Format(Newest, "tblSMSBesked"), ReadSms<tblSMSBeskedReturn>, count);
        }

        public List<tblSMSBeskedSentReturn> GetNewestSentMessages(int count)
        {
            return Database.Query(string.Format(Newest, "tblSMSBeskedSent"), ReadSms<tblSMSBeskedSentReturn>, count);
        }
    }

    public class apotek_factory : Repo<tblApotek>
    {
        /// <summary>
        /// Whether a pharmacy of that name is stored, trimmed and without regard to case.
        /// </summary>
        public bool Checkifexists(string name)
        {
            return GetAll().Any(a => string.Equals((a.fldApotek ?? "").Trim(), name.Trim(), StringComparison.CurrentCultureIgnoreCase));
        }
    }

    public class Autocomplete_Factory : Repo<tblAutocomplete>
    {
        public bool Checkifexists(string text, int type)
        {
            return Database.Scalar("SELECT COUNT(*) FROM tblAutocomplete WHERE fldText = @p0 AND fldType = @p1", text, type) > 0;
        }
    }
}
