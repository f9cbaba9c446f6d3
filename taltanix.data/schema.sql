-- taltanix.data: the tables, views and procedures that MsSQLDataAdaptor's statements name, with
-- only the columns those statements read or write.
create table 职员信息 (ID int identity(1,1) primary key, 注册名 nvarchar(50), 密码 nvarchar(50), 姓名 nvarchar(50), 分店ID int, 部门ID int, 停用 bit default 0)
create table 在线人员 (职员ID int, Token nvarchar(100), 登陆信息 nvarchar(max), 时间 datetime)
create table 登陆日志 (ID int identity(1,1) primary key, 职员ID int, Token nvarchar(100), 时间 datetime, 类别 nvarchar(20), IP nvarchar(50))
create table 登陆时间设置 (职员ID int, 允许开始时间 nvarchar(20), 允许结束时间 nvarchar(20), 限制开始时间 nvarchar(20), 限制结束时间 nvarchar(20),
    限制周日 bit, 限制周一 bit, 限制周二 bit, 限制周三 bit, 限制周四 bit, 限制周五 bit, 限制周六 bit)
create table 系统信息 (供应商共享 bit, 验证参数 nvarchar(200))
create table 单据流水 (单据编号 nvarchar(50))
create table OA_内部短信 (ID int identity(1,1) primary key, ShopID int, RecID int, HasRead bit default 0)
create table OA_业务审批 (ID int identity(1,1) primary key, 审批人ID int, 状态 nvarchar(20))
create table OA_通讯录 (ID int identity(1,1) primary key, 类型 nvarchar(20), 姓名 nvarchar(50), 电话 nvarchar(50))
create table 维护计划 (ID int identity(1,1) primary key, 维护人ID int, 维护时间 datetime)
create table 维修记录 (ID int identity(1,1) primary key, 服务类型 nvarchar(20), 处理状态 nvarchar(20))
create table 调拨单 (ID int identity(1,1) primary key, 审核人ID int, 同意审核 bit, 进仓人ID int)
create table 银行业务 (ID int identity(1,1) primary key, 审核人ID int, 同意过帐 bit, 收款人ID int)
create table 客户信息 (ID int identity(1,1) primary key, 编号 nvarchar(50), 名称 nvarchar(100), 助记码 nvarchar(50), 联系人 nvarchar(50), 联系电话 nvarchar(50), 手机 nvarchar(50),
    类别 nvarchar(20), 系统编号 nvarchar(50), 分店ID int, 停用 bit default 0, 信誉差额 money)
create table 客户汇总 (客户ID int, 分店ID int, 应收帐款 money, 应付帐款 money, 综合应收 money, 超期应收帐款 money, 超期应付帐款 money, 超期综合应收 money)
create table 仓库 (ID int identity(1,1) primary key, 分店ID int)
create table 商品信息 (ID int identity(1,1) primary key, 名称 nvarchar(100), 助记码 nvarchar(50), 条形码 nvarchar(50), 系统编号 nvarchar(50), 仓库ID int, 停用 bit default 0)
create table 商品库存 (ID int identity(1,1) primary key, 仓库ID int, 商品ID int, 分店ID int, 库存数量 int, 下限 int, 上限 int)
create table 商品指标 (仓库ID int, 商品ID int, 活跃值 int)
create table 库存流水 (ID int identity(1,1) primary key, 仓库ID int, 商品ID int, 过帐时间 datetime, 单据类型 nvarchar(20), 红冲标记 bit)
create table 现金银行 (ID int identity(1,1) primary key, 帐号 nvarchar(50), 名称 nvarchar(50), 期初余额 money, 帐户余额 money, 分店ID int)
create table 资金流水 (现金银行ID int, 收入 money, 支出 money, 过帐时间 datetime, 单据类型 nvarchar(20), 红冲标记 bit)
create table 经营汇总表 (日期 datetime, 金额 money, 分店ID int)
create table T_装机报价 (单据编号 nvarchar(50), 分店ID int, 红冲标记 bit)
create table T_库存流水 (ID int identity(1,1) primary key, 过帐时间 datetime, 单据类型 nvarchar(20), 分店ID int, 审核人ID int, 红冲标记 bit, 销售量 int, 销售金额 money, 销售利润 money)
create table T_进货销售记录 (业务员ID int, 过帐时间 datetime, 分店ID int, 红冲标记 bit, 销售量 int, 销售金额 money, 销售提成 money, 销售利润 money, 进货量 int, 进货金额 money)
create table T_其它出入库记录 (过帐时间 datetime, 分店ID int, 红冲标记 bit, 入库数量 int, 入库金额 money, 出库数量 int, 出库金额 money)
create table 审核流程 (ID int identity(1,1) primary key, 业务类型 nvarchar(50), 审核方式 nvarchar(20), 修改时间 datetime, 启用审核 bit, 分店ID int)
create table 审核流程设置 (业务类型 nvarchar(50), 分店ID int, 序号 int)
create table 审核人设置 (业务类型 nvarchar(50), 分店ID int)
create table 审核流程流水 (单据编号 nvarchar(50), 序号 int, 审核人ID int)
create table 审核人员流水 (单据编号 nvarchar(50), 序号 int, 审核人ID int)
create table VW_超期业务 (分店ID int, 超期状态 nvarchar(20))
create table VW_所有历程 (分店ID int, 过帐状态 nvarchar(20))
create table VW_收款情况 (单据编号 nvarchar(50), 单据类型 nvarchar(20), 客户ID int, 分店ID int, 红冲标记 bit, 余额 money)
create table VW_付款情况 (单据编号 nvarchar(50), 单据类型 nvarchar(20), 分店ID int, 红冲标记 bit, 余额 money)
create table VW_维修序列号 (仓库名称 nvarchar(50), 分店ID int)
create table VW_商品库存 (ID int, 仓库ID int, 商品ID int, 仓库名称 nvarchar(50), 商品名称 nvarchar(100), 库存数量 int, 锁定数量 int, 可销数量 int,
    零售价 money, 当前成本 money, 序列号管理 bit, 保修说明 nvarchar(200))
GO
create view VW_客户信息 as select ID, 编号, 名称, 联系人, 联系电话, 手机, 类别, 停用, 信誉差额 from 客户信息
GO
-- Logs a staff member in: the staff row whose user name and password match, none when they don't.
create procedure P_登陆 @用户名 nvarchar(50), @密码 nvarchar(50), @盾号 nvarchar(50), @ClientIP nvarchar(50), @SessionID nvarchar(100)
as
select ID, 注册名, 姓名, 分店ID, 部门ID from 职员信息 where 注册名 = @用户名 and 密码 = @密码
GO
-- Each staff member's sales in the time span, for one shop and department (0 for all).
create procedure 业务员业绩 @分店ID int, @部门ID int, @保留 int, @开始时间 datetime, @结束时间 datetime, @统计方式 nvarchar(20), @隐藏停用员工 int
as
select 职员信息.ID, 职员信息.姓名, isnull(sum(T_进货销售记录.销售量), 0) as 销售量, isnull(sum(T_进货销售记录.销售金额), 0) as 销售金额,
    isnull(sum(T_进货销售记录.销售利润), 0) as 销售利润, isnull(sum(T_进货销售记录.销售提成), 0) as 销售提成
from 职员信息 left outer join T_进货销售记录 on T_进货销售记录.业务员ID = 职员信息.ID and T_进货销售记录.红冲标记 = 0
    and T_进货销售记录.过帐时间 between @开始时间 and @结束时间
where (职员信息.分店ID = @分店ID or @分店ID = 0) and (职员信息.部门ID = @部门ID or @部门ID = 0) and (@隐藏停用员工 = 0 or 职员信息.停用 = 0)
group by 职员信息.ID, 职员信息.姓名
GO
