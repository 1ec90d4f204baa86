/*
 * Opens MySQL connections from the "POS" connection string in the application configuration, and
 * fills DataTables from SQL text run on a connection the caller supplies.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            // The connection is returned already open, and the caller is responsible for closing
            // it.
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["POS"].ConnectionString);
            conn.Open();
            return conn;
        }

        public DataTable List(string strSql, MySqlConnection conn)
        {
            DataTable dt = new DataTable();
            new MySqlDataAdapter(strSql, conn).Fill(dt);
            return dt;
        }
    }
}
