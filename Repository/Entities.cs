using System;

namespace Repository
{
    /// <summary>
    /// fldAddress holds "street;postcode town" and fldPhone one or two numbers joined by ';'.
    /// An archived or deleted customer is fldOffline.
    /// </summary>
    public class tblCustomer
    {
        public int fldId { get; set; }
        public string fldName { get; set; }
        public string fldAddress { get; set; }
        public string fldPhone { get; set; }
        public string fldEmail { get; set; }
        public string fldExtra { get; set; }
        public bool fldOffline { get; set; }
    }

    public class tblAnimal
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public string fldName { get; set; }
        public string fldRace { get; set; }
        public string fldType { get; set; }
        public string fldEkstra { get; set; }
        public string fldBirthDate { get; set; }
        public string fldAnimalId { get; set; }
    }

    /// <summary>
    /// fldRowNumber 0 is a timed appointment; otherwise it is a queue number and the time 00:00.
    /// </summary>
    public class tblAppointments
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public string fldText { get; set; }
        public DateTime fldDate { get; set; }
        public TimeSpan fldTime { get; set; }
        public int fldRowNumber { get; set; }
    }

    public class tblAppointments_AnimalReferences
    {
        public int fldId { get; set; }
        public int tblAnimalfldId { get; set; }
        public int tblAppointmentsfldId { get; set; }
    }

    public class tblJournal
    {
        public int fldId { get; set; }
        public int tblAnimalfldId { get; set; }
        public DateTime fldDate { get; set; }
        public string fldTekst { get; set; }
    }

    /// <summary>
    /// An invoice. tblCustomerfldId 0 is an invoice without a customer. fldPrice includes VAT,
    /// fldRestBetaling is what is still owed, and fldFile is the PDF's file name.
    /// </summary>
    public class tblFaktura
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public int tblPaymentfldId { get; set; }
        public string fldFakturanr { get; set; }
        public DateTime fldDate { get; set; }
        public decimal fldPrice { get; set; }
        public decimal fldRestBetaling { get; set; }
        public bool fldChecked { get; set; }
        public string fldFile { get; set; }
        public string fakturaType { get; set; }
    }

    public class tblPayment
    {
        public int fldId { get; set; }
        public string fldPayment { get; set; }
    }

    /// <summary>
    /// A part payment of an invoice.
    /// </summary>
    public class tblBetaling
    {
        public int fldId { get; set; }
        public int tblFakturaid { get; set; }
        public decimal fldBeloeb { get; set; }
        public int fldPayment { get; set; }
        public DateTime fldDate { get; set; }
        public decimal fldRestBeloeb { get; set; }
    }

    /// <summary>
    /// fldTemplateType 0 is an invoice, 1 a journal and 2 a recept template.
    /// </summary>
    public class tblTemplate
    {
        public int fldId { get; set; }
        public string fldTemplateName { get; set; }
        public int fldTemplateType { get; set; }
        public int fldTemplateCount { get; set; }
        public DateTime fldTemplateDate { get; set; }
    }

    public class tblTemplateItem
    {
        public int fldId { get; set; }
        public int tblTemplateId { get; set; }
        public string fldItemName { get; set; }
        public string fldItemAntal { get; set; }
        public string fldItemType { get; set; }
        public string fldItemPris { get; set; }
        public string fldItemYdelse { get; set; }
    }

    public class tblJournalTemplateItem
    {
        public int fldId { get; set; }
        public int tblTemplateId { get; set; }
        public string fldText { get; set; }
    }

    public class TblTemplateRecept
    {
        public int fldId { get; set; }
        public int tblTemplateid { get; set; }
        public string fldRecept { get; set; }
        public string fldDosis { get; set; }
        public string fldVarighed { get; set; }
        public string fldFor { get; set; }
    }

    public class tblSettings
    {
        public int fldId { get; set; }
        public string fldEmailAdresse { get; set; }
        public string fldEmailPassword { get; set; }
        public string fldSmtp { get; set; }
        public string fldSmtpPort { get; set; }
        public string fldArkivPwd { get; set; }
        public string fldFakturaTekst { get; set; }
    }

    public class tblSmsSettings
    {
        public int fldId { get; set; }
        public string fldVaccinationText { get; set; }
        public string fldSmsText { get; set; }
        public bool fldAutoSendReminders { get; set; }
        public bool fldAutoSendVaccination { get; set; }
    }

    public class tblMassSms
    {
        public int fldId { get; set; }
        public int fldCustomerId { get; set; }
        public string fldPhone { get; set; }
        public string fldMessage { get; set; }
        public DateTime fldDateTime { get; set; }
        public bool fldSent { get; set; }
    }

    /// <summary>
    /// A received SMS; tblSMSBeskedSent holds the sent ones. Both are written by the SMS gateway.
    /// </summary>
    public class tblSMSBesked
    {
        public int fldId { get; set; }
        public int fldCustomerid { get; set; }
        public string fldtlf { get; set; }
        public string fldBesked { get; set; }
        public DateTime fldDate { get; set; }
    }

    /// <summary>
    /// A sent SMS: the columns of tblSMSBesked in a table of its own.
    /// </summary>
    public class tblSMSBeskedSent : tblSMSBesked
    {
    }

    public class tblApotek
    {
        public int fldId { get; set; }
        public string fldApotek { get; set; }
    }

    public class tblAutocomplete
    {
        public int fldId { get; set; }
        public string fldText { get; set; }
        public int fldType { get; set; }
    }
}
