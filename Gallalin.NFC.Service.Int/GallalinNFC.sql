-- Schema of the database GallalinNFC (run it in that database). The service writes flow records
-- into NFRecords; the report site reads them through the two views.
--
-- NFRecords: one row per flow record the service kept (RecordPrototype in src/DFNFCworkerC.CachedRecords.cs,
-- less LocalDT, Header_GMTime, Served, SrcNetwork, DstNetwork, which stay in memory). The service
-- bulk-copies them with its columns mapped by name.
CREATE TABLE dbo.NFRecords (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    LogDate datetime NULL,              -- when the collector logged the record (RecordPrototype.LogDate)
    ReceiverGUID uniqueidentifier NULL, -- the receiver (nfl@id) that took it (RcvrGUID)
    DeviceIP nvarchar(64) NULL,         -- exporter address (Header_SenderAddr)
    DeviceID nvarchar(64) NULL,         -- the exporter's engine/source ID (Header_SrcID)
    DeviceDate datetime NULL,           -- the exporter's clock (DeviceDate)
    UnixSeconds int NULL,               -- Header_unix_secs
    IfDesc nvarchar(128) NULL,
    IfName nvarchar(128) NULL,
    SamplerName nvarchar(128) NULL,
    IfIn int NULL,                      -- input ifIndex (snmpIN)
    IfOut int NULL,                     -- output ifIndex (snmpOUT)
    v4srcIP nvarchar(64) NULL,
    v4srcPort int NULL,
    v4srcMskBits int NULL,
    v4dstIP nvarchar(64) NULL,
    v4dstPort int NULL,
    v4dstMskBits int NULL,
    v4NextHopIP nvarchar(64) NULL,
    Protocol tinyint NULL,
    IcmpType smallint NULL,
    Direction tinyint NULL,             -- 0 ingress, 1 egress
    TcpFlags tinyint NULL,
    FwdStatus tinyint NULL,
    SrcAs int NULL,
    SrcTos int NULL,
    DstAs int NULL,
    DstTos int NULL,
    FirstSwitched bigint NULL,
    LastSwitched bigint NULL,
    Flows bigint NULL,
    InBytes bigint NULL,
    InPackets bigint NULL,
    OutBytes bigint NULL,
    OutPackets bigint NULL,
    Application nvarchar(128) NULL,
    RecordsAggregated int NULL
)
GO
-- Reports select by date range; cleanup deletes by LogDate.
CREATE INDEX IX_NFRecords_LogDate ON dbo.NFRecords (LogDate)
GO
-- One row per minute (LogDate and DeviceDate cut to the minute), exporter, interface pair, direction,
-- source and destination network, next hop, protocol and application: the bytes and packets summed
-- and the number of records (CountBig).
CREATE VIEW dbo.vNFRecordsCache
AS
SELECT DATEADD(minute, DATEDIFF(minute, 0, LogDate), 0) AS LogDate,
       DATEADD(minute, DATEDIFF(minute, 0, DeviceDate), 0) AS DeviceDate,
       DeviceIP, DeviceID, IfIn AS IFIN, IfOut AS IFOUT, Direction,
       v4srcIP, v4srcMskBits, v4dstIP, v4dstMskBits, v4NextHopIP, Protocol, Application,
       SUM(InBytes) AS InBytes, SUM(InPackets) AS InPackets, COUNT_BIG(*) AS CountBig
FROM dbo.NFRecords
GROUP BY DATEADD(minute, DATEDIFF(minute, 0, LogDate), 0), DATEADD(minute, DATEDIFF(minute, 0, DeviceDate), 0),
       DeviceIP, DeviceID, IfIn, IfOut, Direction,
       v4srcIP, v4srcMskBits, v4dstIP, v4dstMskBits, v4NextHopIP, Protocol, Application
GO
-- The same per exporter and interface pair only (devices): one row per minute, exporter,
-- interface pair and direction.
CREATE VIEW dbo.vNFRecordsCache_DVCS
AS
SELECT DATEADD(minute, DATEDIFF(minute, 0, LogDate), 0) AS LogDate,
       DATEADD(minute, DATEDIFF(minute, 0, DeviceDate), 0) AS DeviceDate,
       DeviceIP, DeviceID, IfIn AS IFIN, IfOut AS IFOUT, Direction,
       SUM(InBytes) AS InBytes, SUM(InPackets) AS InPackets, COUNT_BIG(*) AS CountBig
FROM dbo.NFRecords
GROUP BY DATEADD(minute, DATEDIFF(minute, 0, LogDate), 0), DATEADD(minute, DATEDIFF(minute, 0, DeviceDate), 0),
       DeviceIP, DeviceID, IfIn, IfOut, Direction
GO
