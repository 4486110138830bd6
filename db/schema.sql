-- The schema the services reach: every table, view, sequence, function and procedure the code uses,
-- with only the columns it uses. Each Oracle schema is a MariaDB database; loaded in Oracle mode by
-- db/start.sh, which drops and recreates them all.
DROP DATABASE IF EXISTS ts_global;          CREATE DATABASE ts_global;
DROP DATABASE IF EXISTS ts_popedom;         CREATE DATABASE ts_popedom;
DROP DATABASE IF EXISTS ts_bonus;           CREATE DATABASE ts_bonus;
DROP DATABASE IF EXISTS ts_realtime;        CREATE DATABASE ts_realtime;
DROP DATABASE IF EXISTS ts_js_week;         CREATE DATABASE ts_js_week;
DROP DATABASE IF EXISTS veltenix_js_yshg;   CREATE DATABASE veltenix_js_yshg;
DROP DATABASE IF EXISTS veltenix_zx;        CREATE DATABASE veltenix_zx;
DROP DATABASE IF EXISTS dsys_extra;         CREATE DATABASE dsys_extra;
DROP DATABASE IF EXISTS datatalk_cn;        CREATE DATABASE datatalk_cn;

-- ts_popedom: users, organisations and roles of the sign-in and permission framework
CREATE TABLE ts_popedom.base_user (
  ID NUMBER(10) PRIMARY KEY,
  CODE VARCHAR2(50),
  USERNAME VARCHAR2(50),
  USERPASSWORD VARCHAR2(100)
);
CREATE TABLE ts_popedom.base_organize (
  ID NUMBER(10) PRIMARY KEY,
  CODE VARCHAR2(50),
  CATEGORY NUMBER(10),
  SHOP_ID VARCHAR2(20)
);
CREATE TABLE ts_popedom.base_user_organize (
  USERID NUMBER(10),
  ORGANIZEID NUMBER(10)
);
CREATE TABLE ts_popedom.base_role (
  ID NUMBER(10) PRIMARY KEY,
  REALNAME VARCHAR2(50)
);
CREATE TABLE ts_popedom.base_user_role (
  USERID NUMBER(10),
  ROLEID NUMBER(10)
);

-- ts_global and ts_realtime member tables, read by several services
CREATE TABLE ts_global.ts_global_dis_infmaster (
  DISTRIBUTOR_ID VARCHAR2(20) PRIMARY KEY,
  DISTRIBUTOR_NAME VARCHAR2(100),
  SPONSOR_ID VARCHAR2(20),
  SPONSOR_NAME VARCHAR2(100),
  PLACEMENT_ID VARCHAR2(20),
  PLACEMENT_NAME VARCHAR2(100),
  SHOP_ID VARCHAR2(20),
  CUR_YEARMONTH VARCHAR2(6)
);
CREATE TABLE ts_global.ts_global_dis_calinformation (
  DISTRIBUTOR_ID VARCHAR2(20) PRIMARY KEY,
  DISTRIBUTOR_NAME VARCHAR2(100),
  SPONSOR_ID VARCHAR2(20),
  XJ NUMBER(4),
  NATION_ID VARCHAR2(10),
  SHOP_ID VARCHAR2(20),
  GJ VARCHAR2(10)
);
-- the members' live standing
CREATE TABLE ts_realtime.rt_dis_calc (
  DISTRIBUTOR_ID VARCHAR2(20) PRIMARY KEY,
  DISTRIBUTOR_NAME VARCHAR2(100),
  XJ NUMBER(4),
  XJ_RX NUMBER(4),
  SPONSOR_ID VARCHAR2(20),
  SPONSOR_NAME VARCHAR2(100),
  SHOP_ID VARCHAR2(20)
);

-- == UserManagement: logins, roles and member details ==

-- == DIMP: bonus system year-months, member views, bonus, orders, error orders ==
-- the bonus system's open year-months (yyyymm); the newest is the current one
CREATE TABLE ts_bonus.ts_bonus_yearmonth (
  YEARMONTH VARCHAR2(6) PRIMARY KEY
);
-- the members as the bonus run saw them, one row per member and year-month
CREATE TABLE ts_bonus.view_dis_infmation (
  YEARMONTH VARCHAR2(6),
  DISTRIBUTOR_ID VARCHAR2(20),
  DISTRIBUTOR_NAME VARCHAR2(100),
  SPONSOR_ID VARCHAR2(20),
  SHOP_ID VARCHAR2(20)
);
-- a member's bonus totals of a year-month
CREATE TABLE ts_bonus.view_bns_master (
  YEARMONTH VARCHAR2(6),
  DISTRIBUTOR_ID VARCHAR2(20),
  SS NUMBER(14,2),
  DS NUMBER(14,2),
  SE NUMBER(14,2),
  XBH NUMBER(14,2),
  TB NUMBER(14,2)
);
-- a member's bonus detail: one row per bonus item, nation and member it comes from
CREATE TABLE ts_bonus.view_bns_detail (
  YEARMONTH VARCHAR2(6),
  DISTRIBUTOR_ID VARCHAR2(20),
  NATION_ID VARCHAR2(10),
  BONUS_DESC VARCHAR2(20),
  FROM_ID VARCHAR2(20),
  AMOUNT NUMBER(14,2)
);
-- the bonus items' names, per nation and language
CREATE TABLE ts_bonus.ts_bonus_item (
  NATION_ID VARCHAR2(10),
  BONUS_DESC VARCHAR2(20),
  LANGUAGE_ID VARCHAR2(10),
  BONUS_NAME VARCHAR2(100)
);
-- the orders of a year-month
CREATE TABLE ts_bonus.view_ord (
  YEARMONTH VARCHAR2(6),
  ORDER_ID VARCHAR2(30),
  DISTRIBUTOR_ID VARCHAR2(20),
  PV NUMBER(14,2)
);
-- adjustments (TB) of a member's bonus
CREATE TABLE ts_bonus.ts_bonus_tb (
  YEARMONTH VARCHAR2(6),
  DISTRIBUTOR_ID VARCHAR2(20),
  TB NUMBER(14,2),
  REMARK VARCHAR2(200)
);
-- the CN GZ rows of a member
CREATE TABLE ts_bonus.ts_bonus_cn_gz (
  YEARMONTH VARCHAR2(6),
  DISTRIBUTOR_ID VARCHAR2(20),
  GZ NUMBER(14,2)
);
-- orders written to a wrong member, reassigned by ErrorOrderService.SaveOrders
CREATE TABLE ts_bonus.ts_bonus_ord_master_err (
  OID VARCHAR2(30) PRIMARY KEY,
  DISTRIBUTOR_ID VARCHAR2(20),
  DISTRIBUTOR_NAME VARCHAR2(100),
  ORDERSORT_ID VARCHAR2(30),
  STATUSID VARCHAR2(10),
  MODIFY_YEARMONTH VARCHAR2(6),
  MODIFY_BY VARCHAR2(50),
  MODIFY_DATE DATE,
  WRITE_YEARMONTH VARCHAR2(6),
  SHOP_ID VARCHAR2(20)
);


-- == DistributorCN / DistributorService: member tables, network, ranks, placement advice ==

-- == DistributionManagement: change log ==

-- == VELTENIX OrderServices: payments, sales, periods, nations, CRM ==
-- payments handed over by the outside sales system, one row per payment serial
CREATE SEQUENCE veltenix_zx.seq_base_payment_detail;
CREATE TABLE veltenix_zx.base_payment_detail (
  OID NUMBER(10) PRIMARY KEY,
  PAYMENT_SERIAL VARCHAR2(50),
  PRODUCT_ID VARCHAR2(50),
  PRODUCT_NAME VARCHAR2(200),
  PRODUCT_PRICE NUMBER(12,2),
  PRODUCT_PV NUMBER(12,2),
  PRODUCT_BV NUMBER(12,2),
  SPONSOR_ID VARCHAR2(20),
  IDCARD VARCHAR2(30),
  IS_USED VARCHAR2(1),
  CREATEON DATE,
  DISTRIBUTOR_ID VARCHAR2(20),
  DISTRIBUTOR_NAME VARCHAR2(100),
  PAID_IN NUMBER(12,2),
  DISTRIBUTOR_PHONE VARCHAR2(30),
  ZENGPIN_NAME VARCHAR2(200),
  INSERT_PERIOD VARCHAR2(6),
  TOSALE_PERIOD VARCHAR2(6),
  IS_SENTPRESENT NUMBER(1),
  TOSALE_TIME DATE,
  NATION_CODE VARCHAR2(10)
);
-- sales rows (gift and abroad orders) made from the payments
CREATE SEQUENCE veltenix_zx.seq_base_sales_master;
CREATE TABLE veltenix_zx.base_sales_master (
  OID NUMBER(10) PRIMARY KEY,
  ORDER_ID VARCHAR2(30),
  DISTRIBUTOR_ID VARCHAR2(20),
  SPONSOR_ID VARCHAR2(20),
  TOTAL_PV NUMBER(12,2),
  TOTAL_BV NUMBER(12,2),
  TOTAL_LOCAL NUMBER(12,2),
  CUR_YEARMONTH VARCHAR2(6),
  PAYMENT_SERIAL VARCHAR2(50),
  CREATEON DATE,
  CREATEUSERID VARCHAR2(20),
  CREATEBY VARCHAR2(50),
  SHOP_ID VARCHAR2(20),
  DISTRIBUTOR_NAME VARCHAR2(100),
  SPONSOR_NAME VARCHAR2(100),
  TYPEID NUMBER(2),
  STATUSID NUMBER(2),
  PAID_IN NUMBER(12,2),
  DISCOUNT NUMBER(12,2),
  SPONSOR_IDCARD VARCHAR2(30),
  DISTRIBUTOR_IDCARD VARCHAR2(30),
  DISTRIBUTOR_PHONE VARCHAR2(30),
  GJ VARCHAR2(10),
  MODIFY_YEARMONTH VARCHAR2(6),
  ZENGPIN_NAME VARCHAR2(200)
);
-- the sales system's business periods
CREATE TABLE dsys_extra.ds_period (
  PERIOD_ID VARCHAR2(6),
  ORG_ID VARCHAR2(10),
  PERIOD_TYPE_ID NUMBER(2),
  BEGIN_DATE DATE,
  END_DATE DATE
);
-- nation codes and their ids
CREATE TABLE ts_global.ts_global_sys_nation (
  ID NUMBER(10) PRIMARY KEY,
  NATION_ID VARCHAR2(10)
);
-- the CRM's persons (FTCRM)
CREATE TABLE datatalk_cn.distrobutor_ex (
  CUSTNO VARCHAR2(20),
  INTERFNO VARCHAR2(20),
  CUSTNAME VARCHAR2(100),
  IDNO VARCHAR2(30),
  POSTNO VARCHAR2(10),
  ADDRESS VARCHAR2(200),
  MOBILE VARCHAR2(20),
  PARENTMRID VARCHAR2(20)
);
