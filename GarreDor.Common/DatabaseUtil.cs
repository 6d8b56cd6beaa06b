/*
 * Runs PostgreSQL functions through Npgsql and returns or ignores their result sets. Each public
 * call opens and disposes its own connection from GlobalVariables.ConnectionString. The exception
 * is the transaction overload, which borrows the transaction's connection and leaves it open.
 * CreateCommand builds every call as SELECT * FROM a function with named arguments. Its rows fill
 * a DataSet, or the non-query paths run it and drop them.
 */
namespace GarreDor.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.Json;
    using Npgsql;
    using NpgsqlTypes;

    /// <summary>
    /// Runs the database's functions (schema dbo) on GlobalVariables.ConnectionString. Parameters
    /// go by name, without the @; a DataTable goes as jsonb, one object a row.
    /// </summary>
    public class DatabaseUtil
    {
        public DataSet ExecuteDataSetProcedure(string procedureName, List<KeyValuePair> parameters, bool flag)
        {
            DataSet dataSet = new DataSet();
            using (NpgsqlConnection connection = new NpgsqlConnection(GlobalVariables.ConnectionString))
            {
                connection.Open();
                // The function's rows land in one table, so callers read Tables[0]. The connection
                // is disposed before return, and the DataSet keeps only copied data.
                using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(this.CreateCommand(procedureName, connection, parameters)))
                {
                    adapter.Fill(dataSet);
                }
            }
            return dataSet;
        }

        public void ExecuteNonQueryProcedure(string procedureName, List<KeyValuePair> parameters)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(GlobalVariables.ConnectionString))
            {
                connection.Open();
                this.CreateCommand(procedureName, connection, parameters).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs inside the transaction; a null transaction means a connection of its own.
        /// </summary>
        public void ExecuteNonQueryProcedure(string procedureName, NpgsqlTransaction transaction, List<KeyValuePair> parameters)
        {
            if (transaction == null)
            {
                this.ExecuteNonQueryProcedure(procedureName, parameters);
                return;
            }
            // The command runs on the transaction's connection, which stays open. Commit, rollback
            // and closing belong to the caller.
            NpgsqlCommand command = this.CreateCommand(procedureName, transaction.Connection, parameters);
            command.Transaction = transaction;
            command.ExecuteNonQuery();
        }

        private NpgsqlCommand CreateCommand(string procedureName, NpgsqlConnection connection, List<KeyValuePair> parameters)
        {
            NpgsqlCommand command = new NpgsqlCommand();
            command.Connection = connection;
            List<string> arguments = new List<string>();
            foreach (KeyValuePair parameter in parameters)
            {
                // Placeholders are numbered by position. The caller's name serves only as the
                // argument label. For example, ("@batchid", 2) as the first entry becomes "batchid
                // => @p0".
                string name = "p" + arguments.Count;
                arguments.Add(parameter.Name.TrimStart('@') + " => @" + name);
                DataTable table = parameter.Value as DataTable;
                if (table != null)
                {
                    // Each row becomes a column-name-to-value dictionary, with DBNull turned into
                    // JSON null. For example, a SerialNo column with rows "SN-1" and "" serializes
                    // as [{"SerialNo":"SN-1"},{"SerialNo":""}].
                    var rows = table.Rows.Cast<DataRow>().Select(row => table.Columns.Cast<DataColumn>().ToDictionary(column => column.ColumnName, column => row.IsNull(column) ? null : row[column]));
                    command.Parameters.Add(new NpgsqlParameter(name, NpgsqlDbType.Jsonb) { Value = JsonSerializer.Serialize(rows) });
                }
                else
                {
                    // A null value is sent as SQL NULL. Otherwise AddWithValue infers the database
                    // type from the CLR value, such as decimal as numeric or DateOnly as date.
                    command.Parameters.AddWithValue(name, parameter.Value ?? DBNull.Value);
                }
            }
            // A name without a schema gets dbo., so "SaveOffer" and "dbo.SaveOffer" call the same
            // function.
            string function = procedureName.Contains('.') ? procedureName : "dbo." + procedureName;
            // For example: SELECT * FROM dbo.GetOffer(off_batchid => @p0, ...). Names are
            // unquoted, so PostgreSQL folds them to lower case, and "@off_prodCode" matches a
            // parameter off_prodcode.
            command.CommandText = "SELECT * FROM " + function + "(" + string.Join(", ", arguments) + ")";
            return command;
        }
    }
}
