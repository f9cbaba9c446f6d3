/*
 * Runs IData work against SQL Server and chooses the database for each HTTP request.
 * GetDatabaseName takes the name from the Token query string or from configuration.
 * GetConnectString builds the connection string from app settings, and GetConnect hands out an
 * open connection from a static shared list. Each query method takes its connection from
 * GetConnect, runs one command or fill, and closes it in finally, which frees it for GetConnect to
 * reuse.
 */
using System;
using System.Collections;
using System.Web;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
namespace taltanix.data
{
    class MsSQL:IData
    {
        /// <summary>
        /// Shared by every instance and thread, it holds each connection GetConnect has created. A
        /// Closed entry is free for reuse.
        /// </summary>
        private static ArrayList ConnectList; //连接数组
        /// <summary>
        /// Serialises the search of ConnectList and the append to it in GetConnect.
        /// </summary>
        private static readonly object ConnectLock = new object();

        public string GetServerName()
        {
            return ConfigurationManager.AppSettings["ServerName"];
        }
        
        public string GetDatabaseName()
        {
            // Reads the current request, so this needs HttpContext.Current and fails outside a web
            // request.
            string Token = HttpContext.Current.Request.QueryString["Token"];
            if(Token==null||Token=="")Token="-";
            
	    
            // The database name is the second dash-separated part, so Token "abc-Sales" gives
            // Sales. Token "abc", or a missing Token (made "-", which splits into two empty
            // parts), gives an empty name and falls back to the DataBaseName setting.
            string[] TokenParts = Token.Split('-');
            string DataBaseName = TokenParts.Length > 1 ? TokenParts[1] : "";
            if (DataBaseName == "")
                DataBaseName = ConfigurationManager.AppSettings["DataBaseName"];
            return DataBaseName;
        }

        public string GetUserName()
        {
            return ConfigurationManager.AppSettings["UserName"];
        }

        public string GetPassword()
        {
            return ConfigurationManager.AppSettings["PassWord"];
        }

        public void TestDataConnect()
        {
            string dbName = GetDatabaseName();
            // Opens a fresh connection outside ConnectList, so the test leaves the shared list
            // untouched.
            SqlConnection sqlCon = new SqlConnection(GetConnectString(dbName));
            try
            { 
                sqlCon.Open();
            }
            catch (SqlException e)
            {
		        throw e;
            }
            finally
            {
                sqlCon.Close();
            }
        }

        public void ExecSql(string sql)
        {

            // GetConnect returns the connection already open. Closing it in finally is what lets
            // GetConnect hand it out again.
            SqlConnection sqlCon = GetConnect();
            SqlCommand cmd = new SqlCommand(sql, sqlCon);
            cmd.CommandTimeout = 60;
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw e;
            }
            finally
            {
                sqlCon.Close();
            }
        }

        public void ExecTran(System.Collections.ArrayList sql)
        {
            SqlConnection cn = GetConnect();
            if (cn.State == ConnectionState.Closed) cn.Open();
            SqlTransaction myTrans;      
            myTrans = cn.BeginTransaction();     
            string submitsql="";
            try
            {
                
                // Statements run in list order inside one transaction. submitsql is set before
                // each one runs, so on failure it names the statement that failed.
                for (int i = 0; i < sql.Count; i++)
                {   
                    submitsql=sql[i].ToString();
                    SqlCommand cmd = new SqlCommand(sql[i].ToString(), cn);
                    // Each statement may run for up to an hour, against 60 seconds elsewhere in
                    // this class.
                    cmd.CommandTimeout = 3600;   
                    cmd.Transaction = myTrans;
                    cmd.ExecuteNonQuery();
                }
                myTrans.Commit();

            }
            catch (SqlException e)
            {
                // A SqlException rolls back every statement already run. It is then rethrown as a
                // System.Exception carrying the connection string, the failing statement and the
                // message.
                myTrans.Rollback();
                throw new System.Exception("错误事务:" + cn.ConnectionString + submitsql + e.Message);    
            }
            finally
            {
                cn.Close();
            }
        }

        public DataSet ReturnDataSet(string sql)
        {
            DataSet ds = new DataSet();
            this.ReturnDataSet(ds, sql);
            return ds;
        }

        public void ReturnDataSet(DataSet ds, string sql)
        {
            // An empty table name means the adapter's default table name, Table.
            ReturnDataSet(ds, "", sql);
        }
        
        public void ReturnDataSet(DataSet ds, string tableName, string sql)
        {
            SqlConnection sqlCon = GetConnect();
            SqlDataAdapter sda = new SqlDataAdapter(sql, sqlCon);
            sda.SelectCommand.CommandTimeout = 60;
            try
            {
                if(ds==null)ds=new DataSet();
                // The first Fill always runs. Up to two more run only while the expected table
                // (tableName, or Table when it is empty) is still missing, for example when the
                // query gave no result set.
                for(int i=0;i<3 && (i==0 || !ds.Tables.Contains(tableName != "" ? tableName : "Table"));i++)
                {
                    if (tableName != "") sda.Fill(ds, tableName); else sda.Fill(ds);
                }
            }
            catch (System.Exception e)
            {
                // Any failure, not only a SqlException, is rethrown with the connection string and
                // SQL in front of the message.
                throw new System.Exception("错误数据集:" + sqlCon.ConnectionString + sql + e.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }

        public DataSet ReturnDataSet(string sql, ArrayList values) //执行SQL语句并返回DataSet，values依次为参数@p0,@p1...
        {
            DataSet ds = new DataSet();
            SqlConnection sqlCon = GetConnect();
            SqlDataAdapter sda = new SqlDataAdapter(sql, sqlCon);
            sda.SelectCommand.CommandTimeout = 60;
            // Binds values in order, so values [5, null] give @p0 = 5 and @p1 = DBNull.Value.
            for (int i = 0; i < values.Count; i++)
                sda.SelectCommand.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            try
            {
                // Unlike the overload above, there is one Fill and no wrapping, so errors reach
                // the caller as thrown.
                sda.Fill(ds);
            }
            finally
            {
                sqlCon.Close();
            }
            return ds;
        }

        public bool Exists(string sql)
        {
            bool exist = true;
            
            int result = 0;
            SqlConnection sqlCon = GetConnect();
            
            // sql must be a query that is valid inside EXISTS. "select 1 from T where id=3"
            // becomes "if exists(select 1 from T where id=3) select 1 else select 0", whose int
            // result the cast reads.
            string cmdText=String.Format("if exists({0}) select 1 else select 0",sql);
            
            SqlCommand cmd = new SqlCommand(cmdText, sqlCon);
            cmd.CommandTimeout = 60;
            try
            {
                result = (int)cmd.ExecuteScalar();
                if (result == 0) exist = false;
            }
            catch (SqlException e)
            {
                throw e;
            }
            finally
            {
                sqlCon.Close();
            }
            return exist;
        }

        public int ReturnRsCount(string sql)
        {
            string cmdText;
            
            int count = 0;
            SqlConnection sqlCon = GetConnect();
                      
            // sql supplies everything after FROM, so "T where id>3" becomes "select count(*) from
            // T where id>3". count(*) yields an int for the cast.
            cmdText ="select count(*) from " + sql;
            
            SqlCommand cmd = new SqlCommand(cmdText, sqlCon);
            cmd.CommandTimeout = 60;
            try
            {
                count = (int)cmd.ExecuteScalar();
            }
            catch (SqlException e)
            {
                throw e;
            }
            finally
            {
                sqlCon.Close();
            }
            return count;
        }

        public object ReturnFieldValue(string sql)
        {
            object fieldValue = null;
            SqlConnection sqlCon = GetConnect();
            SqlDataAdapter sda = new SqlDataAdapter(sql, sqlCon);
            sda.SelectCommand.CommandTimeout = 60;
            DataSet ds = new DataSet();
            try
            {
                // Fills up to three times while no table has appeared. If none appears, an
                // exception is raised, and the catch below wraps it again.
                for (int i = 0; i < 3 && ds.Tables.Count <= 0; i++) sda.Fill(ds);//三次取值
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        fieldValue = ds.Tables[0].Rows[0][0];
                    }
                    // Both a result with no rows and a NULL cell end here. A string first column
                    // gives "" and any other type gives 0, so select max(id) over an empty table
                    // returns 0.
                    if (fieldValue == DBNull.Value || fieldValue == null)
                    {
                        if (ds.Tables[0].Columns[0].DataType.FullName == "System.String")
                            fieldValue = "";
                        else
                            fieldValue = 0;
                    }
                }
                else throw new System.Exception("获取值超时");
            }
            catch (System.Exception e)
            {
                throw new System.Exception("错误值" + sqlCon.ConnectionString + sql + e.Message);
            }
            finally
            {
                sqlCon.Close();
            }
            return fieldValue;
        }

        public int Insert(string sql)
        {
            // Appending the identity query makes the batch's result the last identity value.
            // ReturnFieldValue reads it and ToInt32 converts it, giving 0 when it is NULL.
            sql = sql + " select @@IDENTITY";
            return System.Convert.ToInt32(this.ReturnFieldValue(sql));
        }
        /// <summary>
        /// Runs sql and uses only its column names. showName "a", columns id,name,pwd and delField
        /// "pwd" yield "a.id,a.name". delField splits on ',' or '|', and names must match exactly,
        /// case included.
        /// </summary>
        public string GetFieldList(string showName,string sql, string delField)
        {
            SqlConnection sqlcon = GetConnect();
            string fieldList = "";
            try
            {
            SqlCommand cmd = new SqlCommand(sql, sqlcon);
            cmd.CommandType = CommandType.Text;
            SqlDataReader reader;
            reader = cmd.ExecuteReader();

            for (int j = 0; j < reader.FieldCount; j++)
            {
                string columnsName = reader.GetName(j);
                //获取的field的名称
                if (Array.IndexOf(delField.Split(',', '|'), columnsName) < 0)
                {
                    fieldList = fieldList + showName + "." + columnsName + ",";
                }
                
            }
            // Strips the trailing comma; if every column is excluded, the result is empty.
            while (fieldList.EndsWith(","))
            { 
                fieldList = fieldList.Substring(0, fieldList.Length - 1); 
            }
            }
            finally
            {
                sqlcon.Close();
            }
            return fieldList;
        }


        private static string GetConnectString(string dbName)
        {
            string ConnectType = ConfigurationManager.AppSettings["ConnectType"];
            string ConnectString = ConfigurationManager.AppSettings["ConnectString"];
            string ServerName = ConfigurationManager.AppSettings["ServerName"];
            string DataBaseName = ConfigurationManager.AppSettings["DataBaseName"];
            string UserName = ConfigurationManager.AppSettings["UserName"];
            string PassWord = ConfigurationManager.AppSettings["PassWord"];
            string SetDBName = ConfigurationManager.AppSettings["SetDBName"];

            // The requested name gives way to DataBaseName when it is empty or when SetDBName is
            // "1".
            if (dbName == "" || SetDBName=="1") dbName = DataBaseName;
            // With ConnectType windows, the configured ConnectString is returned unchanged and
            // dbName plays no part.
            if (ConnectType == "windows") 
                return ConnectString;
            else
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                // Missing settings become empty strings before they reach the builder.
                builder.DataSource = ServerName ?? "";
                builder.InitialCatalog = dbName ?? "";
                builder.UserID = UserName ?? "";
                builder.Password = PassWord ?? "";
                return builder.ConnectionString;
            }
        }

        public string GetConnectString()
        {
            string dbName = GetDatabaseName();

            return GetConnectString(dbName);
        }

        public SqlConnection GetConnect()
        {
            string dbName = GetDatabaseName();
            return GetConnect(dbName);
        }

        public SqlConnection GetConnect(string dbName)
        {
            lock (ConnectLock)
            {
                if (ConnectList == null)
                    ConnectList = new ArrayList();

                // An entry is reused only if it is non-null, its Database equals dbName and its
                // State is Closed. A connection another caller still holds open is skipped.
                foreach (SqlConnection connect in ConnectList)
                {
                    if (connect != null)
                        if (connect.Database == dbName)
                            if (connect.State == ConnectionState.Closed)
                            {
                                // The entry is reopened while the lock is held, so no other thread
                                // can pick it up.
                                connect.Open();
                                return connect;
                            }

                }            
                // When nothing matches, a new connection is opened and added. Two callers using
                // one database at once therefore end up with two entries.
                SqlConnection newConnect;
                newConnect = new SqlConnection(GetConnectString(dbName));
                newConnect.Open();
                ConnectList.Add(newConnect);
                return newConnect;
            }
        }
    }
}
