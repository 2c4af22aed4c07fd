-- Event log: the table and the procedures of MIROLIX.Core.DataAccess.EventLog.
-- The class fills each trailing OUT slot with DBNull and never reads it back; they stay NULL.
CREATE TABLE IF NOT EXISTS tb_core_eventlog (
    IdLog BIGINT AUTO_INCREMENT PRIMARY KEY,
    Id VARCHAR(128) NOT NULL UNIQUE,
    EventlogTypeName VARCHAR(128),
    ProcessName VARCHAR(256),
    ServerName VARCHAR(256),
    IdUser VARCHAR(128),
    UserName VARCHAR(256),
    Source VARCHAR(512),
    KeyWords VARCHAR(512),
    StackTrace TEXT,
    FirstEvent DATETIME,
    LastEvent DATETIME,
    TimesNumber INT,
    Description TEXT,
    XmlDescription LONGTEXT,
    EventHash VARCHAR(256),
    dt_created DATETIME,
    INDEX ix_core_eventlog_hash (EventHash)
);

DELIMITER //

-- One page (start, length) ordered by the column and direction sent (an unknown column orders
-- by IdLog), filtered by the search text in the text columns.
CREATE OR REPLACE PROCEDURE sp_ui_tb_core_eventlog_selall_Paginado(IN pDraw INT, IN pStart INT,
    IN pLength INT, IN pOrderDir VARCHAR(4), IN pOrderColumn VARCHAR(64), IN pSearch VARCHAR(256),
    OUT pOut INT)
BEGIN
    DECLARE vColumn VARCHAR(64) DEFAULT 'IdLog';
    IF FIND_IN_SET(pOrderColumn, 'IdLog,Id,EventlogTypeName,ProcessName,ServerName,IdUser,UserName,Source,KeyWords,FirstEvent,LastEvent,TimesNumber,EventHash,dt_created') > 0 THEN
        SET vColumn = pOrderColumn;
    END IF;
    SET @eventlog_sql = CONCAT('SELECT * FROM tb_core_eventlog WHERE ? IS NULL OR ? = '''' OR ',
        'CONCAT_WS(''|'', EventlogTypeName, ProcessName, ServerName, UserName, Source, KeyWords, Description, EventHash) ',
        'LIKE CONCAT(''%'', ?, ''%'') ORDER BY `', vColumn, '` ',
        IF(LOWER(pOrderDir) = 'desc', 'DESC', 'ASC'), ', IdLog LIMIT ?, ?');
    SET @eventlog_search = pSearch, @eventlog_start = pStart, @eventlog_length = pLength;
    PREPARE eventlog_page FROM @eventlog_sql;
    EXECUTE eventlog_page USING @eventlog_search, @eventlog_search, @eventlog_search, @eventlog_start, @eventlog_length;
    DEALLOCATE PREPARE eventlog_page;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_eventlog_selall(OUT pOut INT)
BEGIN
    SELECT * FROM tb_core_eventlog ORDER BY IdLog;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_eventlog_id_select(IN pId VARCHAR(128), OUT pOut INT)
BEGIN
    SELECT * FROM tb_core_eventlog WHERE Id = pId;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_eventlog_idlog_select(IN pIdLog BIGINT, OUT pOut INT)
BEGIN
    SELECT * FROM tb_core_eventlog WHERE IdLog = pIdLog;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_eventlog_eventhash_select(IN pEventHash VARCHAR(256), OUT pOut INT)
BEGIN
    SELECT * FROM tb_core_eventlog WHERE EventHash = pEventHash;
END //

-- Id (a new UUID) and IdLog (the new auto-increment) come back through the INOUT parameters.
CREATE OR REPLACE PROCEDURE sp_ui_tb_core_eventlog_insert(INOUT Id VARCHAR(128), INOUT IdLog BIGINT,
    IN pEventlogTypeName VARCHAR(128), IN pProcessName VARCHAR(256), IN pServerName VARCHAR(256),
    IN pIdUser VARCHAR(128), IN pUserName VARCHAR(256), IN pSource VARCHAR(512),
    IN pKeyWords VARCHAR(512), IN pStackTrace TEXT, IN pFirstEvent DATETIME, IN pLastEvent DATETIME,
    IN pTimesNumber INT, IN pDescription TEXT, IN pXmlDescription LONGTEXT,
    IN pEventHash VARCHAR(256), IN pdt_created DATETIME, OUT pOut1 INT, OUT pOut2 INT)
BEGIN
    SET Id = UUID();
    INSERT INTO tb_core_eventlog (Id, EventlogTypeName, ProcessName, ServerName, IdUser, UserName,
        Source, KeyWords, StackTrace, FirstEvent, LastEvent, TimesNumber, Description,
        XmlDescription, EventHash, dt_created)
    VALUES (Id, pEventlogTypeName, pProcessName, pServerName, pIdUser, pUserName, pSource,
        pKeyWords, pStackTrace, pFirstEvent, pLastEvent, pTimesNumber, pDescription,
        pXmlDescription, pEventHash, pdt_created);
    SET IdLog = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_eventlog_lastevent_update(IN pIdLog BIGINT,
    IN pLastEvent DATETIME, OUT pOut INT)
BEGIN
    UPDATE tb_core_eventlog SET LastEvent = pLastEvent WHERE IdLog = pIdLog;
END //

DELIMITER ;
