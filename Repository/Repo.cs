using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Repository
{
    /// <summary>
    /// Reads and writes the rows of table T (the class name). The key column is fldId, and every
    /// other public property of T is a column of the same name.
    /// </summary>
    public class Repo<T> where T : new()
    {
        private static readonly string table = typeof(T).Name;
        private static readonly PropertyInfo[] columns = typeof(T).GetProperties().Where(p => p.Name != "fldId").ToArray();

        /// <summary>
        /// The row with that id, or a new T with fldId 0 when there is none.
        /// </summary>
        public T Get(int id)
        {
            return Database.First<T>("SELECT * FROM " + table + " WHERE fldId = @p0", id);
        }

        public List<T> GetAll()
        {
            return Database.Query("SELECT * FROM " + table + " ORDER BY fldId", Database.Read<T>);
        }

        /// <summary>
        /// Adds a row with every column but fldId and returns its new fldId. The item itself is
        /// left as it is, so the same object can be inserted again as another row.
        /// </summary>
        public int Insert(T item)
        {
            string names = string.Join(", ", columns.Select(c => c.Name));
            string values = string.Join(", ", columns.Select((c, i) => "@p" + i));
            return (int)Database.Scalar("INSERT INTO " + table + " (" + names + ") VALUES (" + values + "); SELECT last_insert_rowid();", Values(item));
        }

        public void Update(T item)
        {
            string sets = string.Join(", ", columns.Select((c, i) => c.Name + " = @p" + i));
            object[] values = Values(item).Concat(new object[] { typeof(T).GetProperty("fldId").GetValue(item) }).ToArray();
            Database.Scalar("UPDATE " + table + " SET " + sets + " WHERE fldId = @p" + columns.Length, values);
        }

        public void Delete(int id)
        {
            Database.Scalar("DELETE FROM " + table + " WHERE fldId = @p0", id);
        }

        private static object[] Values(T item)
        {
            return columns.Select(c => c.GetValue(item)).ToArray();
        }
    }
}
