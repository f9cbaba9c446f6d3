// Does the host's part that ASP.NET does: appSettings in the .config point at the SQL Server
// stand-in, and the request's Token names the database. Stores a few customers, then reads them
// back through DataAdaptor.DataObject and DataAdaptor.CommonObject.
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using taltanix.data;

class Program
{
    static void Main()
    {
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
        HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/default.aspx", "Token=example-Shop1"), new HttpResponse(TextWriter.Null));
        IData data = DataAdaptor.DataObject;
        data.TestDataConnect();
        Console.WriteLine("Database: " + data.GetDatabaseName());
        foreach (string name in new[] { "东方电脑", "西城科技", "南湖商贸" })
        {
            SqlConnection connection = data.GetConnect();
            SqlCommand insert = new SqlCommand("insert into 客户信息(名称,类别,系统编号,停用,分店ID) values(@名称,'客户','01',0,1)", connection);
            insert.Parameters.AddWithValue("@名称", name);
            insert.ExecuteNonQuery();
            connection.Close();
        }
        Console.WriteLine("Customers: " + data.ReturnRsCount("客户信息"));
        DataSet ids = DataAdaptor.CommonObject.GetDataSet(DataConst._数据集_全部客户ID, new Hashtable());
        foreach (DataRow id in ids.Tables[0].Rows)
            Console.WriteLine(id["id"] + ": " + data.ReturnFieldValue("select 名称 from 客户信息 where ID=" + id["id"]));
    }
}
