/*
 * Appointment queries: the day list and the name-or-phone search share one SELECT that left-joins
 * each appointment to its customer, so an appointment without a customer still appears, with name
 * and phone left null. The animal lookup goes through the link table, and a second factory clears
 * an appointment's animal links.
 */
using System;
using System.Collections.Generic;

namespace Repository
{
    public class appointment_Factory : Repo<tblAppointments>
    {
        private const string WithCustomer = "SELECT a.*, c.fldName, c.fldPhone FROM tblAppointments a LEFT JOIN tblCustomer c ON c.fldId = a.tblCustomerfldId ";

        /// <summary>
        /// The day's appointments by time, then queue number.
        /// </summary>
        public List<tblAppointmentReturn> GetAppointmentByDate(DateTime day)
        {
            // The range runs from midnight to the next midnight: 5 March 14:30 gives 5 March 00:00
            // ≤ fldDate < 6 March 00:00. Queue entries all sit at 00:00, so fldRowNumber then
            // orders them by queue number.
            return Database.Query(WithCustomer + "WHERE a.fldDate >= @p0 AND a.fldDate < @p1 ORDER BY a.fldTime, a.fldRowNumber, a.fldId",
                Database.Read<tblAppointmentReturn>, day.Date, day.Date.AddDays(1));
        }

        /// <summary>
        /// Appointments whose customer's name or phone contains the text, ordered by date, as
        /// Calendar's search view needs, then by time.
        /// </summary>
        public List<tblAppointmentReturn> GetAppointmentByNameorPhone(string text)
        {
            return Database.Query(WithCustomer + "WHERE contains(c.fldName, @p0) OR contains(c.fldPhone, @p0) ORDER BY a.fldDate, a.fldTime, a.fldRowNumber, a.fldId",
                Database.Read<tblAppointmentReturn>, text);
        }

        public List<tblAnimalReturn> GetAnimalsByApointmentId(int id)
        {
            return Database.Query("SELECT an.fldId, an.fldName, an.fldType, r.fldId AS fldReferenceId FROM tblAppointments_AnimalReferences r " +
                "JOIN tblAnimal an ON an.fldId = r.tblAnimalfldId WHERE r.tblAppointmentsfldId = @p0 ORDER BY r.fldId",
                Database.Read<tblAnimalReturn>, id);
        }

        /// <summary>
        /// Every year that has appointments, ascending.
        /// </summary>
        public List<string> GetYears()
        {
            // The first four characters of the stored date text are its year, as
            // Microsoft.Data.Sqlite writes DateTime values.
            return Database.Query("SELECT DISTINCT substr(fldDate, 1, 4) FROM tblAppointments WHERE fldDate IS NOT NULL ORDER BY 1", r => r.GetString(0));
        }
    }

    public class appointmentAnimalReferenceFactory : Repo<tblAppointments_AnimalReferences>
    {
        public void DeleteReferenceByApointmentId(int appointmentId)
        {
            // Only the link rows go; the animals stay.
            Database.Scalar("DELETE FROM tblAppointments_AnimalReferences WHERE tblAppointmentsfldId = @p0", appointmentId);
        }
    }
}
