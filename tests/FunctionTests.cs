/*
 * Checks Function.CopyDataSet on a one-row table of three columns. A |-delimited list keeps just
 * those columns in the copy and leaves the source untouched, while * or an empty list keeps them
 * all.
 */
using System.Data;
using taltanix.data;
using Xunit;

public class FunctionTests
{
    static DataSet Sample()
    {
        DataSet ds = new DataSet();
        DataTable t = ds.Tables.Add("t");
        t.Columns.Add("f1");
        t.Columns.Add("f2");
        t.Columns.Add("f3");
        t.Rows.Add("a", "b", "c");
        return ds;
    }

    [Fact]
    public void CopyDataSetKeepsTheListedColumnsOfACopy()
    {
        DataSet ds = Sample();
        DataSet copy = Function.CopyDataSet(ds, "|f1|f3|");
        Assert.Equal(new[] { "f1", "f3" }, new[] { copy.Tables[0].Columns[0].ColumnName, copy.Tables[0].Columns[1].ColumnName });
        Assert.Equal(2, copy.Tables[0].Columns.Count);
        Assert.Equal("c", copy.Tables[0].Rows[0]["f3"]);
        Assert.Equal(3, ds.Tables[0].Columns.Count);
        Assert.Equal(3, Function.CopyDataSet(ds, "*").Tables[0].Columns.Count);
        Assert.Equal(3, Function.CopyDataSet(ds, "").Tables[0].Columns.Count);
    }
}
