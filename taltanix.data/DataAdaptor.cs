/*
 * Picks the database back end at run time and hands it out as two static objects. The first read
 * of DataObject or CommonObject runs CreateData. CreateData reads the DataType app setting and
 * loads two classes from the taltanix.data assembly, one named after the setting for IData and one
 * with DataAdaptor appended for ICommon, filling both fields together.
 */
using System.Web;
using System.Reflection;
using System.Configuration;
namespace taltanix.data
{
    public class DataAdaptor
    {
        private static IData dataObject;
        private static ICommon commonObject;

        public static IData DataObject
        {
            get
            {
                if (dataObject == null)
                {
                    CreateData();
                }
                return dataObject;
            }
        }

        public static ICommon CommonObject
        {
            get
            {
                if (commonObject == null)
                {
                    CreateData();
                }
                return commonObject;
            }
        }

        private static void CreateData()
        {
            string DataType = ConfigurationManager.AppSettings["DataType"]; //取得数据库类型

            // With no setting, the names resolve to MsSQL.
            if (DataType == null) DataType = "MsSQL"; //默认为MSSQL

            dataObject = (IData)Assembly.Load("taltanix.data").CreateInstance("taltanix.data." + DataType); //创建数据对象

            commonObject = (ICommon)Assembly.Load("taltanix.data").CreateInstance("taltanix.data." + DataType + "DataAdaptor"); //创建数据对象

        }


	    /// <summary>
	    /// Returns "Computer" whatever ClientNo is.
	    /// </summary>
	    public static string GetDataBaseName(string ClientNo)
	    {
            return "Computer";
	    }

        
    }
}
