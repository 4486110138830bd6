-- Stand-in SQL for the Oracle client stand-in (stubs/OracleClient): the Oracle functions MariaDB
-- lacks, in the database every stand-in connection opens, so unqualified calls reach them.
DROP DATABASE IF EXISTS oracle_stub;
CREATE DATABASE oracle_stub;
DELIMITER //
CREATE FUNCTION oracle_stub.to_date(txt VARCHAR2, fmt VARCHAR2) RETURN DATE AS
BEGIN
  RETURN STR_TO_DATE(txt, REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(LOWER(fmt),
    'yyyy', '%Y'), 'mm', '%m'), 'dd', '%d'), 'hh24', '%H'), 'mi', '%i'), 'ss', '%s'));
END;
//
DELIMITER ;
