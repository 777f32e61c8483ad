using System;

namespace Repository
{
    // Query results: plain rows that the factories fill from joined tables.

    public class tblCustomerReturn
    {
        public int fldId { get; set; }
        public string fldName { get; set; }
        public string fldAddress { get; set; }
        public string fldPhone { get; set; }
    }

    /// <summary>
    /// An appointment with its customer's name and phone.
    /// </summary>
    public class tblAppointmentReturn : tblAppointments
    {
        public string fldName { get; set; }
        public string fldPhone { get; set; }
    }

    /// <summary>
    /// An animal linked to an appointment; fldReferenceId is the link row's id.
    /// </summary>
    public class tblAnimalReturn
    {
        public int fldId { get; set; }
        public string fldName { get; set; }
        public string fldType { get; set; }
        public int fldReferenceId { get; set; }
    }

    /// <summary>
    /// A journal with its animal's and owner's names; tblCustomerfldId is the owner's id.
    /// </summary>
    public class tblJournalReturn
    {
        public int fldId { get; set; }
        public DateTime fldDate { get; set; }
        public string fldTekst { get; set; }
        public string fldAnimalName { get; set; }
        public string fldOwnerName { get; set; }
        public int tblCustomerfldId { get; set; }
    }

    /// <summary>
    /// An invoice for a listing: fldDate is the short date in the current culture, fldIndbetalt
    /// what is paid (price less rest), fldPayment the payment's name, and fldName and fldPhone the
    /// customer's, empty for an invoice without a customer.
    /// </summary>
    public class tblFakturaReturn
    {
        public int fldId { get; set; }
        public int tblCustomerfldId { get; set; }
        public int tblPaymentfldId { get; set; }
        public string fldFakturanr { get; set; }
        public string fldDate { get; set; }
        public decimal fldPrice { get; set; }
        public decimal fldRestBetaling { get; set; }
        public decimal fldIndbetalt { get; set; }
        public bool fldChecked { get; set; }
        public string fakturaType { get; set; }
        public string fldPayment { get; set; }
        public string fldName { get; set; }
        public string fldPhone { get; set; }
    }

    /// <summary>
    /// A received SMS with the customer's name; fldDate is date and time in the current culture.
    /// </summary>
    public class tblSMSBeskedReturn
    {
        public int fldCustomerid { get; set; }
        public string fldCustomerName { get; set; }
        public string fldtlf { get; set; }
        public string fldBesked { get; set; }
        public string fldDate { get; set; }
    }

    public class tblSMSBeskedSentReturn : tblSMSBeskedReturn
    {
    }
}
