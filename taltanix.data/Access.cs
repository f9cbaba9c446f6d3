/*
 * Implements IData for the back end that DataAdaptor loads when the DataType setting is Access,
 * and none of its members touch a database. The getters return empty strings, the counts and
 * Insert return 0, Exists returns true, the lookups and connections return null, and the void
 * members return at once.
 */
using System.Data;
using System.Data.SqlClient;
namespace taltanix.data
{
    class Access:IData
    {
        public string GetServerName()
        {
            return "";
        }

        public string GetDatabaseName()
        {
            return "";
        }

        public string GetUserName()
        {
            return "";
        }

        public string GetPassword()
        {
            return "";
        }

        public void TestDataConnect()
        {

        }

        public void ExecSql(string sql)
        {

	    }

        public bool Exists(string sql)
        {
            // Reports true for every query without running it.
            return true;
        }
        public void ExecTran(System.Collections.ArrayList sql)
        {
        }

        public DataSet ReturnDataSet(string sql)
        {
            // The caller gets a new, empty DataSet, since the two-argument overload adds nothing
            // to it.
            DataSet ds = new DataSet();
            this.ReturnDataSet(ds, sql);
            return ds;
        }

        public void ReturnDataSet(DataSet ds, string sql)
        {

        }
        public void ReturnDataSet(DataSet ds, string tableName, string sql)
        {

        }
        public int ReturnRsCount(string sql)
        {
            return 0;
        }

        public object ReturnFieldValue(string sql)
        {
            return null;
        }

        public string GetFieldList(string showName,string sql, string delField)
        {
            return "";
        }
        public int Insert(string sql)
        {
            return 0;
        }

        public SqlConnection GetConnect()
        {
            // Both overloads return null rather than an open connection.
            return null;
        }

        public SqlConnection GetConnect(string dbName)
        {
            return null;
        }

        public string GetConnectString()
        {
            return "";
        }
    }
}
