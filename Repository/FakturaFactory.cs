using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Repository
{
    /// <summary>
    /// Invoice listings. An invoice is unpaid while fldRestBetaling is above 0.
    /// </summary>
    public class Faktura_Factory : Repo<tblFaktura>
    {
        public enum FakturaGetType { ByDay, ByMonth, ByYear }

        private const string Select = "SELECT f.fldId, f.tblCustomerfldId, f.tblPaymentfldId, f.fldFakturanr, f.fldDate AS fakturaDate, f.fldPrice, f.fldRestBetaling, " +
            "f.fldChecked, f.fakturaType, p.fldPayment, IFNULL(c.fldName, '') AS fldName, IFNULL(c.fldPhone, '') AS fldPhone " +
            "FROM tblFaktura f LEFT JOIN tblPayment p ON p.fldId = f.tblPaymentfldId LEFT JOIN tblCustomer c ON c.fldId = f.tblCustomerfldId ";
        private const string InPeriod = "WHERE f.fldDate >= @p0 AND f.fldDate < @p1 ";
        private const string ByDate = "ORDER BY f.fldDate, f.fldId";
        private static readonly string[] sortColumns = { "CAST(f.fldFakturanr AS INTEGER)", "c.fldName", "f.fldDate", "f.fldPrice" };

        private static tblFakturaReturn ReadFaktura(SqliteDataReader reader)
        {
            tblFakturaReturn faktura = Database.Read<tblFakturaReturn>(reader);
            faktura.fldDate = reader.GetDateTime(reader.GetOrdinal("fakturaDate")).ToShortDateString();
            faktura.fldIndbetalt = faktura.fldPrice - faktura.fldRestBetaling;
            return faktura;
        }

        private static List<tblFakturaReturn> Fakturas(string where, params object[] values)
        {
            return Database.Query(Select + where, ReadFaktura, values);
        }

        /// <summary>
        /// The first day of the period that holds the date, and the first day after it.
        /// </summary>
        private static object[] Period(DateTime date, FakturaGetType type)
        {
            DateTime from = type == FakturaGetType.ByYear ? new DateTime(date.Year, 1, 1)
                : type == FakturaGetType.ByMonth ? new DateTime(date.Year, date.Month, 1) : date.Date;
            DateTime to = type == FakturaGetType.ByYear ? from.AddYears(1) : type == FakturaGetType.ByMonth ? from.AddMonths(1) : from.AddDays(1);
            return new object[] { from, to };
        }

        /// <summary>
        /// The number of unpaid invoices.
        /// </summary>
        public int GetCount()
        {
            return (int)Database.Scalar("SELECT COUNT(*) FROM tblFaktura WHERE fldRestBetaling > 0");
        }

        /// <summary>
        /// A page of the unpaid invoices. sort 0 orders by invoice number as a number, 1 by
        /// customer name, 2 by date and 3 by price.
        /// </summary>
        public List<tblFakturaReturn> GetAllUnpaidFakturasWithPaging(int page, int size, int sort, bool asc)
        {
            string direction = asc ? " ASC" : " DESC";
            return Fakturas("WHERE f.fldRestBetaling > 0 ORDER BY " + sortColumns[sort] + direction + ", f.fldId" + direction + " LIMIT @p0 OFFSET @p1", size, (page - 1) * size);
        }

        public int GetPageCount(DateTime date, FakturaGetType type, int size)
        {
            return Database.PageCount(Database.Scalar("SELECT COUNT(*) FROM tblFaktura f " + InPeriod, Period(date, type)), size);
        }

        /// <summary>
        /// A page of the invoices of the date's day, month or year, by date.
        /// </summary>
        public List<tblFakturaReturn> GetFakturasWithPaging(DateTime date, int page, int size, FakturaGetType type)
        {
            object[] period = Period(date, type);
            return Fakturas(InPeriod + ByDate + " LIMIT @p2 OFFSET @p3", period[0], period[1], size, (page - 1) * size);
        }

        /// <summary>
        /// The day's invoices of one customer, or of every customer for customerId 0.
        /// </summary>
        public List<tblFakturaReturn> SearchFakturaByDate(DateTime day, int customerId)
        {
            object[] period = Period(day, FakturaGetType.ByDay);
            return Fakturas(InPeriod + "AND (@p2 = 0 OR f.tblCustomerfldId = @p2) " + ByDate, period[0], period[1], customerId);
        }

        /// <summary>
        /// The year's invoices in that week, numbered by the current culture's rule.
        /// </summary>
        public List<tblFakturaReturn> GetFakturasByWeek(int week, int year)
        {
            object[] period = Period(new DateTime(year, 1, 1), FakturaGetType.ByYear);
            return Fakturas(InPeriod + "AND week(f.fldDate) = @p2 " + ByDate, period[0], period[1], week);
        }

        public List<tblFakturaReturn> GetFakturasByMonthAndYear(int month, int year)
        {
            return Fakturas(InPeriod + ByDate, Period(new DateTime(year, month, 1), FakturaGetType.ByMonth));
        }

        public List<tblFakturaReturn> GetFakturasByYear(int year)
        {
            return Fakturas(InPeriod + ByDate, Period(new DateTime(year, 1, 1), FakturaGetType.ByYear));
        }
    }
}
