using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Repository;

namespace Klinik
{
    /// <summary>
    /// Values handed between screens, and the work that outlives a screen.
    /// </summary>
    public static class staticData
    {
        /// <summary>
        /// The customer that CustomerInfo shows and CreateAppointment preloads.
        /// </summary>
        public static int Id;
        /// <summary>
        /// The date of the income view; Calendar also reads it once as its start date.
        /// </summary>
        public static DateTime IncomeDate;
        /// <summary>
        /// The income view's period: 1 year, 2 month, 3 day.
        /// </summary>
        public static int IncomeType;
        public static Thread SearchThread;
        public static Thread ExcelThread;

        // The mass SMS run and its results.
        public static BackgroundWorker MassSmsPrepWorker;
        public static List<string> DuplicatePhoneNumbers;
        public static HashSet<string> PhoneList;
        public static List<tblCustomer> ErrorCustomers;
        public static int MassSmsCount;

        // The mail account that sends e-mail.
        public static string MailUser;
        public static string MailPass;
        public static string MailHost;
        public static int MailPort;
    }
}
