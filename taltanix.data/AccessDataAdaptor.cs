/*
 * Supplies the ICommon side of the Access back end and inherits its IData members from Access.
 * GetValue gives 0, GetSQL gives an empty string, GetDataSet gives null, and ExecSQL does nothing.
 */
using System.Collections;
using System.Data;

namespace taltanix.data
{
    class AccessDataAdaptor : Access, ICommon
    {

        #region ICommon 成员


        public int GetValue(DataConst IndexKey, Hashtable search)
        {
            int n = 0;


            return n;
        }

        public string GetSQL(DataConst IndexKey, Hashtable search)
        {

            string sql = "";

            return sql;
        }

        public DataSet GetDataSet(DataConst IndexKey, Hashtable search)
        {


            return null;
        }
        public void ExecSQL(DataConst IndexKey, Hashtable search)
        {

        }

        #endregion
    }
}
