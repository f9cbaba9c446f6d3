/*
 * Contract for SQL text, DataSets, integer values and commands selected by a DataConst key and
 * filtered by a Hashtable.
 */
using System.Collections;
using System.Data;

namespace taltanix.data
{
	public interface ICommon
	{
		string GetSQL(DataConst KeyIndex,Hashtable search);
		DataSet GetDataSet(DataConst KeyIndex,Hashtable search);
		int GetValue(DataConst KeyIndex,Hashtable search);
		void ExecSQL(DataConst KeyIndex,Hashtable search);
	}
}
