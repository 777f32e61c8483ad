using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Repository
{
    /// <summary>
    /// The one SQLite database every factory works on. The first connection of a process to a
    /// database runs schema.sql, which creates the missing tables and seed rows.
    /// </summary>
    public static class Database
    {
        /// <summary>
        /// A relative file name puts the database in the program's working folder.
        /// </summary>
        public static string ConnectionString = "Data Source=Klinik.db";

        private static readonly HashSet<string> prepared = new HashSet<string>();

        internal static SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection(ConnectionString);
            connection.Open();
            // Text searches match "contains" without regard to case, also for æ, ø and å, which
            // SQLite's own LIKE leaves alone.
            connection.CreateFunction("contains", (string text, string part) =>
                text != null && text.IndexOf(part ?? "", StringComparison.CurrentCultureIgnoreCase) >= 0, true);
            // The week number by the current culture's rule, the one DateIncome.GetWeeksInYear uses.
            connection.CreateFunction("week", (DateTime date) => new GregorianCalendar(GregorianCalendarTypes.Localized)
                .GetWeekOfYear(date, DateTimeFormatInfo.CurrentInfo.CalendarWeekRule, DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek), true);
            lock (prepared)
            {
                if (prepared.Add(connection.ConnectionString))
                {
                    using (Stream stream = typeof(Database).Assembly.GetManifestResourceStream("Repository.schema.sql"))
                    using (StreamReader reader = new StreamReader(stream))
                    using (SqliteCommand command = new SqliteCommand(reader.ReadToEnd(), connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
            return connection;
        }

        /// <summary>
        /// The values are bound in order as @p0, @p1 and so on; null becomes NULL.
        /// </summary>
        private static SqliteCommand Command(SqliteConnection connection, string sql, object[] values)
        {
            SqliteCommand command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        internal static List<R> Query<R>(string sql, Func<SqliteDataReader, R> read, params object[] values)
        {
            List<R> rows = new List<R>();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    rows.Add(read(reader));
                }
            }
            return rows;
        }

        internal static long Scalar(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, values))
            {
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Fills the public properties of a new R from the columns of the same name. A NULL column
        /// leaves the property at its default.
        /// </summary>
        internal static R Read<R>(SqliteDataReader reader) where R : new()
        {
            R row = new R();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                var property = typeof(R).GetProperty(reader.GetName(i));
                if (property == null || reader.IsDBNull(i))
                {
                    continue;
                }
                Type type = property.PropertyType;
                object value;
                if (type == typeof(int)) value = reader.GetInt32(i);
                else if (type == typeof(bool)) value = reader.GetBoolean(i);
                else if (type == typeof(decimal)) value = reader.GetDecimal(i);
                else if (type == typeof(DateTime)) value = reader.GetDateTime(i);
                else if (type == typeof(TimeSpan)) value = reader.GetTimeSpan(i);
                else value = reader.GetString(i);
                property.SetValue(row, value);
            }
            return row;
        }

        /// <summary>
        /// The first row the query gives, or a new R (fldId 0) when it gives none.
        /// </summary>
        internal static R First<R>(string sql, params object[] values) where R : new()
        {
            return Query(sql, Read<R>, values).DefaultIfEmpty(new R()).First();
        }

        /// <summary>
        /// The page count for a number of rows: rows divided by the page size, rounded up.
        /// </summary>
        internal static int PageCount(long rows, int size)
        {
            return (int)((rows + size - 1) / size);
        }
    }
}
