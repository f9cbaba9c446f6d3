/*
 * Returns a copy of a DataSet whose first table keeps only the columns named in a pipe-delimited
 * list; the source is untouched.
 */
using System;
using System.Data;
using System.Web;

namespace taltanix.data
{
	public class Function //可共享函数
	{
		/// <summary>
		/// 复制DataSet，筛选字段
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// <param name="colList">字段列表，如f1|f2|f3</param>
		/// <returns></returns>
		public static DataSet CopyDataSet(DataSet ds,string colList)
		{
			DataSet rs=ds.Copy();
			if(colList!="*" && colList!="")
			{
				for (bool repeat=true;repeat;)
				{
					repeat=false;
					foreach(DataColumn dc in rs.Tables[0].Columns)
					{
						// A column survives only if "|name|" appears in colList, so "|f1|f2|"
						// keeps f1 and f2.
						if(colList.IndexOf('|' + dc.ColumnName + '|')<0)
						{
							// Removing inside foreach breaks enumeration, so the scan restarts
							// after each removal.
							rs.Tables[0].Columns.Remove(dc);
							repeat=true;
							break;
						}
						repeat=false;
					}
				}
			}
			return rs;
		}

	}
}
