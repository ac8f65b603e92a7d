-- Mimero CMS: the tables the CMS reads and writes, its first system account
-- (admin@example.com, password 123456, hashed as FFunction.MD5 does), a first article column and the notice label.
CREATE TABLE [Mimero_Admin] (
    [AdminID] int IDENTITY(1,1) PRIMARY KEY,
    [IsSystem] int NOT NULL DEFAULT 0,
    [Email] nvarchar(64) NOT NULL,
    [Password] nvarchar(64) NOT NULL,
    [LoginIP] nvarchar(64) DEFAULT '',
    [LoginTime] datetime
);
CREATE TABLE [Mimero_Fail] (
    [FailID] int IDENTITY(1,1) PRIMARY KEY,
    [Email] nvarchar(64) NOT NULL,
    [LoginIP] nvarchar(64) DEFAULT '',
    [LoginTime] datetime,
    [FailNum] int NOT NULL DEFAULT 0
);
CREATE TABLE [Mimero_Online] (
    [OnlineID] int IDENTITY(1,1) PRIMARY KEY,
    [Email] nvarchar(64) NOT NULL,
    [OSessionID] nvarchar(64) DEFAULT '',
    [LoginIP] nvarchar(64) DEFAULT '',
    [LoginTime] datetime,
    [UpdateTime] datetime
);
CREATE TABLE [Mimero_Column] (
    [ColumnID] int IDENTITY(1,1) PRIMARY KEY,
    [ParentID] int NOT NULL DEFAULT 0,
    [Depth] int NOT NULL DEFAULT 0,
    [OrderID] int NOT NULL DEFAULT 0,
    [ColumnType] int NOT NULL DEFAULT 2,
    [ColumnName] nvarchar(100) NOT NULL,
    [ColumnDir] nvarchar(100) NOT NULL,
    [ColumnTemplate] nvarchar(255) DEFAULT '',
    [InfoTemplate] nvarchar(255) DEFAULT '',
    [Keywords] nvarchar(255) DEFAULT '',
    [Description] nvarchar(500) DEFAULT '',
    [VisitURL] nvarchar(255) DEFAULT ''
);
CREATE TABLE [Mimero_Info] (
    [InfoID] int IDENTITY(1,1) PRIMARY KEY,
    [ColumnID] int NOT NULL DEFAULT 0,
    [IsAudit] int NOT NULL DEFAULT 1,
    [Title] nvarchar(255) NOT NULL,
    [InfoPic] nvarchar(255) DEFAULT '',
    [Intro] ntext DEFAULT '',
    [Content] ntext DEFAULT '',
    [Author] nvarchar(100) DEFAULT '',
    [CopyFrom] nvarchar(100) DEFAULT '',
    [IsElite] int NOT NULL DEFAULT 0,
    [TotalPoint] int NOT NULL DEFAULT 0,
    [PubTime] datetime,
    [AddTime] datetime,
    [Keywords] nvarchar(255) DEFAULT '',
    [Description] nvarchar(500) DEFAULT '',
    [VisitURL] nvarchar(255) DEFAULT ''
);
CREATE TABLE [Mimero_Label] (
    [LabelID] int IDENTITY(1,1) PRIMARY KEY,
    [LabelName] nvarchar(100) NOT NULL,
    [LabelContent] ntext DEFAULT ''
);
CREATE TABLE [Mimero_Database] (
    [DbID] int IDENTITY(1,1) PRIMARY KEY,
    [DbName] nvarchar(100) NOT NULL,
    [DbPath] nvarchar(255) NOT NULL,
    [AddTime] datetime
);
INSERT INTO [Mimero_Admin]([IsSystem],[Email],[Password],[LoginIP],[LoginTime]) VALUES(1,'admin@example.com','F1F5O9X2BZD65UF3T7OEN5D6A7F8B9087A81D4DCA06C4910','','2026/01/01 00:00:00');
INSERT INTO [Mimero_Column]([ParentID],[Depth],[OrderID],[ColumnType],[ColumnName],[ColumnDir],[ColumnTemplate],[InfoTemplate],[Keywords],[Description],[VisitURL]) VALUES(0,0,1,2,'新闻中心','news','/Template/list.html','/Template/info.html','新闻','网站新闻','/news/index.html');
INSERT INTO [Mimero_Label]([LabelName],[LabelContent]) VALUES('notice','欢迎访问本站。');
