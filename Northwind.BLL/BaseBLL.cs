using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Northwind.BLL
{
    /// <summary>
    /// Reads and writes the table named after the model T, whose columns are T's properties. Queries
    /// alias the table "me", so the callers' where text applies as it is; every value goes in as a
    /// parameter. A member that fails returns false or null and keeps the reason for GetLastError.
    /// </summary>
    public abstract class BaseBLL<T> where T : class, new()
    {
        protected static readonly PropertyInfo[] Columns = typeof(T).GetProperties();
        private readonly PropertyInfo key;
        private readonly bool identity;
        protected string lastError = "";

        /// <param name="keyName">The key column; an int key is an identity column.</param>
        protected BaseBLL(string keyName)
        {
            key = typeof(T).GetProperty(keyName);
            identity = key.PropertyType == typeof(int);
        }

        protected static string Table
        {
            get { return "[" + typeof(T).Name + "]"; }
        }

        public string GetLastError()
        {
            return lastError;
        }

        /// <summary>
        /// The row with that key, or null. Both modes, "all" and "single", read the whole row.
        /// </summary>
        public T GetOne(object id, string mode)
        {
            return Try(() =>
            {
                T model = Query("SELECT * FROM " + Table + " AS me WHERE me.[" + key.Name + "] = @key", "@key", id).FirstOrDefault();
                if (model == null)
                    lastError = "No row of " + Table + " has the key " + id;
                return model;
            }, null);
        }

        public IList<T> GetList(string where)
        {
            return Try(() => Query("SELECT * FROM " + Table + " AS me" + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where)), null);
        }

        /// <summary>
        /// The page (index from 0) of the rows that match the where text, ordered by the sort field,
        /// under "data", and the count of all matching rows under "total": a total above 0 is the
        /// count the caller already has and is returned as it is. The last argument changes nothing.
        /// </summary>
        public Hashtable GetPages(int pageSize, int pageIndex, string where, bool isAsc, string sortField, int total, bool reserved)
        {
            return Try(() =>
            {
                Hashtable result = new Hashtable();
                result["data"] = Query("SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY " + sortField + (isAsc ? " ASC" : " DESC")
                    + ") AS [RowNumber], me.* FROM " + Table + " AS me WHERE " + where
                    + ") AS page WHERE page.[RowNumber] BETWEEN @first AND @last ORDER BY page.[RowNumber]",
                    "@first", pageIndex * pageSize + 1, "@last", (pageIndex + 1) * pageSize);
                result["total"] = total > 0 ? total : Convert.ToInt32(Execute(connection =>
                    Command(connection, "SELECT COUNT(*) FROM " + Table + " AS me WHERE " + where).ExecuteScalar()));
                return result;
            }, null);
        }

        /// <summary>
        /// Writes every column but an identity key, whose new value comes back into the model.
        /// </summary>
        public bool Insert(T model)
        {
            return Try(() => Execute(connection => Insert(connection, null, model)), false);
        }

        /// <summary>
        /// Updates only the named columns of the row with the model's key; no names is nothing to do.
        /// </summary>
        public bool UpdateForm(T model, string[] fields)
        {
            PropertyInfo[] columns = Columns.Where(c => c != key && fields.Contains(c.Name)).ToArray();
            return columns.Length == 0 || Try(() => Execute(connection => Update(connection, null, model, columns)), false);
        }

        /// <summary>
        /// Writes each row in one transaction: a row whose key is new (0 or "0") or not yet stored is
        /// inserted, any other row updated.
        /// </summary>
        public bool Save(IList<T> models)
        {
            return Try(() => Execute(connection =>
            {
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    foreach (T model in models)
                    {
                        object id = key.GetValue(model, null);
                        SqlCommand exists = Command(connection, "SELECT COUNT(*) FROM " + Table + " WHERE [" + key.Name + "] = @key", "@key", id);
                        exists.Transaction = transaction;
                        if (Equals(id, 0) || Equals(id, "0") || Convert.ToInt32(exists.ExecuteScalar()) == 0)
                            Insert(connection, transaction, model);
                        else
                            Update(connection, transaction, model, Columns.Where(c => c != key).ToArray());
                    }
                    transaction.Commit();
                    return true;
                }
            }), false);
        }

        /// <summary>
        /// Removes the rows whose keys are listed, separated by commas. The further arguments, which
        /// some callers pass as null, change nothing.
        /// </summary>
        public bool Delete(string ids, object reserved1 = null, object reserved2 = null)
        {
            return Try(() =>
            {
                List<object> values = new List<object>();
                foreach (string id in ids.Split(','))
                {
                    values.Add("@key" + values.Count / 2);
                    values.Add(identity ? (object)Convert.ToInt32(id.Trim()) : id.Trim());
                }
                string names = string.Join(", ", values.Where((v, i) => i % 2 == 0));
                Execute(connection => Command(connection, "DELETE FROM " + Table + " WHERE [" + key.Name + "] IN (" + names + ")",
                    values.ToArray()).ExecuteNonQuery());
                return true;
            }, false);
        }

        private bool Insert(SqlConnection connection, SqlTransaction transaction, T model)
        {
            PropertyInfo[] columns = Columns.Where(c => !(identity && c == key)).ToArray();
            SqlCommand command = Command(connection, "INSERT INTO " + Table + " (" + string.Join(", ", columns.Select(c => "[" + c.Name + "]"))
                + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c.Name)) + ")" + (identity ? "; SELECT SCOPE_IDENTITY()" : ""),
                Values(model, columns).ToArray());
            command.Transaction = transaction;
            object newKey = command.ExecuteScalar();
            if (identity)
                key.SetValue(model, Convert.ToInt32(newKey), null);
            return true;
        }

        private bool Update(SqlConnection connection, SqlTransaction transaction, T model, PropertyInfo[] columns)
        {
            SqlCommand command = Command(connection, "UPDATE " + Table + " SET " + string.Join(", ", columns.Select(c => "[" + c.Name + "] = @" + c.Name))
                + " WHERE [" + key.Name + "] = @key",
                Values(model, columns).Concat(new[] { "@key", key.GetValue(model, null) }).ToArray());
            command.Transaction = transaction;
            if (command.ExecuteNonQuery() == 0)
                throw new InvalidOperationException("No row of " + Table + " has the key " + key.GetValue(model, null));
            return true;
        }

        /// <summary>The columns' parameters as name, value pairs.</summary>
        private static IEnumerable<object> Values(T model, PropertyInfo[] columns)
        {
            return columns.SelectMany(c => new[] { "@" + c.Name, c.GetValue(model, null) });
        }

        /// <summary>
        /// Runs the query with the parameters given as name, value pairs and makes a model of each
        /// row, from the columns that name a property.
        /// </summary>
        protected IList<T> Query(string sql, params object[] parameters)
        {
            return Execute(connection =>
            {
                List<T> models = new List<T>();
                using (SqlDataReader reader = Command(connection, sql, parameters).ExecuteReader())
                    while (reader.Read())
                    {
                        T model = new T();
                        foreach (PropertyInfo column in Columns)
                        {
                            object value = reader[column.Name];
                            if (value != DBNull.Value)
                                column.SetValue(model, Convert.ChangeType(value, Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType), null);
                        }
                        models.Add(model);
                    }
                return models;
            });
        }

        private static SqlCommand Command(SqlConnection connection, string sql, params object[] parameters)
        {
            SqlCommand command = new SqlCommand(sql, connection);
            for (int i = 0; i < parameters.Length; i += 2)
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            return command;
        }

        private static R Execute<R>(Func<SqlConnection, R> work)
        {
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["nwConnection"].ConnectionString))
            {
                connection.Open();
                return work(connection);
            }
        }

        protected R Try<R>(Func<R> work, R failed)
        {
            try
            {
                lastError = "";
                return work();
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return failed;
            }
        }
    }
}
