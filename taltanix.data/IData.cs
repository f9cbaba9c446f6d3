/*
 * Contract for SQL Server data access: connection details and connections, running SQL singly or
 * as a batch, and reading DataSets, counts, existence checks and single field values.
 */
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.Web;

namespace taltanix.data
{
	#region 接口
	public interface IData
	{
		string GetServerName();				//获得服务器名称
		string GetDatabaseName();			//获得数据库名称
		string GetUserName();				//获得用户名
		string GetPassword();				//获得密码
		void TestDataConnect();				//测试数据库连接
		string GetConnectString();			//获得连接字符串
		SqlConnection GetConnect();	//获得连接
		SqlConnection GetConnect(string dbName);	//获得连接
		
		void ExecSql(string sql);			//对数据库执行SQL语句
		/// <summary>
		/// The ArrayList holds SQL statement strings that are executed as one group.
		/// </summary>
		void ExecTran(ArrayList sql);		//对数据库执行一组SQL语句
		
		DataSet ReturnDataSet(string sql);	//执行SQL语句并返回DataSet
		void ReturnDataSet(DataSet ds,string sql);	//执行SQL语句并填充DataSet
		/// <summary>
		/// Like the two-argument overload, but also names the table in the DataSet that the results
		/// are filled into.
		/// </summary>
		void ReturnDataSet(DataSet ds,string tableName,string sql);	//执行SQL语句并填充DataSet
		int ReturnRsCount(string sql);		//执行SQL语句并返回记录数
		bool Exists(string sql);			//执行SQL语句。根据返回值是否为0，判断SQl存在

		object ReturnFieldValue(string sql);//返回字段字
		int Insert(string sql);				//插入一条记录
		string GetFieldList(string showName,string sql,string delField);//得到字段列表
	}
	#endregion
		}
