/*
 * Runs the keyed queries and commands of ICommon (GetValue, GetDataSet, ExecSQL) on rows stored
 * through SqlServerFixture.Store, using IData for direct checks. Each test switches to its own
 * token, and so its own database, and stores the rows its keys read. It then compares values, or
 * columns joined with commas, with the numbers those rows should give. Search turns alternating
 * names and values into the Hashtable of parameters that each key takes.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using taltanix.data;
using Xunit;

/// <summary>The DataConst keys that MsSQLDataAdaptor handles, run as callers run them, on stored rows.</summary>
[Collection("SqlServer")]
public class KeyTests
{
    readonly ICommon common = DataAdaptor.CommonObject;
    readonly IData data = DataAdaptor.DataObject;

    /// <summary>
    /// Pairs are read as name then value. An odd count makes pairs[i + 1] throw
    /// IndexOutOfRangeException.
    /// </summary>
    static Hashtable Search(params object[] pairs)
    {
        Hashtable search = new Hashtable();
        for (int i = 0; i < pairs.Length; i += 2) search[pairs[i]] = pairs[i + 1];
        return search;
    }

    static object[] Row(params object[] values) { return values; }

    /// <summary>
    /// Only the first table of the returned set is used.
    /// </summary>
    DataTable Table(DataConst key, Hashtable search) { return common.GetDataSet(key, search).Tables[0]; }

    /// <summary>
    /// Values are joined with commas in row order. Convert.ToString turns null or DBNull into an
    /// empty string.
    /// </summary>
    static string Column(DataTable table, string column)
    {
        return string.Join(",", table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])));
    }

    [Fact]
    public void LogsInWithThePasswordOrTheSavedPassword()
    {
        SqlServerFixture.Use("guest-Login");
        SqlServerFixture.Store("职员信息(注册名,密码,姓名,分店ID,部门ID,停用)", Row("zhang", "pw", "张三", 1, 1, false));
        // The check is expected to give 1 when the password matches the staff member's and 0
        // otherwise.
        Assert.Equal(1, common.GetValue(DataConst._值_检查员工密码, Search("职员ID", 1, "密码", "pw")));
        common.ExecSQL(DataConst._命令_修改员工密码, Search("职员ID", 1, "密码", "new"));
        Assert.Equal(0, common.GetValue(DataConst._值_检查员工密码, Search("职员ID", 1, "密码", "pw")));
        Assert.Equal(1, common.GetValue(DataConst._值_检查员工密码, Search("职员ID", 1, "密码", "new")));
        Hashtable login = Search("用户名", "zhang", "密码", "new", "盾号", "", "ClientIP", "127.0.0.1", "SessionID", "s1");
        Assert.Equal("张三", Column(Table(DataConst._数据集_登陆, login), "姓名"));
        // The test expects (********) to log in only once an online record exists for session s1,
        // which 设置在线时间 creates. After that, the old password pw no longer logs in.
        login["密码"] = "(********)";
        Assert.Equal(0, Table(DataConst._数据集_登陆, login).Rows.Count);
        common.ExecSQL(DataConst._命令_设置在线时间, Search("Token", "s1", "PersonID", 1, "LoginInfo", ""));
        Assert.Equal("张三", Column(Table(DataConst._数据集_登陆, login), "姓名"));
        login["密码"] = "pw";
        Assert.Equal(0, Table(DataConst._数据集_登陆, login).Rows.Count);
    }

    [Fact]
    public void ANonNumericValueWhereANumberIsAskedRunsNoStatement()
    {
        SqlServerFixture.Use("guest-Number");
        SqlServerFixture.Store("职员信息(注册名,密码)", Row("li", "pw"));
        // A staff ID that is not a number must raise ArgumentException. The password read back
        // afterwards shows that no update ran.
        Assert.Throws<ArgumentException>(() => common.ExecSQL(DataConst._命令_修改员工密码, Search("职员ID", "1 or 1=1", "密码", "x")));
        Assert.Throws<ArgumentException>(() => common.GetValue(DataConst._值_检查员工密码, Search("职员ID", "1 or 1=1", "密码", "x")));
        Assert.Equal("pw", data.ReturnFieldValue("select 密码 from 职员信息"));
    }

    [Fact]
    public void KeepsTheSessionFromOnlineTimeToLogout()
    {
        SqlServerFixture.Use("guest-Session");
        common.ExecSQL(DataConst._命令_设置在线时间, Search("Token", "t1", "PersonID", 1, "LoginInfo", "first"));
        SqlServerFixture.Store("系统信息(供应商共享,验证参数)", Row(true, ""));
        // Backdating the online time lets the next call show that it refreshes the existing row's
        // time instead of adding a second row.
        data.ExecSql("update 在线人员 set 时间='2000-01-01'");
        common.ExecSQL(DataConst._命令_设置在线时间, Search("Token", "t1", "PersonID", 1, "LoginInfo", "second"));
        Assert.Equal(1, data.ReturnRsCount("在线人员"));
        Assert.True((DateTime)data.ReturnFieldValue("select 时间 from 在线人员") > DateTime.Today.AddDays(-1));
        // The refresh keeps the login info first from the earlier call; only 注册登陆信息 replaces it.
        Assert.Equal("first", Column(Table(DataConst._数据集_获取登陆信息, Search("Token", "t1")), "登陆信息"));
        common.ExecSQL(DataConst._命令_注册登陆信息, Search("登陆信息", "updated", "Token", "t1"));
        Assert.Equal("updated", Column(Table(DataConst._数据集_获取登陆信息, Search("Token", "t1")), "登陆信息"));
        common.ExecSQL(DataConst._命令_设置验证参数, Search("验证参数", "key1"));
        Assert.Equal("key1", data.ReturnFieldValue("select 验证参数 from 系统信息"));
        common.ExecSQL(DataConst._命令_设置在线时间, Search("Token", "t2", "PersonID", 1, "LoginInfo", "other session"));
        Assert.Equal("other session", Column(Table(DataConst._数据集_获取登陆信息, Search("Token", "t2")), "登陆信息"));
        // Logout is expected to remove only t1's online row, leaving t2's, and to log a 退出 entry
        // for the token.
        common.ExecSQL(DataConst._命令_登出, Search("Token", "t1"));
        Assert.Equal(1, data.ReturnRsCount("在线人员"));
        Assert.Equal("退出", data.ReturnFieldValue("select 类别 from 登陆日志 where 职员ID=1 and Token='t1'"));
    }

    [Fact]
    public void SetsTheLoginTimeSpanOfAStaffMember()
    {
        SqlServerFixture.Use("guest-TimeSpan");
        SqlServerFixture.Store("职员信息(注册名,姓名)", Row("wang", "王五"), Row("zhao", "赵六"));
        // Reading staff 1's time span is expected to leave a 登陆时间设置 row for each of the two stored
        // staff members.
        Assert.Equal("王五", Column(Table(DataConst._数据集_登陆时间段, Search("职员ID", 1)), "姓名"));
        Assert.Equal(2, data.ReturnRsCount("登陆时间设置"));
        // Sunday and Saturday get 1 and the other days 0. The check below expects 限制周日 and 限制周六
        // True and 限制周一 False for staff 2.
        common.ExecSQL(DataConst._命令_设置登陆时间段, Search("允许开始时间", "08:00", "允许结束时间", "18:00", "限制开始时间", "", "限制结束时间", "",
            "星期日", 1, "星期一", 0, "星期二", 0, "星期三", 0, "星期四", 0, "星期五", 0, "星期六", 1, "职员ID", 2));
        DataTable span = Table(DataConst._数据集_登陆时间段, Search("职员ID", 2));
        Assert.Equal("08:00 18:00 True False True", span.Rows[0]["允许开始时间"] + " " + span.Rows[0]["允许结束时间"] + " " + span.Rows[0]["限制周日"] + " " + span.Rows[0]["限制周一"] + " " + span.Rows[0]["限制周六"]);
    }

    [Fact]
    public void GivesTheNextBillNumberOfABillType()
    {
        SqlServerFixture.Use("guest-BillNumber");
        SqlServerFixture.Store("单据流水(单据编号)", Row("XS0007"), Row("XS0012"), Row("JH0099"));
        // With length 4, the next number is one past the largest stored number of the type. XS0012
        // gives 13, TH with none stored gives 1, and JH0099 gives 100, read here through
        // GetDataSet with the same key.
        Assert.Equal(13, common.GetValue(DataConst._值_获得新单据流水号, Search("length", 4, "billtype", "XS")));
        Assert.Equal(1, common.GetValue(DataConst._值_获得新单据流水号, Search("length", 4, "billtype", "TH")));
        Assert.Equal(100, Table(DataConst._值_获得新单据流水号, Search("length", 4, "billtype", "JH")).Rows[0][0]);
    }

    [Fact]
    public void CountsEachDashboardItem()
    {
        SqlServerFixture.Use("guest-Dashboard");
        SqlServerFixture.Store("OA_内部短信(ShopID,RecID,HasRead)", Row(1, 5, false), Row(1, 5, true), Row(0, 5, false));
        SqlServerFixture.Store("OA_业务审批(审批人ID,状态)", Row(5, "待审批"), Row(5, "已审批"));
        SqlServerFixture.Store("维护计划(维护人ID,维护时间)", Row(5, DateTime.Today.AddDays(-1)), Row(5, DateTime.Today.AddDays(1)));
        SqlServerFixture.Store("VW_超期业务(分店ID,超期状态)", Row(1, "已超期"), Row(1, "未超期"));
        SqlServerFixture.Store("客户信息(名称,信誉差额)", Row("甲", 100), Row("乙", -5));
        SqlServerFixture.Store("VW_所有历程(分店ID,过帐状态)", Row(1, "未过帐"), Row(1, "已过帐"));
        SqlServerFixture.Store("T_装机报价(单据编号,分店ID,红冲标记)", Row("ZJ1", 1, false), Row("ZJ2", 1, false));
        SqlServerFixture.Store("VW_收款情况(单据编号,单据类型,客户ID,分店ID,红冲标记,余额)", Row("ZJ1", "装机报价单", 1, 1, false, 50), Row("ZJ2", "装机报价单", 1, 1, false, 0),
            Row("XS1", "销售单", 1, 1, false, 30), Row("FH1", "返还客户单", 1, 1, false, 15), Row("WX1", "维修结算", 1, 1, false, 0), Row("WX2", "维修结算", 1, 1, false, 20));
        SqlServerFixture.Store("VW_付款情况(单据编号,单据类型,分店ID,红冲标记,余额)", Row("JH1", "进货单", 1, false, 20), Row("SX1", "送修返还单", 1, false, 10));
        SqlServerFixture.Store("商品库存(库存数量,下限,上限,分店ID)", Row(1, 5, 10, 1), Row(20, 5, 10, 1), Row(7, 5, 10, 1), Row(1, 5, 10, 2));
        SqlServerFixture.Store("T_进货销售记录(分店ID,红冲标记,销售量)", Row(1, false, 3), Row(1, false, 4), Row(1, true, 9), Row(2, false, 6));
        SqlServerFixture.Store("调拨单(审核人ID,同意审核,进仓人ID)", Row(0, false, 5), Row(3, false, 5));
        SqlServerFixture.Store("银行业务(审核人ID,同意过帐,收款人ID)", Row(0, false, 5), Row(0, true, 5));
        SqlServerFixture.Store("维修记录(服务类型,处理状态)", Row("维修", "处理中"), Row("维修", "已完成"));
        SqlServerFixture.Store("VW_维修序列号(仓库名称,分店ID)", Row("坏件仓库", 1), Row("好件仓库", 1), Row("好件仓库", 1));
        SqlServerFixture.Store("审核人员流水(单据编号,序号,审核人ID)", Row("D1", 1, 5), Row("D2", 1, 5));
        SqlServerFixture.Store("审核流程流水(单据编号,序号,审核人ID)", Row("D1", 1, 0), Row("D2", 1, 7));
        // Staff keys take staff ID 5 and shop keys shop ID 1. Stored rows of other staff, of other
        // shops, or marked in 红冲标记 are there to be left out.
        Hashtable staff = Search("职员ID", 5), shop = Search("分店ID", 1);
        // Of the three messages for staff 5, one is in shop 0 and one is read, leaving 1. Of the
        // transfers, only the one with 审核人ID 0 counts. Of the pending reviews, only D1, whose
        // 审核流程流水 row has 审核人ID 0, counts.
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new[] { DataConst._值_未读内部短信数量, DataConst._值_待审批事务数量, DataConst._值_没处理的维护计划数量,
            DataConst._值_等待您确定后才能审核的调拨单数量, DataConst._值_等待您确定后才能审核的银行业务单数量, DataConst._值_待审核业务数量 }.Select(k => common.GetValue(k, staff)));
        // 销售量 is 3 + 4 = 7, leaving out the marked 9 and shop 2's 6. The risky-stock count is 2,
        // because the shop-1 stock of 1 and of 20 lie outside 5 to 10. Unpaid purchases and
        // repairs are JH1 and SX1, and of the repair settlements only WX2 has a balance.
        Assert.Equal(new[] { 1, 1, 1, 1, 2, 1, 1, 1, 2, 1, 2, 7 }, new[] { DataConst._值_超期业务数量, DataConst._值_超过了信誉额度客户数量, DataConst._值_未审核新建单据数量,
            DataConst._值_未收款装机笔数, DataConst._值_未收款业务笔数, DataConst._值_未付款业务笔数, DataConst._值_未收款维修笔数, DataConst._值_未付款维修笔数,
            DataConst._值_始于危险库存的商品数量, DataConst._值_未收款服务笔数, DataConst._值_等待返还给客户的商品数量, DataConst._值_销售量 }.Select(k => common.GetValue(k, shop)));
        // One of the two repair records is still 处理中, and one of the three serial rows is in 坏件仓库,
        // giving 1 each.
        Assert.Equal(1, common.GetValue(DataConst._值_未处理的维修业务数量, shop));
        Assert.Equal(1, common.GetValue(DataConst._值_等待送修的商品数量, shop));
    }

    [Fact]
    public void FindsCustomersAndTheirBalances()
    {
        SqlServerFixture.Use("guest-Customers");
        SqlServerFixture.Store("客户信息(编号,名称,助记码,联系人,联系电话,手机,类别,系统编号,分店ID,停用)", Row("K1", "东方电脑", "DFDN", "王", "111", "139", "客户", "0101", 1, false),
            Row("K2", "西城科技", "XCKJ", "李", null, null, "供应商", "0102", 2, false), Row("K3", "东方旧店", "DFJD", "", "", "", "客户", "0101", 1, true));
        SqlServerFixture.Store("客户汇总(客户ID,分店ID,应收帐款,应付帐款,综合应收)", Row(1, 1, 50, 0, 50), Row(2, 1, 0, 0, 0));
        SqlServerFixture.Store("系统信息(供应商共享,验证参数)", Row(false, ""));
        SqlServerFixture.Store("OA_通讯录(类型,姓名)", Row("客户通讯录", "王"), Row("员工通讯录", "张"));
        // The full ID list includes the disabled K3.
        Assert.Equal("1,2,3", Column(Table(DataConst._数据集_全部客户ID, Search()), "id"));
        // Keyword 东方, category prefix 01 and hiding disabled rows leave only K1, since K3 is
        // disabled and K2 is in 0102.
        Assert.Equal("1", Column(Table(DataConst._数据集_根据条件过滤客户ID, Search("关键字", "东方", "类别", "", "分类编号", "01", "隐藏停用", "1")), "id"));
        // Filtering by shop 1 and sorting by ID desc gives 3,1, because K2 belongs to shop 2.
        Assert.Equal("3,1", Column(Table(DataConst._数据集_根据条件过滤客户ID, Search("关键字", "", "类别", "", "分类编号", "", "操作分店", 1, "系统变量_排序", "ID desc")), "id"));
        // With 显示零客户_条件1 set to 0, only K1 is expected, the one shop-1 customer with a nonzero
        // 客户汇总 row.
        Assert.Equal("1", Column(Table(DataConst._数据集_根据条件过滤客户ID, Search("关键字", "", "类别", "", "分类编号", "", "分店ID", 1, "显示零客户_条件1", "0")), "id"));
        DataTable balances = Table(DataConst._数据集_客户应收应付汇总, Search("idlist", "1,2", "类别", "", "分店ID", "1", "显示隐藏", 1));
        // 联系电话 is expected to join phone and mobile: 111 and 139 for K1, and empty for K2, whose
        // two numbers are null.
        Assert.Equal("111139,", Column(balances, "联系电话"));
        Assert.Equal("50,0", Column(balances, "应收帐款"));
        Assert.Equal("王", Column(Table(DataConst._数据集_客户通讯录, Search()), "姓名"));
        Assert.Equal("张", Column(Table(DataConst._数据集_员工通讯录, Search()), "姓名"));
    }

    [Fact]
    public void FindsGoodsStockAndStockMoves()
    {
        SqlServerFixture.Use("guest-Goods");
        SqlServerFixture.Store("仓库(分店ID)", Row(1), Row(2));
        SqlServerFixture.Store("商品信息(名称,助记码,条形码,系统编号,仓库ID,停用)", Row("键盘", "JP", "6901", "0201", 1, false), Row("鼠标", "SB", "6902", "0202", 1, false), Row("旧键盘", "JJP", "6903", "0201", 1, true));
        SqlServerFixture.Store("商品库存(仓库ID,商品ID,分店ID,库存数量)", Row(1, 1, 1, 5), Row(1, 2, 1, 0), Row(1, 3, 1, 9), Row(2, 1, 2, 4));
        SqlServerFixture.Store("商品指标(仓库ID,商品ID,活跃值)", Row(1, 1, 2), Row(1, 2, 1));
        SqlServerFixture.Store("VW_商品库存(ID,仓库ID,商品ID,商品名称,库存数量)", Row(1, 1, 1, "键盘", 5), Row(2, 1, 2, "鼠标", 0));
        SqlServerFixture.Store("库存流水(仓库ID,商品ID,过帐时间,单据类型,红冲标记)", Row(1, 1, "2026-01-05 10:00:00", "销售单", false), Row(1, 1, "2026-01-06", "进货单", false),
            Row(2, 1, "2026-01-05", "销售单", false), Row(1, 1, "2026-02-01", "销售单", false), Row(1, 1, "2026-01-07", "销售单", true));
        SqlServerFixture.Store("T_库存流水(过帐时间,单据类型,销售量)", Row("2026-01-05 10:00:00", "销售单", 2), Row("2026-01-06", "进货单", 3));
        Assert.Equal("1,2,3", Column(Table(DataConst._数据集_全部商品ID, Search()), "id"));
        Assert.Equal("1", Column(Table(DataConst._数据集_根据条件过滤商品ID, Search("商品名称", "键盘", "助记码", "", "条形码", "", "仓库ID", 1)), "id"));
        // Stock row 3, which holds goods 3 marked 停用, is expected to be missing from the list.
        Assert.Equal("1,2,4", Column(Table(DataConst._数据集_全部商品库存ID, Search()), "id"));
        Assert.Equal("2,1", Column(Table(DataConst._数据集_根据条件过滤商品库存ID, Search("仓库ID", "", "库存数量_条件1", ">=0", "关键字", "", "分类编号", "02", "分店ID", 1)), "id"));
        // The keyword holds two words, 键 and JP, and only goods 1 matches both.
        Assert.Equal("1", Column(Table(DataConst._数据集_根据条件过滤商品库存ID, Search("仓库ID", "1", "关键字", "键 JP", "分类编号", "", "分店ID", 1)), "id"));
        Assert.Equal("键盘,鼠标", Column(Table(DataConst._数据集_商品库存, Search("idlist", "1,2")), "商品名称"));
        // Of the five moves, the third is in warehouse 2 of shop 2, the fourth is in February and
        // the fifth is marked in 红冲标记, leaving 1 and 2. The type list is |-delimited, and a single
        // type below keeps only the 销售单 move.
        Hashtable moves = Search("过帐时间_开始", "2026-01-01", "过帐时间_结束", "2026-01-31", "仓库ID", 0, "商品ID", 1, "红冲标记_条件1", ">=0", "红冲标记_条件2", "=0", "分店ID", 1, "单据类型", "|销售单|进货单|");
        Assert.Equal("1,2", Column(Table(DataConst._数据集_根据条件过滤库存流水ID, moves), "id"));
        moves["单据类型"] = "销售单";
        Assert.Equal("1", Column(Table(DataConst._数据集_根据条件过滤库存流水ID, moves), "id"));
        Assert.Equal("2,3", Column(Table(DataConst._数据集_库存流水, Search("idlist", "1,2")), "销售量"));
    }

    [Fact]
    public void ReportsSalesPurchasesAndFunds()
    {
        SqlServerFixture.Use("guest-Reports");
        SqlServerFixture.Store("职员信息(姓名,分店ID,部门ID,停用)", Row("张三", 1, 1, false), Row("李四", 1, 1, true));
        SqlServerFixture.Store("T_进货销售记录(业务员ID,过帐时间,分店ID,红冲标记,销售量,销售金额,销售提成,销售利润,进货量,进货金额)",
            Row(1, "2026-03-05", 1, false, 2, 200, 10, 50, 0, 0), Row(1, "2026-03-06", 1, false, 1, 100, 5, 20, 3, 300), Row(1, "2026-03-06", 1, true, 9, 900, 0, 0, 0, 0));
        SqlServerFixture.Store("现金银行(帐号,名称,期初余额,帐户余额,分店ID)", Row("001", "现金", 100, 150, 1), Row("002", "银行", 0, 500, 2));
        SqlServerFixture.Store("经营汇总表(日期,金额,分店ID)", Row("2026-03-05 09:00:00", 100, 1), Row("2026-03-05 15:00:00", 50, 1), Row("2026-03-06", 30, 1));
        SqlServerFixture.Store("T_库存流水(过帐时间,单据类型,分店ID,审核人ID,红冲标记,销售量,销售金额,销售利润)", Row("2026-03-05 10:00:00", "销售单", 1, 1, false, 2, 200, 50),
            Row("2026-03-05 11:00:00", "零售单", 2, 1, false, 1, 100, 30), Row("2026-03-06", "销售单", 1, 1, false, 3, 300, 60), Row("2026-03-06", "进货单", 1, 1, false, 5, 500, 0), Row("2026-03-07", "销售单", 1, 0, false, 1, 1, 1));
        SqlServerFixture.Store("T_其它出入库记录(过帐时间,分店ID,红冲标记,入库数量,入库金额,出库数量,出库金额)", Row("2026-03-05", 1, false, 2, 20, 1, 10), Row("2026-03-05", 1, true, 5, 50, 5, 50));
        SqlServerFixture.Store("资金流水(现金银行ID,收入,支出,过帐时间,单据类型,红冲标记)", Row(1, 100, 0, "2026-03-05", "收款单", false), Row(1, 0, 40, "2026-03-06", "付款单", false),
            Row(1, 70, 0, "2026-03-06", "收入单", false), Row(2, 500, 0, "2026-03-05", "收款单", false));
        Hashtable span = Search("分店ID", 1, "部门ID", 0, "开始时间", "2026-03-01", "结束时间", "2026-03-31", "统计方式", "按单据", "隐藏停用员工", 1);
        DataTable staff = Table(DataConst._数据集_业务员业绩, span);
        // 张三's sales are 200 + 100, leaving out the marked 900. 李四 is hidden as disabled.
        Assert.Equal("张三 300", Column(staff, "姓名") + " " + Column(staff, "销售金额"));
        // 期未余额 is spelled as the column is named. Shop 1 gives its one account's 150, and shop 0
        // gives every account.
        Assert.Equal("150", Column(Table(DataConst._数据集_资金汇总, Search("分店ID", 1)), "期未余额"));
        Assert.Equal("150,500", Column(Table(DataConst._数据集_资金汇总, Search("分店ID", 0)), "期未余额"));
        DataTable days = Table(DataConst._数据集_经营汇总表, Search("分店ID", 1));
        // Amounts are summed per day, so 5 March gives 100 + 50. The test expects dates in the
        // form 2026-3-5.
        Assert.Equal("2026-3-5 2026-3-6 150,30", Column(days, "日期").Replace(",", " ") + " " + Column(days, "金额"));
        DataTable all = Table(DataConst._数据集_销售日统计, Search("分店ID", "0", "开始时间", "2026-03-01", "结束时间", "2026-03-31"));
        // Across all shops, 5 March adds shop 1's 销售单 and shop 2's 零售单: quantity 2 + 1, amount
        // 300, profit 50 + 30 = 80. The 进货单 and the 7 March row with 审核人ID 0 are left out, and
        // 分店ID reads 0.
        Assert.Equal("2026-03-05 2026-03-06 3,3 300,300 80,60 0,0", Column(all, "日期").Replace(",", " ") + " " + Column(all, "销售量") + " " + Column(all, "销售金额") + " " + Column(all, "利润") + " " + Column(all, "分店ID"));
        DataTable one = Table(DataConst._数据集_销售日统计, Search("分店ID", "1", "开始时间", "2026-03-01", "结束时间", "2026-03-31"));
        // For shop 1 alone, 5 March keeps only its own row: 2 sold and 50 profit.
        Assert.Equal("2,3 50,60 1,1", Column(one, "销售量") + " " + Column(one, "利润") + " " + Column(one, "分店ID"));
        DataRow trade = Table(DataConst._数据集_销售进货汇总, span).Rows[0];
        // Quantity 2 + 1, amount 300, commission 10 + 5, profit 50 + 20, then purchases of 3 and
        // 300. The marked row adds nothing.
        Assert.Equal("3 300 15 70 3 300", string.Join(" ", trade.ItemArray));
        // Only the unmarked row counts: 2 in for 20 and 1 out for 10.
        Assert.Equal("2 20 1 10", string.Join(" ", Table(DataConst._数据集_其它进出库汇总, span).Rows[0].ItemArray));
        // 100 received and 40 paid on account 1; the 500 is on account 2, which is in shop 2.
        Assert.Equal("100 40", string.Join(" ", Table(DataConst._数据集_收款付款汇总, span).Rows[0].ItemArray));
        // The 收入单 gives 70 income, and nothing is spent.
        Assert.Equal("70 0", string.Join(" ", Table(DataConst._数据集_其它收入支出汇总, span).Rows[0].ItemArray));
    }

    [Fact]
    public void KeepsTheApprovalSettingsOfABusinessType()
    {
        SqlServerFixture.Use("guest-Approval");
        SqlServerFixture.Store("审核流程设置(业务类型,分店ID,序号)", Row("销售单", 1, 2), Row("销售单", 1, 1), Row("进货单", 1, 1));
        SqlServerFixture.Store("审核人设置(业务类型,分店ID)", Row("销售单", 1), Row("销售单", 2));
        Hashtable sale = Search("业务类型", "销售单", "分店ID", 1);
        // Before any 审核流程 row exists, the key is still expected to give one row, 顺序 with 启用审核
        // False.
        Assert.Equal("顺序 False", string.Join(" ", Table(DataConst._数据集_审核流程, sale).Rows.Cast<DataRow>().Select(r => r["审核方式"] + " " + r["启用审核"])));
        data.ExecSql("update 审核流程 set 启用审核=1");
        Assert.Equal("True", Column(Table(DataConst._数据集_审核流程, sale), "启用审核"));
        // The update above only changes rows that exist, so a single row here shows that the read
        // stored its default row.
        Assert.Equal(1, data.ReturnRsCount("审核流程"));
        // 序号 comes back in ascending order, and the 进货单 row is left out.
        Assert.Equal("1,2", Column(Table(DataConst._数据集_审核流程设置, sale), "序号"));
        // Only the shop-1 row of 审核人设置 matches.
        Assert.Equal(1, Table(DataConst._数据集_审核人员设置, sale).Rows.Count);
    }
}
