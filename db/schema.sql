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
-- member details (the 44 columns of UserManagement.AddUserMsg_new)
CREATE TABLE ts_global.ts_global_dis_infdetail (
  DISTRIBUTOR_ID VARCHAR2(20) PRIMARY KEY,
  TELEPHONE VARCHAR2(30),
  MOBILE VARCHAR2(30),
  EMAIL VARCHAR2(100),
  POSTCODE VARCHAR2(10),
  ADDRESS VARCHAR2(200),
  BANK_PROVINCE VARCHAR2(50),
  SIGNUP_DATE DATE,
  FALLIN_DATE DATE,
  ID_NUMBER VARCHAR2(30),
  RACE VARCHAR2(20),
  FAX VARCHAR2(30),
  DRIVER_LICENSE_NUMBER VARCHAR2(30),
  PASSPORT_NUMBER VARCHAR2(30),
  BIRTHDAY DATE,
  SPOUSE_ID VARCHAR2(30),
  SPOUSE_NAME VARCHAR2(100),
  SPOUSE_BIRTHDAY DATE,
  POSTADDRESS VARCHAR2(200),
  SEX VARCHAR2(2),
  ADDRESS1 VARCHAR2(200),
  BANK_CITY VARCHAR2(50),
  AGE NUMBER(3),
  INCOME VARCHAR2(20),
  DEGREE VARCHAR2(20),
  SPOUSE_VOCATION VARCHAR2(50),
  SPOUSE_DEGREE VARCHAR2(20),
  DISTRIBUTOR_VOCATION VARCHAR2(50),
  SPOUSE_SEX VARCHAR2(2),
  TAX_CODE VARCHAR2(30),
  CUR_YEARMONTH VARCHAR2(6),
  CREATED_BY VARCHAR2(50),
  BANKACCOUNT VARCHAR2(50),
  BANKNAME VARCHAR2(100),
  CREATION_DATE DATE,
  SIGNUP_STATE VARCHAR2(10),
  GETCARD VARCHAR2(1),
  PRIVATE_CERTIF VARCHAR2(50),
  LEGAL_CERTIF VARCHAR2(50),
  ATTRIBUTE VARCHAR2(20),
  PRIVATE_TAXNUMBER VARCHAR2(30),
  LEGAL_TAXNUMBER VARCHAR2(30),
  STATISTICS_CODE VARCHAR2(30),
  LAW_ADDRESS VARCHAR2(200)
);
-- logins of the member system and their roles
CREATE TABLE ts_global.ts_global_sys_login (
  USERID NUMBER(10) PRIMARY KEY,
  LOGINNAME VARCHAR2(50),
  LOGINPWD VARCHAR2(100),
  USERNAME VARCHAR2(100),
  STATUS VARCHAR2(10),
  END_DATE DATE,
  RIGHT_GROUP_ID VARCHAR2(10),
  WEB_RIGHT_ID VARCHAR2(10),
  LEVEL_MASTERID VARCHAR2(20),
  LEVEL_SECONDID VARCHAR2(20),
  MODIFY_BY VARCHAR2(50),
  MODIFY_DATE DATE,
  MODIFY_PWD_DATE DATE
);
CREATE TABLE ts_global.ts_global_usr_usersinroles (
  USERID NUMBER(10),
  ROLEID VARCHAR2(10)
);
CREATE SEQUENCE ts_global.seq_sys_login START WITH 1;
DELIMITER //
-- a new login with its id from ts_global.seq_sys_login, and its role (UserManagement.addNewUser)
CREATE PROCEDURE ts_global.addnewuser(
  p_loginname VARCHAR2,  -- login name, kept in upper case
  p_loginpwd VARCHAR2,   -- password as the caller stores it
  p_username VARCHAR2,   -- the user's name
  p_status VARCHAR2,     -- status
  p_masterid VARCHAR2,   -- LEVEL_MASTERID
  p_shopid VARCHAR2,     -- LEVEL_SECONDID, the shop
  p_roleid VARCHAR2      -- role id in ts_global_usr_usersinroles
) AS
  v_userid NUMBER(10);
BEGIN
  SELECT ts_global.seq_sys_login.nextval INTO v_userid FROM dual;
  INSERT INTO ts_global.ts_global_sys_login (USERID, LOGINNAME, LOGINPWD, USERNAME, STATUS, LEVEL_MASTERID, LEVEL_SECONDID)
    VALUES (v_userid, UPPER(p_loginname), p_loginpwd, p_username, p_status, p_masterid, p_shopid);
  INSERT INTO ts_global.ts_global_usr_usersinroles (USERID, ROLEID) VALUES (v_userid, p_roleid);
END;
//
-- a login's detail row in ts_global_dis_infdetail (UserManagement.addNewUser_detail)
CREATE PROCEDURE ts_global.add_newuser_detail(
  p_id VARCHAR2,         -- DISTRIBUTOR_ID, the login name
  p_telephone VARCHAR2,  -- TELEPHONE
  p_mobile VARCHAR2,     -- MOBILE
  p_email VARCHAR2,      -- EMAIL
  p_postcode VARCHAR2,   -- POSTCODE
  p_address VARCHAR2,    -- ADDRESS
  p_created_by VARCHAR2  -- CREATED_BY, the operator
) AS
BEGIN
  INSERT INTO ts_global.ts_global_dis_infdetail (DISTRIBUTOR_ID, TELEPHONE, MOBILE, EMAIL, POSTCODE, ADDRESS, CREATED_BY, CREATION_DATE)
    VALUES (p_id, p_telephone, p_mobile, p_email, p_postcode, p_address, p_created_by, sysdate);
END;
//
DELIMITER ;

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
-- the ranks, lowest first: each rank's description and the PV a member needs for it
CREATE TABLE veltenix_js_yshg.dis_rank (
  RANK NUMBER(4) PRIMARY KEY,
  DESCRIPTION VARCHAR2(50),
  PV NUMBER(12,2)
);
-- the members' network standing as of YEARMONTH: rank and personal PV
CREATE TABLE veltenix_js_yshg.dis_network (
  DISTRIBUTOR_ID VARCHAR2(20) PRIMARY KEY,
  YEARMONTH VARCHAR2(6),
  RANK NUMBER(4),
  PV NUMBER(12,2)
);
DELIMITER //
-- Placement advice: breadth-first from p_id (a member id) down the placement tree
-- (ts_global_dis_infmaster.placement_id), the nearest member with fewer than two members placed under
-- it, ties to the smaller id; null for an unknown member.
CREATE FUNCTION ts_js_week.find_best_pos_pl(p_id VARCHAR2) RETURN VARCHAR2 AS
  v_pos VARCHAR2(20);
BEGIN
  WITH RECURSIVE tree (distributor_id, depth) AS (
    SELECT distributor_id, 0 FROM ts_global.ts_global_dis_infmaster WHERE distributor_id = p_id
    UNION ALL
    SELECT m.distributor_id, t.depth + 1
      FROM ts_global.ts_global_dis_infmaster m JOIN tree t ON m.placement_id = t.distributor_id
  )
  SELECT distributor_id INTO v_pos FROM tree t
   WHERE (SELECT COUNT(*) FROM ts_global.ts_global_dis_infmaster c WHERE c.placement_id = t.distributor_id) < 2
   ORDER BY depth, distributor_id LIMIT 1;
  RETURN v_pos;
EXCEPTION
  WHEN NO_DATA_FOUND THEN RETURN NULL;
END;
//
-- Placement advice: walks down from p_id (a member id), each time to the member placed under it with
-- the smallest id, and gives the first one with fewer than two members placed under it; null for an
-- unknown member.
CREATE FUNCTION ts_js_week.find_best_pos_pl2(p_id VARCHAR2) RETURN VARCHAR2 AS
  v_pos VARCHAR2(20);
  v_next VARCHAR2(20);
  v_count NUMBER;
BEGIN
  SELECT MAX(distributor_id) INTO v_pos FROM ts_global.ts_global_dis_infmaster WHERE distributor_id = p_id;
  WHILE v_pos IS NOT NULL LOOP
    SELECT COUNT(*), MIN(distributor_id) INTO v_count, v_next
      FROM ts_global.ts_global_dis_infmaster WHERE placement_id = v_pos;
    EXIT WHEN v_count < 2;
    v_pos := v_next;
  END LOOP;
  RETURN v_pos;
END;
//
DELIMITER ;

-- == DistributionManagement: change log ==
-- changes to a member's master row: what changed, old and new value, where the change came from, a
-- remark, and the user and time it was made
CREATE TABLE ts_global.ts_global_dis_changelog (
  DISTRIBUTOR_ID VARCHAR2(20),
  DISTRIBUTOR_NAME VARCHAR2(100),
  CHANGE_ITEM VARCHAR2(30),
  OLD_VALUE VARCHAR2(100),
  NEW_VALUE VARCHAR2(100),
  COME_FROM VARCHAR2(50),
  REMARK VARCHAR2(200),
  CHANGED_BY VARCHAR2(50),
  CHANGE_DATE DATE
);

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
