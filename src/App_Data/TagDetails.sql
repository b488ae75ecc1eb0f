-- The service's database in MariaDB's dialect, loaded by run.sh as root: safe to load again.
CREATE DATABASE IF NOT EXISTS tagdetails;
CREATE USER IF NOT EXISTS 'tagapp'@'localhost' IDENTIFIED BY 'TagApp#2026';
GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON tagdetails.* TO 'tagapp'@'localhost';

USE tagdetails;

-- Header data of the requests sent to the partner, one row a vehicle.
CREATE TABLE IF NOT EXISTS TAG_REQ_DATA (
    TAGID        VARCHAR(64),
    VEHICLEREGNO VARCHAR(32),
    TID          VARCHAR(64),
    H_VER        VARCHAR(10),
    ORG_ID       VARCHAR(20),
    MDGID        VARCHAR(50),
    TXN_ID       VARCHAR(50),
    TXN_TS       VARCHAR(30),
    NOTE         VARCHAR(100),
    REFID        VARCHAR(50),
    REFURL       VARCHAR(200),
    TYPE         VARCHAR(30),
    ORG_TXNID    VARCHAR(50)
);

-- Each exchange with the partner and the paths of its request and response files.
CREATE TABLE IF NOT EXISTS TAG_DETAILS_RESP (
    ID               INT AUTO_INCREMENT PRIMARY KEY,
    H_VER            VARCHAR(10),
    H_TS             VARCHAR(30),
    ORG_ID           VARCHAR(20),
    MSG_ID           VARCHAR(50),
    TXN_ID           VARCHAR(50),
    TXN_TS           VARCHAR(30),
    ORG_TXNID        VARCHAR(50),
    TAGID            VARCHAR(64),
    VEHICLEREGNO     VARCHAR(32),
    TID              VARCHAR(64),
    VEHICLECLASS     VARCHAR(10),
    TAGSTATUS        VARCHAR(10),
    EXCCODE          VARCHAR(10),
    COMVEHICLE       VARCHAR(5),
    REQ_TIMESTAMP    VARCHAR(30),
    RESP_CODE        VARCHAR(10),
    RESP_RESULT      VARCHAR(20),
    RESP_TIMESTAMP   VARCHAR(30),
    REQ_XML_PATH     VARCHAR(400),
    RESP_XML_PATH    VARCHAR(400),
    CREATED_ON       TIMESTAMP DEFAULT CURRENT_TIMESTAMP
);

-- Settings read by name through Query.xml's GetConfigValue.
CREATE TABLE IF NOT EXISTS CONFIG_MASTER (
    CONFIG_DESC  VARCHAR(100) PRIMARY KEY,
    CONFIG_VALUE VARCHAR(400)
);

DELIMITER //

-- The header row for a tag id or a registration number; the rows are the procedure's result set.
CREATE OR REPLACE PROCEDURE PROC_GET_TAG_XML_DATA(IN p_tag_id VARCHAR(64), IN p_veh_regno VARCHAR(32))
BEGIN
    SELECT H_VER, TXN_TS, ORG_ID, MDGID, TXN_ID, NOTE, REFID, REFURL, TYPE, ORG_TXNID, TID, VEHICLEREGNO, TAGID
      FROM TAG_REQ_DATA
     WHERE (p_tag_id <> '' AND TAGID = p_tag_id)
        OR (p_veh_regno <> '' AND VEHICLEREGNO = p_veh_regno);
END //

-- Stores one exchange in the caller's transaction; p_out is 1 once the row is stored.
CREATE OR REPLACE PROCEDURE PROC_INSERT_TAG_DETAILS(
    IN p_ver VARCHAR(10), IN p_ts VARCHAR(30), IN p_orgid VARCHAR(20), IN p_msgid VARCHAR(50),
    IN p_txn_ts VARCHAR(30), IN p_orgtxnid VARCHAR(50), IN p_tag_id VARCHAR(64), IN p_veh_reg_no VARCHAR(32),
    IN p_tid VARCHAR(64), IN p_veh_class VARCHAR(10), IN p_tag_status VARCHAR(10), IN p_exccode VARCHAR(10),
    IN p_comvehicle VARCHAR(5), IN p_reqs_timestamp VARCHAR(30), IN p_resp_code VARCHAR(10),
    IN p_resp_result VARCHAR(20), IN p_resp_time_stamp VARCHAR(30), IN p_req_xml_path VARCHAR(400),
    IN p_resp_xml_path VARCHAR(400), IN p_txn_id VARCHAR(50), OUT p_out INT)
BEGIN
    INSERT INTO TAG_DETAILS_RESP (H_VER, H_TS, ORG_ID, MSG_ID, TXN_ID, TXN_TS, ORG_TXNID, TAGID, VEHICLEREGNO, TID,
        VEHICLECLASS, TAGSTATUS, EXCCODE, COMVEHICLE, REQ_TIMESTAMP, RESP_CODE, RESP_RESULT, RESP_TIMESTAMP,
        REQ_XML_PATH, RESP_XML_PATH)
    VALUES (p_ver, p_ts, p_orgid, p_msgid, p_txn_id, p_txn_ts, p_orgtxnid, p_tag_id, p_veh_reg_no, p_tid,
        p_veh_class, p_tag_status, p_exccode, p_comvehicle, p_reqs_timestamp, p_resp_code, p_resp_result,
        p_resp_time_stamp, p_req_xml_path, p_resp_xml_path);
    SET p_out = 1;
END //

DELIMITER ;
