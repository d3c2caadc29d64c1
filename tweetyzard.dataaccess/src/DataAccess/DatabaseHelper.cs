/*
 * Copies all rows of a DataTable into a named SQL Server table in one bulk operation, opening a
 * connection from the DbConnectionString app setting on each call and disposing it afterwards.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace tweetyzard.dataaccess.DataAccess
{
    public static class DatabaseHelper
    {
        public static bool SqlBulkInsert(string tableName, DataTable dataTable)
        {
            bool functionReturnValue = false;
            try
            {
                string connString = System.Configuration.ConfigurationSettings.AppSettings["DbConnectionString"].ToString();

                using (SqlConnection conn = new SqlConnection(connString))
                {
                    conn.Open();
                    using (SqlBulkCopy bulk = new SqlBulkCopy(conn))
                    {
                        bulk.DestinationTableName = tableName;
                        // Columns map by position by default, so the DataTable's column order must
                        // match the destination table's.
                        bulk.WriteToServer(dataTable);
                    }
                    functionReturnValue = true;
                }
            }
            catch (SqlException)
            {
                functionReturnValue = false;
                // Rethrows, so callers get the SqlException rather than a false result.
                throw;
            }
            return functionReturnValue;
        }
    }
}
