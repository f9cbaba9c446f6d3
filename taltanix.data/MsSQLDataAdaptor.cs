/*
 * Maps each DataConst key to one SQL Server statement and runs it through DataAdaptor.DataObject,
 * or through a ReturnDataSet overload that also takes a list of parameter values. GetValue returns
 * an int scalar, GetDataSet returns a DataSet and ExecSQL runs commands. All three read their
 * inputs from the caller's Hashtable and rethrow any exception with the key's name added. The
 * private Sql* helpers shape most inputs before they enter the SQL text: text has its single
 * quotes doubled, and numbers and sort clauses are checked and rejected with ArgumentException.
 * Lists and comparison values become @pN placeholders appended to a shared ArrayList, whose order
 * sets their numbering. GetUrlText separately fetches a URL's body as text.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Web;
namespace taltanix.data
{
    internal class MsSQLDataAdaptor : MsSQL,ICommon
    {
        /// <summary>
        /// Doubles each single quote so the value can sit between the quotes the caller writes
        /// around {n}, e.g. O'Neil becomes O''Neil; null becomes "". Other characters, including %
        /// and _ inside LIKE patterns, pass through unchanged and keep their LIKE meaning.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
        private static string SqlNumber(object value)
        {
            // Null turns into "", which fails parsing and throws, so a missing numeric key is
            // rejected instead of leaving an empty spot in the SQL.
            string text = value == null ? "" : value.ToString();
            decimal number;
            // NumberStyles.Float with the invariant culture accepts an optional sign, a dot as the
            // decimal point, an exponent and surrounding whitespace; commas used as group
            // separators fail.
            if (!decimal.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
                throw new ArgumentException("无效的数值:" + text);
            // The original text is returned, not the parsed decimal, so input such as " 12" or
            // "1e3" reaches the SQL exactly as written.
            return text;
        }
        private static string SqlOrder(object value)
        {
            // value must not be null, since ToString is called on it directly.
            string text = value.ToString().Trim();
            // Accepts one or more comma-separated names made of word characters and dots, each
            // optionally followed by asc or desc in any case; \w in .NET also matches Chinese
            // letters, so "名称 desc, ID" passes while "len(名称)" fails on the parentheses.
            if (!Regex.IsMatch(text, @"^[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("无效的排序:" + text);
            return text;
        }
        private static string SqlValue(object value, System.Collections.ArrayList 参数)
        {
            // The returned placeholder is numbered by the value's index after the append: on an
            // empty list the first call gives @p0, the next @p1.
            参数.Add(value);
            return "@p" + (参数.Count - 1);
        }
        private static string SqlList(object value, System.Collections.ArrayList 参数)
        {
            string list = "";
            // Each trimmed item is bound as a string: "3, 5,7" yields "@p0,@p1,@p2" with values
            // "3", "5" and "7". An empty input still yields one placeholder, bound to "".
            foreach (string item in value.ToString().Split(','))
                list += (list == "" ? "" : ",") + SqlValue(item.Trim(), 参数);
            return list;
        }
        private static string SqlCondition(object value, System.Collections.ArrayList 参数)
        {
            // Two-character operators are listed before "=", "<" and ">"; with "<" first, "<=5"
            // would split into "<" and "=5". The lazy value group plus the trailing \s* trims
            // spaces, so ">= 10 " gives ">=" and "10".
            Match condition = Regex.Match(value == null ? "" : value.ToString(), @"^\s*(<=|>=|<>|!=|=|<|>)\s*(.*?)\s*$");
            if (!condition.Success)
                throw new ArgumentException("无效的条件:" + value);
            // Returns the operator joined to a placeholder, e.g. ">=@p0" with "10" bound. A bare
            // "=" is accepted and binds "", while null or text without a leading operator throws.
            return condition.Groups[1].Value + SqlValue(condition.Groups[2].Value, 参数);
        }
        public int GetValue(DataConst IndexKey, System.Collections.Hashtable search)
        {
            // Keys are tested by independent if blocks rather than else-if, so every block is
            // checked on each call; only the block matching IndexKey assigns, and an unmatched key
            // returns 0. Each (int) cast unboxes the scalar and so needs the query to return an
            // int, otherwise InvalidCastException is raised and rewrapped below.
            int ret = 0;
            try
            {


                #region 获得流水号
                if (IndexKey == DataConst._值_获得新单据流水号)
                {
                    // Takes the last {length} characters of each 单据编号 whose first two characters
                    // equal billtype, casts them to int and returns the maximum plus one, or 1
                    // when nothing matches. Example: length 4 with XS0007 and XS0012 present gives
                    // 12 + 1 = 13. Because left(...,2) compares two characters, a billtype of
                    // another length matches nothing and yields 1.
                    ret = (int)DataAdaptor.DataObject
                        .ReturnFieldValue(string.Format( "select isnull(MAX(CAST(RIGHT(单据编号,{0}) AS int))+1,1) from 单据流水 where left(单据编号,2)='{1}'"
                        , SqlNumber(search["length"]), SqlText(search["billtype"])));
                }
                #endregion
                #region 检查登录密码
                if (IndexKey == DataConst._值_检查员工密码)
                {
                    // A nonzero count means the ID and 密码 pair exists; 密码 is compared as stored
                    // text.
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from 职员信息 where ID={0} and 密码='{1}'",
                        SqlNumber(search["职员ID"]), SqlText(search["密码"]))
                        );
                }
                #endregion
                #region 未读内部短信数量
                if (IndexKey == DataConst._值_未读内部短信数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from OA_内部短信 where ShopID>0 and HasRead=0 and RecID={0}",
                        SqlNumber(search["职员ID"]))
                        );
                }
                #endregion
                #region 待审批事务数量
                if (IndexKey == DataConst._值_待审批事务数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from OA_业务审批 where 状态!='已审批' and 审批人ID={0}",
                        SqlNumber(search["职员ID"]))
                        );
                }
                #endregion
                #region 没处理的维护计划数量
                if (IndexKey == DataConst._值_没处理的维护计划数量)
                {
                    // Both sides are converted to yyyy-mm-dd text with style 120, so the time of
                    // day is ignored and plans due today or earlier are counted.
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from 维护计划 where 维护人ID={0} and CONVERT(varchar(10),维护时间,120)<=CONVERT(varchar(10),getdate(),120)",
                        SqlNumber(search["职员ID"]))
                        );
                }
                #endregion

                #region 超期业务数量
                if (IndexKey == DataConst._值_超期业务数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from VW_超期业务 where 超期状态='已超期' and 分店ID={0}",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 超过了信誉额度客户数量
                if (IndexKey == DataConst._值_超过了信誉额度客户数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from VW_客户信息 where 信誉差额>0")
                        );
                }

                #endregion
                #region 未审核新建单据数量
                if (IndexKey == DataConst._值_未审核新建单据数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from VW_所有历程 where 过帐状态='未过帐' and 分店ID={0}",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 未收款装机笔数
                if (IndexKey == DataConst._值_未收款装机笔数)
                {
                    // The where clause tests VW_收款情况.余额>0, so rows without a matching payment
                    // record are dropped despite the left outer join.
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from T_装机报价 left outer join VW_收款情况 on T_装机报价.单据编号=VW_收款情况.单据编号 where T_装机报价.红冲标记=0 and VW_收款情况.余额>0 and T_装机报价.分店ID={0}",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 未收款业务笔数
                if (IndexKey == DataConst._值_未收款业务笔数)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from VW_收款情况 where 单据类型 in ('销售单','进货退货单','装机报价单') and 分店ID={0} and 红冲标记=0 and 余额>0",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 未付款业务笔数
                if (IndexKey == DataConst._值_未付款业务笔数)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from VW_付款情况 where 单据类型 in ('进货单','销售退货单') and 分店ID={0} and 红冲标记=0 and 余额>0",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 未收款维修笔数
                if (IndexKey == DataConst._值_未收款维修笔数)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from VW_收款情况 where 单据类型 in ('返还客户单') and 分店ID={0} and 红冲标记=0 and 余额>0",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 未付款维修笔数
                if (IndexKey == DataConst._值_未付款维修笔数)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from VW_付款情况 where 单据类型 in ('送修返还单') and 分店ID={0} and 红冲标记=0 and 余额>0",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 未收款服务笔数
                if (IndexKey == DataConst._值_未收款服务笔数)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from VW_收款情况 left outer join 客户信息 on VW_收款情况.客户ID=客户信息.ID where VW_收款情况.单据类型='维修结算' and VW_收款情况.分店ID={0} and VW_收款情况.红冲标记=0 and VW_收款情况.余额>0",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 始于危险库存的商品数量
                if (IndexKey == DataConst._值_始于危险库存的商品数量)
                {
                    // Counts stock outside either bound; a null 下限 or 上限 never triggers its side,
                    // because a comparison with null is not true.
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from 商品库存 where (库存数量<下限 or 库存数量>上限) and 分店ID={0}",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 等待您确定后才能审核的调拨单数量
                if (IndexKey == DataConst._值_等待您确定后才能审核的调拨单数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from 调拨单 where 审核人ID=0 and 同意审核=0 and 进仓人ID={0}",
                        SqlNumber(search["职员ID"]))
                        );
                }
                #endregion
                #region 等待您确定后才能审核的银行业务单数量
                if (IndexKey == DataConst._值_等待您确定后才能审核的银行业务单数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from 银行业务 where 审核人ID=0 and 同意过帐=0 and 收款人ID={0}",
                        SqlNumber(search["职员ID"]))
                        );
                }
                #endregion
                #region 未处理的维修业务数量
                if (IndexKey == DataConst._值_未处理的维修业务数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from 维修记录 where 服务类型='维修' and 处理状态 <> '已完成'")
                        );
                }
                #endregion
                #region 等待送修的商品数量
                if (IndexKey == DataConst._值_等待送修的商品数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from vw_维修序列号 where 仓库名称='坏件仓库' and  分店ID={0}",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 等待返还给客户的商品数量
                if (IndexKey == DataConst._值_等待返还给客户的商品数量)
                {
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select count(*) from vw_维修序列号 where 仓库名称='好件仓库' and  分店ID={0}",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                #region 销售量
                if (IndexKey == DataConst._值_销售量)
                {
                    // Sums instead of counting; isnull turns an empty result into 0.
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
                        "select isnull(sum(销售量),0) from T_进货销售记录 where 分店ID={0} and 红冲标记=0",
                        SqlNumber(search["分店ID"]))
                        );
                }
                #endregion
                
                #region 待审核业务数量
                if (IndexKey == DataConst._值_待审核业务数量)
                {
                    // Counts this employee's 审核人员流水 rows whose step in 审核流程流水 (same 单据编号 and 序号)
                    // still has 审核人ID 0; rows with no matching step fail the where test and are
                    // not counted.
                    ret = (int)DataAdaptor.DataObject.ReturnFieldValue(
                        string.Format(
  "select count(*) from 审核人员流水 left outer join 审核流程流水 on 审核人员流水.单据编号=审核流程流水.单据编号 and 审核人员流水.序号=审核流程流水.序号 where 审核流程流水.审核人ID=0 and 审核人员流水.审核人ID={0}",
                        SqlNumber(search["职员ID"]))
                        );
                }
                #endregion
                
                
             }
            catch (Exception ex)
            {
                // The key's enum name and the original message are concatenated with no separator,
                // and only the message text is kept, since the original is not attached as
                // InnerException. Enum.GetName returns null for an undefined value, which
                // concatenates as empty.
                throw new Exception("错误:" + Enum.GetName(typeof(DataConst), IndexKey) + ex.Message);
            }
            return ret;
        }
        public string GetSQL(DataConst IndexKey, System.Collections.Hashtable search)
        {
            return "";
        }
        public DataSet GetDataSet(DataConst IndexKey, System.Collections.Hashtable search)
        {
            // Uses the same dispatch as GetValue; an unmatched key returns null.
            DataSet ret = null;
            try
            {

                #region 获得流水号
                if (IndexKey == DataConst._值_获得新单据流水号)
                {
                    // Same serial-number query as in GetValue, returned as a one-row, one-column
                    // DataSet instead of an int.
                    ret = DataAdaptor.DataObject
                        .ReturnDataSet(string.Format( "select isnull(MAX(CAST(RIGHT(单据编号,{0}) AS int))+1,1) from 单据流水 where left(单据编号,2)='{1}'"
                        , SqlNumber(search["length"]), SqlText(search["billtype"])));
                }
                #endregion
                #region 员工登陆
                if (IndexKey == DataConst._数据集_登陆)
                {
                    // 用户名 and 密码 must be present, since calling ToString on a missing key throws a
                    // NullReferenceException, which the catch rewraps.
                    string 用户名 = search["用户名"].ToString();
                    string 密码 = search["密码"].ToString();
                    // The literal "(********)" is read as a request to reuse the stored password,
                    // not as the password itself.
                    if (密码 == "(********)")
                    {
                        // The saved password stands only for a user whose session (SessionID) is still online.
                        DataTable 保存的密码 = ReturnDataSet("select 密码 from 职员信息 where 注册名=@p0 and ID in (select 职员ID from 在线人员 where Token=@p1)", new System.Collections.ArrayList { 用户名, search["SessionID"] }).Tables[0];
                        // When no online session matches, the password becomes "", so the
                        // procedure receives an empty password.
                        密码 = 保存的密码.Rows.Count > 0 ? 保存的密码.Rows[0][0].ToString() : "";
                    }
                    // The five values go to P_登陆 as quoted positional text literals, and whatever
                    // the procedure selects becomes the result.
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("exec dbo.P_登陆 '{0}','{1}','{2}','{3}','{4}'", SqlText(用户名),SqlText(密码),SqlText(search["盾号"]),SqlText(search["ClientIP"]),SqlText(search["SessionID"])));
                }
                #endregion
                
                #region  获取登陆信息
                if (IndexKey == DataConst._数据集_获取登陆信息)
                {
                    // Reads back the text that ExecSQL's _命令_注册登陆信息 writes for the same Token.
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select 登陆信息 from 在线人员 where Token='{0}'", SqlText(search["Token"])));
                }
                #endregion

                #region 全部客户ID
                if (IndexKey == DataConst._数据集_全部客户ID)
                {
                    ret = DataAdaptor.DataObject.ReturnDataSet("select id from 客户信息");
                }
                #endregion
                
                #region 全部商品ID
                if (IndexKey == DataConst._数据集_全部商品ID)
                {
                    ret = DataAdaptor.DataObject.ReturnDataSet("select id from 商品信息");
                }
                #endregion


                #region 根据查询条件过滤客户ID
                if (IndexKey == DataConst._数据集_根据条件过滤客户ID)
                {
                    // The defaults are all branches (0), supplier sharing on, stopped customers
                    // shown, zero-balance customers shown and no ordering.
                    int 分店ID = 0;
                    int 操作分店 = 0;
                    bool 供应商共享 = true;
                    bool 隐藏停用 = false;
                    bool 显示零客户 = true;
                    string 排序字符串 = "";
                    if (search.ContainsKey("分店ID"))
                    {
                        // A null or empty 分店ID is replaced by 0 in the caller's own Hashtable, so
                        // the caller sees the normalized value afterwards. Other non-numeric text
                        // makes Convert.ToInt32 throw.
                        if (search["分店ID"] == null)
                            search["分店ID"] = 0;
                        else
                        {
                            if (search["分店ID"].ToString() == "")
                                search["分店ID"] = 0;
                        }
                        分店ID = Convert.ToInt32(search["分店ID"]);
                    }
                    if (search.ContainsKey("操作分店"))
                    {
                        if (search["操作分店"] == null)
                            search["操作分店"] = 0;
                        else
                        {
                            if (search["操作分店"].ToString() == "")
                                search["操作分店"] = 0;
                        }
                        操作分店 = Convert.ToInt32(search["操作分店"]);
                        // The system setting is read only for a positive operating branch; with
                        // 操作分店 0, sharing stays true and no supplier filter is added.
                        if (操作分店 > 0)
                        {
                            供应商共享 = Convert.ToBoolean(DataAdaptor.DataObject.ReturnFieldValue("select 供应商共享 from 系统信息"));
                        }
                    }
                    if (search.ContainsKey("系统变量_排序"))
                    {
                        if (search["系统变量_排序"].ToString() != "")
                        {
                            // SqlOrder throws for anything other than a plain column list, so the
                            // checked text is appended verbatim.
                            排序字符串 = " order by " + SqlOrder(search["系统变量_排序"]);
                        }
                    }
                    if (search.ContainsKey("隐藏停用"))
                    {
                        // Any value other than exactly "0", including "false", turns the flag on;
                        // the same holds for 显示零客户 below.
                        隐藏停用 = (search["隐藏停用"].ToString() == "0" ? false : true);
                    }
                    if (search.ContainsKey("显示零客户_条件1"))
                    {
                        显示零客户 = (search["显示零客户_条件1"].ToString() == "0" ? false : true);
                    }
                    if (显示零客户)
                    {
                        // The keyword is matched against five columns with %...% patterns, while
                        // 系统编号 is a prefix match on 分类编号. With sharing off and 操作分店 3, supplier
                        // rows whose 分店ID is not 3 are excluded.
                        ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select id from 客户信息 where (名称 like '%{0}%'  or isnull(助记码,'') like '%{0}%' or isnull(联系人,'') like '%{0}%' or isnull(联系电话,'') like '%{0}%' or isnull(手机,'') like '%{0}%') and 类别 like '%{1}%' and 系统编号 like '{3}%' {2} {4}" + 排序字符串, SqlText(search["关键字"])
                        , SqlText(search["类别"]), 隐藏停用 ? " and 停用=0" : "", SqlText(search["分类编号"]), 供应商共享 ? "" : "and not(类别 in ('供应商','供应商／客户') and 分店ID<>" + 操作分店.ToString() + ")"));
                    }
                    else
                    {
                        // Keeps only customers whose 客户汇总 totals for 分店ID give S.综合应收<>0; a
                        // customer with no totals row has null there and is dropped too. The
                        // stopped filter is {3} here but {2} above, so the two argument lists must
                        // be edited separately.
                        ret = DataAdaptor.DataObject.ReturnDataSet(
                        string.Format("select 客户信息.id from 客户信息 left outer join (select * from 客户汇总 where 分店ID={2}) S on 客户信息.ID=S.客户ID where (名称 like '%{0}%'  or isnull(助记码,'') like '%{0}%' or isnull(联系人,'') like '%{0}%' or isnull(联系电话,'') like '%{0}%' or isnull(手机,'') like '%{0}%') and 类别 like '%{1}%' and 系统编号 like '{4}%' {3} {5} and S.综合应收<>0" + 排序字符串, SqlText(search["关键字"])
                        , SqlText(search["类别"]), 分店ID, 隐藏停用 ? " and 停用=0" : "", SqlText(search["分类编号"]),
                        供应商共享 ? "" : "and not(类别 in ('供应商','供应商／客户') and 客户信息.分店ID<>" + 操作分店.ToString() + ")"));
                    }
                }
                #endregion

                #region 根据查询条件过滤商品ID
                if (IndexKey == DataConst._数据集_根据条件过滤商品ID)
                {
                    // SqlNumber throws when 仓库ID is missing, while missing text keys become '' and
                    // then '%%', which matches any non-null column.
                    ret = DataAdaptor.DataObject.ReturnDataSet(
                        string.Format("select id from 商品信息 where 停用=0 and 名称 like '%{0}%' and 助记码 like '%{1}%' and 条形码 like '%{2}%' and 仓库ID={3}"
                        , SqlText(search["商品名称"]), SqlText(search["助记码"]), SqlText(search["条形码"]), SqlNumber(search["仓库ID"])));
                }
                #endregion
                #region  返回商品库存
                if (IndexKey == DataConst._数据集_商品库存)
                {
                    System.Collections.ArrayList 参数 = new System.Collections.ArrayList();
                    // idlist is a comma-separated list of stock IDs, each bound as its own
                    // parameter.
                    ret = ReturnDataSet(string.Format("select ID,仓库ID,商品ID,仓库名称,商品名称,库存数量,锁定数量,可销数量,零售价,当前成本,序列号管理,保修说明 from VW_商品库存 where ID in ({0})", SqlList(search["idlist"], 参数)), 参数);
                }
                #endregion
                #region 全部商品库存ID
                if (IndexKey == DataConst._数据集_全部商品库存ID)
                {
                    // Stock is excluded only when its goods row has 停用=1; all other stock rows are
                    // returned.
                    ret = DataAdaptor.DataObject.ReturnDataSet(
                        string.Format("select id from 商品库存 where 商品ID not in (select ID from 商品信息 where 停用=1)"));
                }
                #endregion

                #region 根据查询条件过滤商品库存ID
                if (IndexKey == DataConst._数据集_根据条件过滤商品库存ID)
                {
                    string 库存ID列表 = search["仓库ID"].ToString();
                    // An empty 仓库ID becomes "0", which together with "or {2}=0" below means all
                    // warehouses.
                    if (库存ID列表 == "")
                        库存ID列表 = "0";
                    string 库存数量条件 = "";
                    System.Collections.ArrayList 参数 = new System.Collections.ArrayList();
                    if (search["库存数量_条件1"] != null)
                       库存数量条件= string.Format(" and 商品库存.库存数量{0} ", SqlCondition(search["库存数量_条件1"], 参数));

                    string 关键字=search["关键字"].ToString();
                    char[] 分隔符= new char[ ]{' '};
                    // Splitting on single spaces gives one AND clause per word, so "a b" needs
                    // both words to match. Repeated spaces yield empty words, which become '%%';
                    // isnull(条形码,'') like '%%' is always true, so they add no restriction.
                    string[] 关键字列表 = 关键字.Split( 分隔符);
                    string 关键字条件 = "";
                    foreach (string 项 in 关键字列表)
                    {
                        关键字条件 += string.Format(" and (名称 like '%{0}%' or 助记码 like '%{0}%' or isnull(条形码,'') like '%{0}%')",SqlText(项));
                    }

                    // Warehouses are limited to those belonging to branch 分店ID. Ordering ascending
                    // by 商品指标.活跃值 puts stock without a 商品指标 row first, because SQL Server sorts
                    // nulls lowest.
                    ret = ReturnDataSet(
                        string.Format("select 商品库存.id from 商品库存 left outer join 商品指标 on 商品库存.仓库ID=商品指标.仓库ID and 商品库存.商品ID=商品指标.商品ID where 商品库存.商品ID in (select ID from 商品信息 where 停用=0 {0} and 系统编号 like '{1}%') and (商品库存.仓库ID={2} or {2}=0) and 商品库存.仓库ID in (select ID from 仓库 where 分店ID={3}) {4} order by 商品指标.活跃值"
                        , 关键字条件, SqlText(search["分类编号"]), SqlNumber(库存ID列表), SqlNumber(search["分店ID"]), 库存数量条件), 参数);
                }
                #endregion

                #region 客户应收应付款月报表
                if (IndexKey == DataConst._数据集_客户应收应付汇总)
                {
                    string ID列表 = search["idlist"].ToString();
                    // An empty idlist becomes "0", so the list binds a single "0" instead of "".
                    if (search["idlist"].ToString() == "")
                        ID列表 = "0";
                    int 分店ID = 0;
                    int 显示隐藏 = 1;
                    string 排序字符串 = "";
                    if (search.ContainsKey("系统变量_排序"))
                    {
                        排序字符串 = search["系统变量_排序"].ToString();
                    }
                    if (search["分店ID"].ToString() != "")
                        分店ID = Convert.ToInt32(search["分店ID"]);
                    if (search.ContainsKey("显示隐藏"))
                        显示隐藏 = Convert.ToInt32(search["显示隐藏"]);


                    System.Collections.ArrayList 参数 = new System.Collections.ArrayList();
                    // Rows of the two combined categories always pass, other rows pass when they
                    // equal 类别, and an empty 类别 disables the test through '{1}'=''. Totals come
                    // from 客户汇总 for one branch through a left join, so customers without totals
                    // still appear, with null amounts.
                    ret = ReturnDataSet(
                        string.Format(
"select A.ID,A.编号,A.名称,A.联系人,A.联系电话+A.手机 as 联系电话,B.超期应收帐款,B.超期应付帐款,B.超期综合应收,B.应收帐款,B.应付帐款,B.综合应收,B.分店ID from VW_客户信息 A left outer join (select * from 客户汇总 where 分店ID={3}) as B on A.ID=B.客户ID  where A.id in ({0})  and (A.类别='客户／供应商' or A.类别='供应商／客户' or A.类别='{1}' or '{1}'='')  and ({2}=1 or A.停用=0)"
                , SqlList(ID列表, 参数), SqlText(search["类别"]), 显示隐藏, 分店ID), 参数
                        );
                }
                #endregion

                #region 员工通讯录
                if (IndexKey == DataConst._数据集_员工通讯录)
                {
                    ret = DataAdaptor.DataObject.ReturnDataSet(
                        string.Format(@"select * from OA_通讯录 where 类型='员工通讯录'"));
                }
                #endregion
                #region 客户通讯录
                if (IndexKey == DataConst._数据集_客户通讯录)
                {
                    ret = DataAdaptor.DataObject.ReturnDataSet(
                        string.Format(@"select * from OA_通讯录 where 类型='客户通讯录'"));
                }
                #endregion
                #region 业务员业绩
                if (IndexKey == DataConst._数据集_业务员业绩)
                {
                    System.Collections.ArrayList 参数 = new System.Collections.ArrayList();
                    // The arguments are positional: 分店ID, 部门ID, a fixed 0, three quoted text
                    // values, then 隐藏停用员工 bound as @p0.
                    ret = ReturnDataSet(
                        string.Format("exec 业务员业绩 {0},{1},0,'{2}','{3}','{4}',{5}"
                        , SqlNumber(search["分店ID"]), SqlNumber(search["部门ID"]), SqlText(search["开始时间"]), SqlText(search["结束时间"]), SqlText(search["统计方式"]), SqlValue(search["隐藏停用员工"], 参数)), 参数);
                }
                #endregion

                #region 资金汇总表
                if (IndexKey == DataConst._数据集_资金汇总)
                {
                    // The "or 0={0}" pattern makes a 分店ID of 0 return every branch; the same
                    // pattern appears in the next report.
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select ID,帐号,名称,期初余额,帐户余额 as 期未余额 from 现金银行 where (分店ID={0} or 0={0})", SqlNumber(search["分店ID"])));
                }
                #endregion
                #region 经营状况表
                if (IndexKey == DataConst._数据集_经营汇总表)
                {
                    // Groups by a date string built from year, month and day without zero padding,
                    // so the totals are per day. No order by is given.
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select cast(year(日期) as varchar(4))+'-'+cast(month(日期) as varchar(2))+'-'+cast(day(日期) as varchar(2)) as 日期,sum(金额) as 金额 from 经营汇总表 where (分店ID={0} or 0={0}) group by cast(year(日期) as varchar(4))+'-'+cast(month(日期) as varchar(2))+'-'+cast(day(日期) as varchar(2))", SqlNumber(search["分店ID"])));
                }
                #endregion
                #region 销售日统计表
                if (IndexKey == DataConst._数据集_销售日统计)
                {
                    // Only the exact text "0" takes the all-branches query, which reports 0 as
                    // 分店ID; otherwise the query filters by the given branch and echoes it. Style
                    // 20 truncated to 10 characters groups by day, and between includes both
                    // bounds.
                    if (search["分店ID"].ToString() == "0")
                        ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select top 99999999 日期,sum(销售量) as 销售量,sum(销售金额) as 销售金额,sum(销售利润) as 利润,0 as 分店ID from (select convert(char(10),过帐时间,20) as 日期,* from T_库存流水 where 过帐时间 between '{0}' and '{1}'  and  单据类型 in ('销售单','零售单','装机报价单','销售退货单','零售退货单') and 审核人ID>0 and 红冲标记=0) s group by 日期 order by 日期"
                           , SqlText(search["开始时间"]), SqlText(search["结束时间"])));
                    else
                        ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select top 99999999 日期,sum(销售量) as 销售量,sum(销售金额) as 销售金额,sum(销售利润) as 利润,{2} as 分店ID from (select convert(char(10),过帐时间,20) as 日期,* from T_库存流水 where 过帐时间 between '{0}' and '{1}'  and  单据类型 in ('销售单','零售单','装机报价单','销售退货单','零售退货单') and 审核人ID>0 and 红冲标记=0 and 分店ID={2}) s group by 日期 order by 日期"
                            , SqlText(search["开始时间"]), SqlText(search["结束时间"]), SqlNumber(search["分店ID"])));
                }
                #endregion
                #region 进销汇总表
                if (IndexKey == DataConst._数据集_销售进货汇总)
                {
                    // The inner isnull treats null columns as 0, and the outer isnull gives 0
                    // instead of null when no rows match, so the single result row always holds
                    // numbers.
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select isnull(sum(isnull(销售量,0)),0) as 销售量,isnull(sum(isnull(销售金额,0)),0) as 销售金额,isnull(sum(isnull(销售提成,0)),0) as 销售提成,isnull(sum(isnull(销售利润,0)),0) as 销售利润,isnull(sum(isnull(进货量,0)),0) as 进货量,isnull(sum(isnull(进货金额,0)),0) 进货金额 from T_进货销售记录 where 过帐时间 between '{1}' and '{2}' and 分店ID={0} and 红冲标记=0", SqlNumber(search["分店ID"]), SqlText(search["开始时间"]), SqlText(search["结束时间"])));
                }
                #endregion
                #region 其它出入库汇总表
                if (IndexKey == DataConst._数据集_其它进出库汇总)
                {
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select isnull(sum(isnull(入库数量,0)),0) as 入库数量,isnull(sum(isnull(入库金额,0)),0) as 入库金额,isnull(sum(isnull(出库数量,0)),0) as 出库数量,isnull(sum(isnull(出库金额,0)),0) 出库金额 from T_其它出入库记录 where  过帐时间 between '{1}' and '{2}' and 分店ID={0} and 红冲标记=0", SqlNumber(search["分店ID"]), SqlText(search["开始时间"]), SqlText(search["结束时间"])));
                }
                #endregion
                #region 收款付款汇总表
                if (IndexKey == DataConst._数据集_收款付款汇总)
                {
                    // The branch is taken from the joined 现金银行 row, so flows without a matching
                    // account fail the branch test and are left out.
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select isnull(sum(isnull(收入,0)),0) as 收入,isnull(sum(isnull(支出,0)),0) as 支出 from 资金流水 left outer join 现金银行 on 资金流水.现金银行ID=现金银行.ID where  过帐时间 between '{1}' and '{2}' and 现金银行.分店ID={0} and 红冲标记=0  and 单据类型 in ('收款单','付款单','零售单','零售退货单','现款进货单','现款退货单')", SqlNumber(search["分店ID"]), SqlText(search["开始时间"]), SqlText(search["结束时间"])));
                }
                #endregion

                #region 其它收入支出汇总表
                if (IndexKey == DataConst._数据集_其它收入支出汇总)
                {
                    // Same totals as the previous report, but limited to 收入单 and 支付单.
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select isnull(sum(isnull(收入,0)),0) as 收入,isnull(sum(isnull(支出,0)),0) as 支出 from 资金流水 left outer join 现金银行 on 资金流水.现金银行ID=现金银行.ID where 过帐时间 between '{1}' and '{2}' and 分店ID={0} and 红冲标记=0 and 单据类型 in ('收入单','支付单')", SqlNumber(search["分店ID"]), SqlText(search["开始时间"]), SqlText(search["结束时间"])));
                }
                #endregion

                #region 根据查询条件过滤库存流水ID
                if (IndexKey == DataConst._数据集_根据条件过滤库存流水ID)
                {
                    // SqlText runs before the pipes become "','", so quotes typed inside a type
                    // name are doubled while the inserted quotes stay delimiters; the reverse
                    // order would double the delimiters as well.
                    string 单据类型 = SqlText(search["单据类型"]);
                    if (单据类型.StartsWith("|")) 单据类型 = 单据类型.Substring(1);
                    if (单据类型.EndsWith("|")) 单据类型 = 单据类型.Substring(0, 单据类型.Length - 1);
                    // Example: "|销售单|零售单|" is trimmed to "销售单|零售单" and becomes "销售单','零售单",
                    // filling in ('{7}') as in ('销售单','零售单'). An empty value gives in (''), and ''
                    // in ('') makes the type test pass for every row.
                    单据类型 = 单据类型.Replace("|", "','");

                    System.Collections.ArrayList 参数 = new System.Collections.ArrayList();
                    // The two SqlCondition calls run left to right, so 红冲标记_条件1 gets @p0 and 条件2
                    // gets @p1. Both keys are required, because SqlCondition throws on null. 仓库ID,
                    // 商品ID and 分店ID of 0 disable their filters.
                    ret = ReturnDataSet(string.Format("select 库存流水.id from 库存流水 left outer join 仓库 on 库存流水.仓库ID=仓库.ID where 过帐时间 between '{0}' and '{1}' and (仓库ID={2} or {2}=0) and (商品ID={3} or {3}=0) and 红冲标记{4} and 红冲标记{5} and (仓库.分店ID={6} or {6}=0) and (单据类型 in ('{7}') or '' in ('{7}'))", SqlText(search["过帐时间_开始"]), SqlText(search["过帐时间_结束"]), SqlNumber(search["仓库ID"]), SqlNumber(search["商品ID"]), SqlCondition(search["红冲标记_条件1"], 参数), SqlCondition(search["红冲标记_条件2"], 参数), SqlNumber(search["分店ID"]), 单据类型), 参数);
                }
                #endregion
                #region  返回库存流水
                if (IndexKey == DataConst._数据集_库存流水)
                {
                    System.Collections.ArrayList 参数 = new System.Collections.ArrayList();
                    // idlist is split into one bound parameter per ID, as for 商品库存.
                    ret = ReturnDataSet(string.Format("select * from T_库存流水 where id in ({0})", SqlList(search["idlist"], 参数)), 参数);
                }
                #endregion

                #region 员工登陆时间段限制
                if (IndexKey == DataConst._数据集_登陆时间段)
                {
                     // This runs first so that every employee without a 登陆时间设置 row gets one;
                     // without it, the select below would return an empty table for such an
                     // employee.
                     DataAdaptor.DataObject.ExecSql("insert into 登陆时间设置(职员ID) select ID from 职员信息 where ID not in (select 职员ID from 登陆时间设置)");
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select 登陆时间设置.*,职员信息.姓名 from 登陆时间设置 left outer join 职员信息 on 登陆时间设置.职员ID=职员信息.ID where 登陆时间设置.职员ID = {0}", SqlNumber(search["职员ID"])));
                }
                #endregion


                #region  审核流程
                if (IndexKey == DataConst._数据集_审核流程)
                {
                    // Runs as one batch: it creates a default row (顺序, 启用审核 0) when none exists
                    // for this business type and branch, then selects, so the caller gets the row
                    // either way.
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("if not exists(select * from 审核流程 where 业务类型='{0}' and 分店ID={1}) insert into 审核流程(业务类型,审核方式,修改时间,启用审核,分店ID) values('{0}','顺序',getdate(),0,{1}) select * from 审核流程 where 业务类型='{0}' and 分店ID={1}", SqlText(search["业务类型"]), SqlNumber(search["分店ID"])));
                }
                #endregion
                #region  审核流程设置
                if (IndexKey == DataConst._数据集_审核流程设置)
                {
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select * from 审核流程设置 where 业务类型='{0}' and 分店ID={1} order by 序号",SqlText(search["业务类型"]),SqlNumber(search["分店ID"])));
                }
                #endregion
                #region  审核人员设置
                if (IndexKey == DataConst._数据集_审核人员设置)
                {
                    ret = DataAdaptor.DataObject.ReturnDataSet(string.Format("select * from 审核人设置 where 业务类型='{0}' and 分店ID={1}", SqlText(search["业务类型"]), SqlNumber(search["分店ID"])));
                }
                #endregion


            }
            catch (Exception ex)
            {
                throw new Exception("错误:" + Enum.GetName(typeof(DataConst), IndexKey) + ex.Message);
            }
            return ret;
        }
        public void ExecSQL(DataConst IndexKey, System.Collections.Hashtable search)
        {
            // Uses the same dispatch and rethrow as the other two methods; an unmatched key does
            // nothing.
            try
            {
                #region 修改员工密码
                if (IndexKey == DataConst._命令_修改员工密码)
                {
                    // 密码 is stored as the given text.
                    DataAdaptor.DataObject.ExecSql(string.Format("update 职员信息 set 密码='{0}' where ID={1}"
                        , SqlText(search["密码"]), SqlNumber(search["职员ID"])));
                }
                #endregion
                #region 注册登陆信息
                if (IndexKey == DataConst._命令_注册登陆信息)
                {
                    // A Token with no 在线人员 row updates nothing.
                    string sql = string.Format("update 在线人员 set 登陆信息='{0}' where Token='{1}'"
                            , SqlText(search["登陆信息"]), SqlText(search["Token"]));

                    DataAdaptor.DataObject.ExecSql(sql);
                }
                #endregion
                #region 设置验证参数
                if (IndexKey == DataConst._命令_设置验证参数)
                {
                    // There is no where clause, so every row in 系统信息 gets the value.
                    DataAdaptor.DataObject.ExecSql(string.Format("update 系统信息 set 验证参数='{0}'"
                        , SqlText(search["验证参数"])));
                }
                #endregion
                #region 员工退出
                if (IndexKey == DataConst._命令_登出)
                {
                    // The log insert reads the 在线人员 row, so it must come before the delete in the
                    // same batch; swapping them would log nothing. The IP is logged as ''.
                    DataAdaptor.DataObject.ExecSql(string.Format("insert into 登陆日志(职员ID,Token,时间,类别,IP) select 职员ID,Token,getdate(),'退出','' from 在线人员 where Token='{0}' "+
" delete from 在线人员 where Token='{0}'", SqlText(search["Token"])));
                }
                #endregion
                #region 设置在线时间
                if (IndexKey == DataConst._命令_设置在线时间)
                {
                    // Refreshes 时间 for a known Token, otherwise inserts a row with PersonID and
                    // LoginInfo. PersonID passes through SqlNumber even when only the update will
                    // run, so it must always be numeric.
                    string sql = string.Format("if exists(select * from 在线人员 where Token='{0}') begin update 在线人员 set 时间=getdate() where Token='{0}' end else begin insert into 在线人员(职员ID,Token,登陆信息,时间) values ({1},'{0}','{2}',getdate()) end"
                            , SqlText(search["Token"]), SqlNumber(search["PersonID"]), SqlText(search["LoginInfo"]));

                    DataAdaptor.DataObject.ExecSql(sql);
                }
                #endregion

                #region 设置员工登陆时间段
                if (IndexKey == DataConst._命令_设置登陆时间段)
                {
                    // All twelve arguments are converted before ExecSql runs, so a single
                    // non-numeric weekday flag throws and no update is made. 星期日 to 星期六 map in
                    // order onto 限制周日 to 限制周六.
                    DataAdaptor.DataObject
                    .ExecSql(string.Format("update 登陆时间设置 set 允许开始时间='{0}',允许结束时间='{1}',限制开始时间='{2}',限制结束时间='{3}',限制周日={4},限制周一={5},限制周二={6},限制周三={7},限制周四={8},限制周五={9},限制周六={10} where 职员ID={11}"
                    , SqlText(search["允许开始时间"]), SqlText(search["允许结束时间"]), SqlText(search["限制开始时间"]), SqlText(search["限制结束时间"]), SqlNumber(search["星期日"]), SqlNumber(search["星期一"]), SqlNumber(search["星期二"]), SqlNumber(search["星期三"]), SqlNumber(search["星期四"]), SqlNumber(search["星期五"]), SqlNumber(search["星期六"]), SqlNumber(search["职员ID"])));
                }
                #endregion

            }
            catch (Exception ex)
            {
                throw new Exception("错误:" + Enum.GetName(typeof(DataConst), IndexKey) + ex.Message);
            }
        }
        public string GetUrlText(string url)
        {
            string ret = "";
            HttpWebRequest Request = (HttpWebRequest)HttpWebRequest.Create(url);
            // Sends a fixed User-Agent string with a plain GET.
            Request.UserAgent = "MSIE6.0";
            Request.Method = "GET";

            HttpWebResponse Response;
            try
            {
                Response = (HttpWebResponse)Request.GetResponse();
            }
            catch (WebException ex)
            {
                // A WebException that carries a response, such as a 404 or 500 status, is not
                // propagated; its body is read and returned like a success. Only failures with no
                // response at all, such as an unreachable host, rethrow, and the bare throw keeps
                // the original stack trace.
                Response = (HttpWebResponse)ex.Response;
                if (Response == null) throw;
            }

            // The nested using blocks dispose the reader and the response even when reading
            // throws. Encoding.Default ignores any charset the server declares.
            using (Response)
            using (StreamReader sr = new StreamReader(Response.GetResponseStream(), System.Text.Encoding.Default))
            {
                ret = sr.ReadToEnd();
            }
            return ret;
        }
    }
}
