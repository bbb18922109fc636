using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Framework.DataStruct;
using Microsoft.Data.Sqlite;

namespace Framework.SQLite3
{
    /// <summary>
    /// Comparison used by SQLite3Handle.SelectTByKeyValue.
    /// </summary>
    public enum SQLite3Operator
    {
        Equal,
        NotEqual,
        Less,
        LessEqual,
        Greater,
        GreaterEqual,
    }

    /// <summary>
    /// One open SQLite database (a file, or an in-memory one) with typed reads and writes of row
    /// classes. A row class T is kept in the table named after the class; its columns are the
    /// properties marked [Sync(n)] in the order of n, or its public writable properties when it
    /// marks none. The first column is the row's ID. Reads match columns to properties by name,
    /// so a table may hold more or fewer columns than the class.
    /// </summary>
    public class SQLite3Handle
    {
        private readonly string connectionString;
        private SqliteConnection connection;

        /// <summary>
        /// InDataSource is a file path (created if missing) or ":memory:".
        /// </summary>
        public SQLite3Handle(string InDataSource)
        {
            connectionString = new SqliteConnectionStringBuilder { DataSource = InDataSource }.ToString();
            Open();
        }

        public bool IsOpen
        {
            get { return connection != null; }
        }

        private void Open()
        {
            connection = new SqliteConnection(connectionString);
            connection.Open();
        }

        /// <summary>
        /// Closes the database; a later call opens it again (an in-memory one comes back empty).
        /// </summary>
        public void CloseDB()
        {
            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
                connection = null;
            }
        }

        private SqliteCommand Command(string InSql, IEnumerable<SqliteParameter> InParams)
        {
            if (connection == null)
            {
                Open();
            }
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = InSql;
            if (InParams != null)
            {
                foreach (SqliteParameter parameter in InParams)
                {
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        /// <summary>
        /// Runs one or more statements. Errors are thrown to the caller.
        /// </summary>
        public int Exec(string InSql, params SqliteParameter[] InParams)
        {
            using (SqliteCommand command = Command(InSql, InParams))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the first row, or null.
        /// </summary>
        public object Scalar(string InSql, params SqliteParameter[] InParams)
        {
            using (SqliteCommand command = Command(InSql, InParams))
            {
                object value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        /// <summary>
        /// Runs the statements of one SQL text (a script of CREATE TABLE and INSERT lines).
        /// </summary>
        public void ExecScript(string InSql)
        {
            using (SqliteTransaction transaction = BeginTransaction())
            {
                Exec(InSql);
                transaction.Commit();
            }
        }

        private SqliteTransaction BeginTransaction()
        {
            if (connection == null)
            {
                Open();
            }
            return connection.BeginTransaction();
        }

        // ------------------------------------------------------------------ schema

        public bool TableExists(string InTable)
        {
            object count = Scalar("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name",
                new SqliteParameter("@name", InTable));
            return Convert.ToInt64(count) > 0;
        }

        public bool TableExists<T>() where T : Base
        {
            return TableExists(typeof(T).Name);
        }

        public bool FieldExists(string InTable, string InField)
        {
            return TableColumns(InTable).Contains(InField);
        }

        /// <summary>
        /// The column names of a table (none when it is missing).
        /// </summary>
        private HashSet<string> TableColumns(string InTable)
        {
            HashSet<string> columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (SqliteCommand command = Command("PRAGMA table_info(" + Quote(InTable) + ")", null))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    columns.Add(reader.GetString(1));
                }
            }
            return columns;
        }

        /// <summary>
        /// Creates T's table if it is missing: the ID column as the primary key, then one column
        /// per property.
        /// </summary>
        public void CreateTable<T>() where T : Base
        {
            TableInfo info = TableInfo.Of(typeof(T));
            List<string> columns = new List<string>();
            for (int i = 0; i < info.Columns.Length; i++)
            {
                PropertyInfo property = info.Columns[i];
                string column = Quote(property.Name) + " " + SqlType(property.PropertyType);
                if (property == info.Key)
                {
                    column += " PRIMARY KEY NOT NULL";
                }
                columns.Add(column);
            }
            Exec("CREATE TABLE IF NOT EXISTS " + Quote(info.Name) + " (" + string.Join(", ", columns) + ")");
        }

        // ------------------------------------------------------------------ reads

        /// <summary>
        /// Every row of T's table that InWhere selects (empty: all rows, in ID order). InWhere is
        /// the condition, with or without a leading WHERE, and may go on with ORDER BY or LIMIT
        /// (or be only those); its values are bound from InParams. Null when the table does not exist.
        /// </summary>
        public List<T> SelectListT<T>(string InWhere, params SqliteParameter[] InParams) where T : Base
        {
            TableInfo info = TableInfo.Of(typeof(T));
            if (!TableExists(info.Name))
            {
                return null;
            }
            string sql = "SELECT * FROM " + Quote(info.Name);
            if (!string.IsNullOrEmpty(InWhere))
            {
                string where = InWhere.Trim();
                bool clause = where.StartsWith("where ", StringComparison.OrdinalIgnoreCase) ||
                    where.StartsWith("order by ", StringComparison.OrdinalIgnoreCase) ||
                    where.StartsWith("limit ", StringComparison.OrdinalIgnoreCase);
                sql += clause ? " " + where : " WHERE " + where;
            }
            return Query<T>(sql, InParams);
        }

        /// <summary>
        /// The row whose ID is InID, or null (also when the table is missing).
        /// </summary>
        public T SelectTByID<T>(int InID) where T : Base
        {
            TableInfo info = TableInfo.Of(typeof(T));
            if (!TableExists(info.Name))
            {
                return null;
            }
            List<T> rows = Query<T>("SELECT * FROM " + Quote(info.Name) + " WHERE " + Quote(info.Key.Name) + " = @id LIMIT 1",
                new SqliteParameter("@id", InID));
            return rows.Count > 0 ? rows[0] : null;
        }

        /// <summary>
        /// The row at position InIndex (0-based) in ID order, or null.
        /// </summary>
        public T SelectTByIndex<T>(int InIndex) where T : Base
        {
            TableInfo info = TableInfo.Of(typeof(T));
            if (InIndex < 0 || !TableExists(info.Name))
            {
                return null;
            }
            List<T> rows = Query<T>("SELECT * FROM " + Quote(info.Name) + " ORDER BY " + Quote(info.Key.Name) + " LIMIT 1 OFFSET @index",
                new SqliteParameter("@index", InIndex));
            return rows.Count > 0 ? rows[0] : null;
        }

        /// <summary>
        /// The first row (in ID order) whose column InKey compares to InValue by InOperator, or
        /// null. The column is named by the enum member, e.g. HighscoreEnum.stage_id.
        /// </summary>
        public T SelectTByKeyValue<T, TKey>(TKey InKey, SQLite3Operator InOperator, object InValue) where T : Base
        {
            List<T> rows = SelectListTByKeyValue<T, TKey>(InKey, InOperator, InValue);
            return rows != null && rows.Count > 0 ? rows[0] : null;
        }

        /// <summary>
        /// Every row whose column InKey compares to InValue by InOperator; null when the table is
        /// missing.
        /// </summary>
        public List<T> SelectListTByKeyValue<T, TKey>(TKey InKey, SQLite3Operator InOperator, object InValue) where T : Base
        {
            TableInfo info = TableInfo.Of(typeof(T));
            if (!TableExists(info.Name))
            {
                return null;
            }
            return Query<T>("SELECT * FROM " + Quote(info.Name) + " WHERE " + Quote(InKey.ToString()) + " " + OperatorText(InOperator) +
                " @value ORDER BY " + Quote(info.Key.Name), new SqliteParameter("@value", InValue ?? DBNull.Value));
        }

        public bool DataExistsByID<T>(int InID) where T : Base
        {
            return SelectTByID<T>(InID) != null;
        }

        /// <summary>
        /// Number of rows in T's table (0 when it is missing).
        /// </summary>
        public int Count<T>() where T : Base
        {
            TableInfo info = TableInfo.Of(typeof(T));
            if (!TableExists(info.Name))
            {
                return 0;
            }
            return Convert.ToInt32(Scalar("SELECT count(*) FROM " + Quote(info.Name)));
        }

        private List<T> Query<T>(string InSql, params SqliteParameter[] InParams) where T : Base
        {
            TableInfo info = TableInfo.Of(typeof(T));
            List<T> result = new List<T>();
            using (SqliteCommand command = Command(InSql, InParams))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                PropertyInfo[] targets = new PropertyInfo[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    targets[i] = info.Find(reader.GetName(i));
                }
                while (reader.Read())
                {
                    T row = (T)Activator.CreateInstance(typeof(T), true);
                    for (int i = 0; i < targets.Length; i++)
                    {
                        if (targets[i] != null)
                        {
                            targets[i].SetValue(row, ConvertValue(reader.GetValue(i), targets[i].PropertyType));
                        }
                    }
                    result.Add(row);
                }
            }
            return result;
        }

        // ------------------------------------------------------------------ writes

        /// <summary>
        /// Inserts the row, creating T's table first if it is missing. Only the columns that the
        /// table holds are written. A row whose ID is taken throws.
        /// </summary>
        public void InsertT<T>(T InRow) where T : Base
        {
            TableInfo info = TableInfo.Of(InRow.GetType());
            CreateTableOf(info);
            HashSet<string> present = TableColumns(info.Name);
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            List<string> names = new List<string>();
            for (int i = 0; i < info.Columns.Length; i++)
            {
                if (!present.Contains(info.Columns[i].Name))
                {
                    continue;
                }
                names.Add(Quote(info.Columns[i].Name));
                parameters.Add(new SqliteParameter("@p" + i, ToDb(info.Columns[i].GetValue(InRow))));
            }
            Exec("INSERT INTO " + Quote(info.Name) + " (" + string.Join(", ", names) + ") VALUES (" +
                string.Join(", ", parameters.Select(p => p.ParameterName)) + ")", parameters.ToArray());
        }

        /// <summary>
        /// Inserts every row in one transaction.
        /// </summary>
        public void InsertAllT<T>(IEnumerable<T> InRows) where T : Base
        {
            using (SqliteTransaction transaction = BeginTransaction())
            {
                foreach (T row in InRows)
                {
                    InsertT(row);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Writes every column (that the table holds) of the row whose ID matches InRow's.
        /// Returns the rows changed.
        /// </summary>
        public int UpdateT<T>(T InRow) where T : Base
        {
            TableInfo info = TableInfo.Of(InRow.GetType());
            if (!TableExists(info.Name))
            {
                return 0;
            }
            HashSet<string> present = TableColumns(info.Name);
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            List<string> sets = new List<string>();
            for (int i = 0; i < info.Columns.Length; i++)
            {
                if (info.Columns[i] == info.Key || !present.Contains(info.Columns[i].Name))
                {
                    continue;
                }
                sets.Add(Quote(info.Columns[i].Name) + " = @p" + i);
                parameters.Add(new SqliteParameter("@p" + i, ToDb(info.Columns[i].GetValue(InRow))));
            }
            parameters.Add(new SqliteParameter("@id", ToDb(info.Key.GetValue(InRow))));
            return Exec("UPDATE " + Quote(info.Name) + " SET " + string.Join(", ", sets) + " WHERE " + Quote(info.Key.Name) + " = @id",
                parameters.ToArray());
        }

        /// <summary>
        /// Updates the row with InRow's ID, or inserts it when there is none.
        /// </summary>
        public void UpdateOrInsert<T>(T InRow) where T : Base
        {
            if (UpdateT(InRow) == 0)
            {
                InsertT(InRow);
            }
        }

        /// <summary>
        /// The row with ID InID; when there is none, a new row of default values with that ID is
        /// inserted and returned.
        /// </summary>
        public T SelectOrInsertByID<T>(int InID) where T : Base
        {
            T row = SelectTByID<T>(InID);
            if (row == null)
            {
                row = (T)Activator.CreateInstance(typeof(T), true);
                TableInfo.Of(typeof(T)).Key.SetValue(row, ConvertValue((long)InID, TableInfo.Of(typeof(T)).Key.PropertyType));
                InsertT(row);
            }
            return row;
        }

        /// <summary>
        /// Deletes the row whose ID matches InRow's.
        /// </summary>
        public int DeleteT<T>(T InRow) where T : Base
        {
            TableInfo info = TableInfo.Of(InRow.GetType());
            if (!TableExists(info.Name))
            {
                return 0;
            }
            return Exec("DELETE FROM " + Quote(info.Name) + " WHERE " + Quote(info.Key.Name) + " = @id",
                new SqliteParameter("@id", ToDb(info.Key.GetValue(InRow))));
        }

        /// <summary>
        /// Deletes every row of T's table.
        /// </summary>
        public int DeleteAllT<T>() where T : Base
        {
            TableInfo info = TableInfo.Of(typeof(T));
            if (!TableExists(info.Name))
            {
                return 0;
            }
            return Exec("DELETE FROM " + Quote(info.Name));
        }

        /// <summary>
        /// UPDATE InTable SET InSet WHERE InWhere, with the callers' own SQL text.
        /// </summary>
        public int Update(string InTable, string InWhere, string InSet)
        {
            return Exec("UPDATE " + Quote(InTable) + " SET " + InSet + " WHERE " + InWhere);
        }

        private void CreateTableOf(TableInfo InInfo)
        {
            if (!TableExists(InInfo.Name))
            {
                typeof(SQLite3Handle).GetMethod("CreateTable").MakeGenericMethod(InInfo.Type).Invoke(this, null);
            }
        }

        // ------------------------------------------------------------------ helpers

        private static string Quote(string InName)
        {
            return "\"" + InName.Replace("\"", "\"\"") + "\"";
        }

        private static string OperatorText(SQLite3Operator InOperator)
        {
            switch (InOperator)
            {
                case SQLite3Operator.NotEqual:
                    return "<>";
                case SQLite3Operator.Less:
                    return "<";
                case SQLite3Operator.LessEqual:
                    return "<=";
                case SQLite3Operator.Greater:
                    return ">";
                case SQLite3Operator.GreaterEqual:
                    return ">=";
                default:
                    return "=";
            }
        }

        private static string SqlType(Type InType)
        {
            if (InType == typeof(int) || InType == typeof(long) || InType == typeof(bool) || InType.IsEnum)
            {
                return "INTEGER";
            }
            if (InType == typeof(float) || InType == typeof(double))
            {
                return "REAL";
            }
            return "TEXT";
        }

        private static object ToDb(object InValue)
        {
            if (InValue == null)
            {
                return DBNull.Value;
            }
            if (InValue is int[])
            {
                return string.Join("|", (int[])InValue);
            }
            if (InValue is bool)
            {
                return (bool)InValue ? 1 : 0;
            }
            if (InValue.GetType().IsEnum)
            {
                return Convert.ToInt32(InValue);
            }
            return InValue;
        }

        /// <summary>
        /// Turns a value read from SQLite (long, double, string, bytes or DBNull) into the
        /// property's type. Untyped columns may hold numbers as text and text as numbers; an
        /// empty or unreadable number reads as 0. An int[] is kept as "a|b|c".
        /// </summary>
        private static object ConvertValue(object InValue, Type InType)
        {
            if (InValue == null || InValue is DBNull)
            {
                return InType.IsValueType ? Activator.CreateInstance(InType) : null;
            }
            if (InType == typeof(string))
            {
                return Convert.ToString(InValue, CultureInfo.InvariantCulture);
            }
            if (InType == typeof(int[]))
            {
                string text = Convert.ToString(InValue, CultureInfo.InvariantCulture);
                return string.IsNullOrEmpty(text)
                    ? new int[0]
                    : text.Split('|').Select(part => (int)ConvertValue(part, typeof(int))).ToArray();
            }
            if (InType.IsEnum)
            {
                return Enum.ToObject(InType, Convert.ToInt32(ConvertValue(InValue, typeof(int))));
            }
            if (InType == typeof(bool))
            {
                return Convert.ToInt64(ConvertValue(InValue, typeof(long))) != 0;
            }
            if (InValue is string)
            {
                string text = ((string)InValue).Trim();
                double number;
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    number = 0;
                }
                InValue = number;
            }
            if (InType == typeof(int) || InType == typeof(long))
            {
                return Convert.ChangeType(InValue is double ? Math.Truncate((double)InValue) : InValue, InType, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(InValue, InType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The table name, columns and ID column of a row class.
        /// </summary>
        private class TableInfo
        {
            private static readonly Dictionary<Type, TableInfo> cache = new Dictionary<Type, TableInfo>();

            public Type Type;
            public string Name;
            public PropertyInfo[] Columns;
            public PropertyInfo Key;
            private Dictionary<string, PropertyInfo> byName;

            public static TableInfo Of(Type InType)
            {
                lock (cache)
                {
                    TableInfo info;
                    if (!cache.TryGetValue(InType, out info))
                    {
                        info = new TableInfo(InType);
                        cache[InType] = info;
                    }
                    return info;
                }
            }

            private TableInfo(Type InType)
            {
                Type = InType;
                Name = InType.Name;
                PropertyInfo[] properties = InType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0)
                    .ToArray();
                PropertyInfo[] synced = properties.Where(p => p.GetCustomAttribute<SyncAttribute>(true) != null)
                    .OrderBy(p => p.GetCustomAttribute<SyncAttribute>(true).SyncIndex)
                    .ToArray();
                Columns = synced.Length > 0 ? synced : properties.OrderBy(p => p.MetadataToken).ToArray();
                Key = Columns.FirstOrDefault(p => p.Name == "ID") ?? Columns[0];
                byName = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (PropertyInfo property in properties)
                {
                    byName[property.Name] = property;
                }
            }

            public PropertyInfo Find(string InColumn)
            {
                PropertyInfo property;
                return byName.TryGetValue(InColumn, out property) ? property : null;
            }
        }
    }

    /// <summary>
    /// Shortcuts over SQLite3Handle.
    /// </summary>
    public static class SQLite3Utility
    {
        /// <summary>
        /// The row with ID InID in InHandle, inserted with default values first if missing.
        /// </summary>
        public static T SelectOrInsertByID<T>(SQLite3Handle InHandle, int InID) where T : Base
        {
            return InHandle.SelectOrInsertByID<T>(InID);
        }
    }
}
