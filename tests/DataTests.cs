/*
 * Checks DataAdaptor's IData against the SQL Server that SqlServerFixture provides. It covers
 * connection settings and the database picked by the current token, each way of running
 * statements, connections used from many threads, transaction rollback and how nulls come back.
 * Most tests first call Use with a token of their own, so they work in a database no other test
 * touches.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using taltanix.data;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel. This matters because the token and settings
/// set through SqlServerFixture are read by the one shared DataAdaptor.DataObject.
/// </summary>
[Collection("SqlServer")]
public class DataTests
{
    readonly IData data = DataAdaptor.DataObject;

    [Fact]
    public void ConnectsWithTheSettingsAndTheDatabaseThatTheTokenNames()
    {
        SqlServerFixture.Use("guest-Shop1");
        // Server, user and password come from the settings, while the token guest-Shop1 picks
        // database Shop1.
        data.TestDataConnect();
        Assert.Equal("127.0.0.1,14331", data.GetServerName());
        Assert.Equal("sa", data.GetUserName());
        Assert.Equal("tests", data.GetPassword());
        Assert.Equal("Shop1", data.GetDatabaseName());
        Assert.Contains("Initial Catalog=Shop1", data.GetConnectString());
        Assert.Equal("Shop1", data.GetConnect().Database);
        SqlServerFixture.Use("");
        Assert.Equal("Default", data.GetDatabaseName());
        SqlServerFixture.Use("guest-Shop1");
        // SetDBName set to 1 makes the connection string name Default even though the token names
        // Shop1. The finally clears it so later tests get the token's database again.
        SqlServerFixture.Setting("SetDBName", "1");
        try
        {
            Assert.Contains("Initial Catalog=Default", data.GetConnectString());
        }
        finally
        {
            SqlServerFixture.Setting("SetDBName", null);
        }
    }

    [Fact]
    public void RunsEachFormOfStatement()
    {
        SqlServerFixture.Use("guest-Statements");
        data.ExecSql("insert into 仓库(分店ID) values(1)");
        // 客户信息 starts empty in this test's database, so Insert returns the new identities 1 and
        // then 2.
        Assert.Equal(1, data.Insert("insert into 客户信息(名称,类别,停用) values('东方','客户',0)"));
        Assert.Equal(2, data.Insert("insert into 客户信息(名称,类别,停用) values('西城','供应商',1)"));
        data.ExecTran(new ArrayList { "update 客户信息 set 助记码='DF' where ID=1", "update 仓库 set 分店ID=2" });
        Assert.Equal("DF", data.ReturnFieldValue("select 助记码 from 客户信息 where ID=1"));
        Assert.Equal(2, data.ReturnFieldValue("select 分店ID from 仓库"));
        Assert.Equal(2, data.ReturnRsCount("客户信息"));
        Assert.True(data.Exists("select * from 客户信息 where 类别='供应商'"));
        Assert.False(data.Exists("select * from 客户信息 where 类别='员工'"));
        DataSet ds = data.ReturnDataSet("select ID,名称 from 客户信息 order by ID");
        Assert.Equal("西城", ds.Tables[0].Rows[1]["名称"]);
        // ID must come back typed as int, not as long or string.
        Assert.Equal(typeof(int), ds.Tables[0].Columns["ID"].DataType);
        DataSet named = new DataSet();
        data.ReturnDataSet(named, "客户", "select 名称 from 客户信息 where 停用=0");
        Assert.Equal("东方", named.Tables["客户"].Rows[0][0]);
        data.ReturnDataSet(named, "仓库", "select 分店ID from 仓库");
        Assert.Equal(2, named.Tables["仓库"].Rows[0][0]);
        DataSet filled = new DataSet();
        data.ReturnDataSet(filled, "select count(*) from 客户信息");
        Assert.Equal(2, filled.Tables[0].Rows[0][0]);
        // The test expects GetFieldList to prefix each selected field with the alias and drop the
        // fields named in the last argument. Names are matched whole, so 客户ID leaves ID in.
        Assert.Equal("A.名称,A.类别", data.GetFieldList("A", "select ID,名称,类别 from 客户信息", "ID"));
        Assert.Equal("A.ID,A.名称", data.GetFieldList("A", "select ID,名称,类别 from 客户信息", "客户ID,类别"));
    }

    [Fact]
    public void ConcurrentRequestsNeverShareAConnection()
    {
        Exception failure = null;
        // Eight threads each open, use and close 200 connections of the Pool setting. An exception
        // on any thread is kept in failure and checked after all have joined, because an assertion
        // failing inside a thread would not be reported as this test's failure.
        Thread[] requests = Enumerable.Range(0, 8).Select(_ => new Thread(() =>
        {
            try
            {
                for (int i = 0; i < 200; i++)
                {
                    SqlConnection connection = data.GetConnect("Pool");
                    Assert.Equal(1, new SqlCommand("select 1", connection).ExecuteScalar());
                    connection.Close();
                }
            }
            catch (Exception e)
            {
                failure = e;
            }
        })).ToArray();
        foreach (Thread request in requests) request.Start();
        foreach (Thread request in requests) request.Join();
        Assert.Null(failure);
    }

    [Fact]
    public void ExecTranRollsBackEveryStatementWhenOneFails()
    {
        SqlServerFixture.Use("guest-Tran");
        // The second statement names a table that does not exist. The test expects a message
        // starting with 错误事务: and no row left from the first insert.
        Exception e = Assert.ThrowsAny<Exception>(() => data.ExecTran(new ArrayList { "insert into 仓库(分店ID) values(1)", "insert into 无此表(ID) values(1)" }));
        Assert.StartsWith("错误事务:", e.Message);
        Assert.Equal(0, data.ReturnRsCount("仓库"));
    }

    [Fact]
    public void ReturnFieldValueGivesEmptyTextOrZeroForNull()
    {
        SqlServerFixture.Use("guest-Null");
        SqlServerFixture.Store("客户信息(名称,助记码)", new object[] { "南湖", null });
        Assert.Equal("", data.ReturnFieldValue("select 助记码 from 客户信息"));
        // max over an empty table gives SQL NULL, which is expected to come back as 0, while the
        // null text column above gives an empty string.
        Assert.Equal(0, data.ReturnFieldValue("select max(ID) from 仓库"));
    }

    [Fact]
    public void EachTokenHasItsOwnDatabase()
    {
        // Rows stored under one token must not be seen under another, since each token names its
        // own database.
        SqlServerFixture.Use("guest-ShopA");
        SqlServerFixture.Store("仓库(分店ID)", new object[] { 1 });
        Assert.Equal(1, data.ReturnRsCount("仓库"));
        SqlServerFixture.Use("guest-ShopB");
        Assert.Equal(0, data.ReturnRsCount("仓库"));
    }
}
