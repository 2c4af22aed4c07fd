-- Site map: the node table, the parent-child relation table and the procedures of
-- MIROLIX.Core.DataAccess.SiteMap. The node columns are named as CoreSiteMapNode's properties.
CREATE TABLE IF NOT EXISTS core_sitemapnode (
    `key` VARCHAR(128) PRIMARY KEY,
    `order` INT,
    httpmethod VARCHAR(50),
    resourcekey VARCHAR(256),
    title VARCHAR(256),
    description VARCHAR(1024),
    targetframe VARCHAR(50),
    imageurl VARCHAR(1024),
    imageurlprotocol VARCHAR(50),
    imageurlhostname VARCHAR(256),
    roles VARCHAR(1024),
    visibility VARCHAR(256),
    visibilityprovider VARCHAR(256),
    dynamicnodeprovider VARCHAR(256),
    clickable TINYINT(1),
    urlresolver VARCHAR(256),
    url VARCHAR(1024),
    cacheresolvedurl TINYINT(1),
    includeambientvaluesinurl TINYINT(1),
    protocol VARCHAR(50),
    hostName VARCHAR(256),
    canonicalkey VARCHAR(128),
    canonicalurl VARCHAR(1024),
    canonicalurlprotocol VARCHAR(50),
    canonicalurlhostname VARCHAR(256),
    metarobotsvalueid INT,
    route VARCHAR(256),
    inheritedrouteparameters VARCHAR(1024),
    preservedrouteparameters VARCHAR(1024),
    area VARCHAR(128),
    controller VARCHAR(128),
    action VARCHAR(128),
    provider VARCHAR(256),
    sitemapfile VARCHAR(256),
    lastmodifieddate DATETIME,
    changefrequencyid INT,
    updatepriorityid INT,
    CreatedAt DATETIME NOT NULL,
    UpdatedAt DATETIME
);

CREATE TABLE IF NOT EXISTS core_sitemapnode_relation (
    ParentNodeId VARCHAR(128) NOT NULL,
    ChildNodeId VARCHAR(128) NOT NULL,
    CreatedAt DATETIME NOT NULL,
    UpdatedAt DATETIME,
    PRIMARY KEY (ParentNodeId, ChildNodeId),
    INDEX ix_core_sitemapnode_relation_child (ChildNodeId)
);

DELIMITER //

-- The class sends one value, always NULL; the procedure does not use it.
CREATE OR REPLACE PROCEDURE spcore_SiteMapNode_SelectAll(IN pUnused VARCHAR(128))
BEGIN
    SELECT
        n.`key`, n.`order`, n.httpmethod, n.resourcekey, n.title, n.description, n.targetframe,
        n.imageurl, n.imageurlprotocol, n.imageurlhostname, n.roles, n.visibility, n.visibilityprovider,
        n.dynamicnodeprovider, n.clickable, n.urlresolver, n.url, n.cacheresolvedurl,
        n.includeambientvaluesinurl, n.protocol, n.hostName, n.canonicalkey, n.canonicalurl,
        n.canonicalurlprotocol, n.canonicalurlhostname, n.metarobotsvalueid, n.route,
        n.inheritedrouteparameters, n.preservedrouteparameters, n.area, n.controller, n.action,
        n.provider, n.sitemapfile, n.lastmodifieddate, n.changefrequencyid, n.updatepriorityid,
        n.CreatedAt, n.UpdatedAt
    FROM core_sitemapnode n ORDER BY n.`order`, n.`key`;
END //

CREATE OR REPLACE PROCEDURE spcore_SiteMapNode_SelectAllFormatExcel()
BEGIN
    SELECT n.`key` AS `Key`, n.title AS Title, n.description AS Description, n.url AS Url,
        n.area AS Area, n.controller AS Controller, n.action AS Action, n.`order` AS `Order`,
        n.CreatedAt AS Created, n.UpdatedAt AS Updated
    FROM core_sitemapnode n
    ORDER BY n.`order`, n.`key`;
END //

CREATE OR REPLACE PROCEDURE spcore_SiteMapNode_SelectOne(IN pKey VARCHAR(128))
BEGIN
    SELECT
        n.`key`, n.`order`, n.httpmethod, n.resourcekey, n.title, n.description, n.targetframe,
        n.imageurl, n.imageurlprotocol, n.imageurlhostname, n.roles, n.visibility, n.visibilityprovider,
        n.dynamicnodeprovider, n.clickable, n.urlresolver, n.url, n.cacheresolvedurl,
        n.includeambientvaluesinurl, n.protocol, n.hostName, n.canonicalkey, n.canonicalurl,
        n.canonicalurlprotocol, n.canonicalurlhostname, n.metarobotsvalueid, n.route,
        n.inheritedrouteparameters, n.preservedrouteparameters, n.area, n.controller, n.action,
        n.provider, n.sitemapfile, n.lastmodifieddate, n.changefrequencyid, n.updatepriorityid,
        n.CreatedAt, n.UpdatedAt
    FROM core_sitemapnode n WHERE n.`key` = pKey;
END //

-- The key sent is kept; when it is NULL or empty a new one is made. It comes back through `key`.
CREATE OR REPLACE PROCEDURE spcore_SiteMapNode_InsertOne(
    INOUT `key` VARCHAR(128), IN pOrder INT, IN pHttpmethod VARCHAR(50),
    IN pResourcekey VARCHAR(256), IN pTitle VARCHAR(256), IN pDescription VARCHAR(1024),
    IN pTargetframe VARCHAR(50), IN pImageurl VARCHAR(1024), IN pImageurlprotocol VARCHAR(50),
    IN pImageurlhostname VARCHAR(256), IN pRoles VARCHAR(1024), IN pVisibility VARCHAR(256),
    IN pVisibilityprovider VARCHAR(256), IN pDynamicnodeprovider VARCHAR(256),
    IN pClickable TINYINT(1), IN pUrlresolver VARCHAR(256), IN pUrl VARCHAR(1024),
    IN pCacheresolvedurl TINYINT(1), IN pIncludeambientvaluesinurl TINYINT(1),
    IN pProtocol VARCHAR(50), IN pHostName VARCHAR(256), IN pCanonicalkey VARCHAR(128),
    IN pCanonicalurl VARCHAR(1024), IN pCanonicalurlprotocol VARCHAR(50),
    IN pCanonicalurlhostname VARCHAR(256), IN pMetarobotsvalueid INT, IN pRoute VARCHAR(256),
    IN pInheritedrouteparameters VARCHAR(1024), IN pPreservedrouteparameters VARCHAR(1024),
    IN pArea VARCHAR(128), IN pController VARCHAR(128), IN pAction VARCHAR(128),
    IN pProvider VARCHAR(256), IN pSitemapfile VARCHAR(256), IN pLastmodifieddate DATETIME,
    IN pChangefrequencyid INT, IN pUpdatepriorityid INT, IN pCreatedAt DATETIME,
    IN pUpdatedAt DATETIME)
BEGIN
    SET `key` = IFNULL(NULLIF(`key`, ''), CAST(UUID() AS CHAR));
    INSERT INTO core_sitemapnode (
        `key`, `order`, httpmethod, resourcekey, title, description, targetframe, imageurl,
        imageurlprotocol, imageurlhostname, roles, visibility, visibilityprovider,
        dynamicnodeprovider, clickable, urlresolver, url, cacheresolvedurl,
        includeambientvaluesinurl, protocol, hostName, canonicalkey, canonicalurl,
        canonicalurlprotocol, canonicalurlhostname, metarobotsvalueid, route,
        inheritedrouteparameters, preservedrouteparameters, area, controller, action, provider,
        sitemapfile, lastmodifieddate, changefrequencyid, updatepriorityid, CreatedAt, UpdatedAt)
    VALUES (
        `key`, pOrder, pHttpmethod, pResourcekey, pTitle, pDescription, pTargetframe, pImageurl,
        pImageurlprotocol, pImageurlhostname, pRoles, pVisibility, pVisibilityprovider,
        pDynamicnodeprovider, pClickable, pUrlresolver, pUrl, pCacheresolvedurl,
        pIncludeambientvaluesinurl, pProtocol, pHostName, pCanonicalkey, pCanonicalurl,
        pCanonicalurlprotocol, pCanonicalurlhostname, pMetarobotsvalueid, pRoute,
        pInheritedrouteparameters, pPreservedrouteparameters, pArea, pController, pAction,
        pProvider, pSitemapfile, pLastmodifieddate, pChangefrequencyid, pUpdatepriorityid,
        pCreatedAt, pUpdatedAt);
END //

CREATE OR REPLACE PROCEDURE spcore_SiteMapNode_UpdateOne(
    IN pKey VARCHAR(128), IN pOrder INT, IN pHttpmethod VARCHAR(50), IN pResourcekey VARCHAR(256),
    IN pTitle VARCHAR(256), IN pDescription VARCHAR(1024), IN pTargetframe VARCHAR(50),
    IN pImageurl VARCHAR(1024), IN pImageurlprotocol VARCHAR(50), IN pImageurlhostname VARCHAR(256),
    IN pRoles VARCHAR(1024), IN pVisibility VARCHAR(256), IN pVisibilityprovider VARCHAR(256),
    IN pDynamicnodeprovider VARCHAR(256), IN pClickable TINYINT(1), IN pUrlresolver VARCHAR(256),
    IN pUrl VARCHAR(1024), IN pCacheresolvedurl TINYINT(1),
    IN pIncludeambientvaluesinurl TINYINT(1), IN pProtocol VARCHAR(50), IN pHostName VARCHAR(256),
    IN pCanonicalkey VARCHAR(128), IN pCanonicalurl VARCHAR(1024),
    IN pCanonicalurlprotocol VARCHAR(50), IN pCanonicalurlhostname VARCHAR(256),
    IN pMetarobotsvalueid INT, IN pRoute VARCHAR(256), IN pInheritedrouteparameters VARCHAR(1024),
    IN pPreservedrouteparameters VARCHAR(1024), IN pArea VARCHAR(128), IN pController VARCHAR(128),
    IN pAction VARCHAR(128), IN pProvider VARCHAR(256), IN pSitemapfile VARCHAR(256),
    IN pLastmodifieddate DATETIME, IN pChangefrequencyid INT, IN pUpdatepriorityid INT,
    IN pCreatedAt DATETIME, IN pUpdatedAt DATETIME)
BEGIN
    UPDATE core_sitemapnode n SET
        n.`order` = pOrder, n.httpmethod = pHttpmethod, n.resourcekey = pResourcekey,
        n.title = pTitle, n.description = pDescription, n.targetframe = pTargetframe,
        n.imageurl = pImageurl, n.imageurlprotocol = pImageurlprotocol,
        n.imageurlhostname = pImageurlhostname, n.roles = pRoles, n.visibility = pVisibility,
        n.visibilityprovider = pVisibilityprovider, n.dynamicnodeprovider = pDynamicnodeprovider,
        n.clickable = pClickable, n.urlresolver = pUrlresolver, n.url = pUrl,
        n.cacheresolvedurl = pCacheresolvedurl,
        n.includeambientvaluesinurl = pIncludeambientvaluesinurl, n.protocol = pProtocol,
        n.hostName = pHostName, n.canonicalkey = pCanonicalkey, n.canonicalurl = pCanonicalurl,
        n.canonicalurlprotocol = pCanonicalurlprotocol,
        n.canonicalurlhostname = pCanonicalurlhostname, n.metarobotsvalueid = pMetarobotsvalueid,
        n.route = pRoute, n.inheritedrouteparameters = pInheritedrouteparameters,
        n.preservedrouteparameters = pPreservedrouteparameters, n.area = pArea,
        n.controller = pController, n.action = pAction, n.provider = pProvider,
        n.sitemapfile = pSitemapfile, n.lastmodifieddate = pLastmodifieddate,
        n.changefrequencyid = pChangefrequencyid, n.updatepriorityid = pUpdatepriorityid,
        n.CreatedAt = pCreatedAt, n.UpdatedAt = pUpdatedAt
    WHERE n.`key` = pKey;
END //

CREATE OR REPLACE PROCEDURE spcore_SiteMapNode_DeleteOne(IN pChildNodeId VARCHAR(128))
BEGIN
    DELETE FROM core_sitemapnode WHERE `key` = pChildNodeId;
END //

CREATE OR REPLACE PROCEDURE spcore_SiteMapNodeRelacion_InsertOne(IN pKeyParent VARCHAR(128),
    IN pKeyChildren VARCHAR(128), IN pCreatedAt DATETIME, IN pUpdatedAt DATETIME)
BEGIN
    INSERT INTO core_sitemapnode_relation (ParentNodeId, ChildNodeId, CreatedAt, UpdatedAt)
    VALUES (pKeyParent, pKeyChildren, pCreatedAt, pUpdatedAt);
END //

-- The relation in which the node is the child.
CREATE OR REPLACE PROCEDURE spcore_SiteMapNodeRelacion_DeleteOne(IN pChildNodeId VARCHAR(128))
BEGIN
    DELETE FROM core_sitemapnode_relation WHERE ChildNodeId = pChildNodeId;
END //

-- The node's parent: one row (ParentNodeId, ChildNodeId) for a child, none for a node without parent.
CREATE OR REPLACE PROCEDURE spcore_SiteMapNodeRelation_IsNodeParent(IN pChildNodeId VARCHAR(128))
BEGIN
    SELECT r.ParentNodeId, r.ChildNodeId FROM core_sitemapnode_relation r
    WHERE r.ChildNodeId = pChildNodeId;
END //

-- Titles of the children of the node(s) whose area (the site), controller and action are sent.
CREATE OR REPLACE PROCEDURE spcore_SiteMapSubNode_SelectTitle(IN pSite VARCHAR(128),
    IN pController VARCHAR(128), IN pAction VARCHAR(128))
BEGIN
    SELECT c.title
    FROM core_sitemapnode p
    JOIN core_sitemapnode_relation r ON r.ParentNodeId = p.`key`
    JOIN core_sitemapnode c ON c.`key` = r.ChildNodeId
    WHERE p.area <=> pSite AND p.controller = pController AND p.action = pAction
    ORDER BY c.`order`, c.`key`;
END //

DELIMITER ;
