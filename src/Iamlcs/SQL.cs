using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Iamlcs
{
    /// <summary>
    /// Accès à une base SQL Server nommée par sa chaîne de connexion (App.config).
    /// showErrors vrai : l'erreur et l'instruction s'affichent et le résultat reste vide ;
    /// faux : l'exception remonte à l'appelant.
    /// </summary>
    public class SQL
    {
        public string CommandText = "";
        /// <summary>Valeurs des paramètres (@nom) de CommandText pour GetDataTable.</summary>
        public Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public int RowsAffected;
        public SqlConnection Connection;
        private readonly bool showErrors;

        public SQL(string database, bool showErrors = true)
        {
            this.showErrors = showErrors;
            // An unknown name makes ConnectionStrings[database] null, and this line then throws.
            Connection = new SqlConnection(ConfigurationManager.ConnectionStrings[database].ConnectionString);
        }

        public DataTable GetDataTable()
        {
            DataTable table = new DataTable();
            try
            {
                // The adapter opens and closes the connection itself.
                using (SqlDataAdapter adapter = new SqlDataAdapter(CommandText, Connection))
                {
                    foreach (KeyValuePair<string, object> parameter in Parameters)
                    {
                        adapter.SelectCommand.Parameters.AddWithValue(parameter.Key, parameter.Value);
                    }
                    adapter.Fill(table);
                }
            }
            catch (Exception ex) when (showErrors)
            {
                // The table is returned as Fill left it, usually empty. When showErrors is false,
                // the filter does not match and the exception propagates.
                ShowError(ex);
            }
            return table;
        }

        /// <summary>
        /// Exécute une instruction delete, insert ou update ; sync vrai l'inscrit aussi dans le
        /// journal de synchronisation (SyncJournal) que le site web recopie.
        /// </summary>
        public void DoDIU(bool sync, string login)
        {
            // Reset so a failed call does not keep the previous count.
            RowsAffected = 0;
            try
            {
                Connection.Open();
                // The statement and its journal row commit together. On an error, disposing the
                // uncommitted transaction rolls both back.
                using (SqlTransaction transaction = Connection.BeginTransaction())
                {
                    SqlCommand command = new SqlCommand(CommandText, Connection, transaction);
                    RowsAffected = command.ExecuteNonQuery();
                    if (sync)
                    {
                        // Parameters store the statement text exactly as it was run.
                        SqlCommand journal = new SqlCommand("insert into SyncJournal(SyncJournalStatement,SyncJournalLogin,SyncJournalDate) values(@statement,@login,getdate())", Connection, transaction);
                        journal.Parameters.AddWithValue("@statement", CommandText);
                        journal.Parameters.AddWithValue("@login", login);
                        journal.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex) when (showErrors)
            {
                RowsAffected = 0;
                ShowError(ex);
            }
            finally
            {
                // The connection is also closed when the exception propagates.
                Connection.Close();
            }
        }

        private void ShowError(Exception ex)
        {
            System.Windows.MessageBox.Show(ex.Message + "\n\n" + CommandText, "dox@ML", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
