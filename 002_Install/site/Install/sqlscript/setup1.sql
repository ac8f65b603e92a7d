-- Mimero Blog: the tables the Blog reads and writes.
CREATE TABLE [Mimero_Member] (
    [MemberID] int IDENTITY(1,1) PRIMARY KEY,
    [IsSystem] int NOT NULL DEFAULT 0,
    [Email] nvarchar(64) NOT NULL,
    [Password] nvarchar(64) NOT NULL,
    [LoginIP] nvarchar(64) DEFAULT '',
    [LoginTime] datetime
);
CREATE TABLE [Mimero_MFail] (
    [FailID] int IDENTITY(1,1) PRIMARY KEY,
    [Email] nvarchar(64) NOT NULL,
    [LoginIP] nvarchar(64) DEFAULT '',
    [LoginTime] datetime,
    [FailNum] int NOT NULL DEFAULT 0
);
CREATE TABLE [Mimero_MOnline] (
    [OnlineID] int IDENTITY(1,1) PRIMARY KEY,
    [Email] nvarchar(64) NOT NULL,
    [OSessionID] nvarchar(64) DEFAULT '',
    [LoginIP] nvarchar(64) DEFAULT '',
    [LoginTime] datetime,
    [UpdateTime] datetime
);
CREATE TABLE [Mimero_Category] (
    [CategoryID] int IDENTITY(1,1) PRIMARY KEY,
    [MemberID] int NOT NULL DEFAULT 0,
    [OrderID] int NOT NULL DEFAULT 0,
    [CategoryName] nvarchar(100) NOT NULL,
    [CategoryDir] nvarchar(100) NOT NULL,
    [VisitURL] nvarchar(255) DEFAULT ''
);
CREATE TABLE [Mimero_Diary] (
    [DiaryID] int IDENTITY(1,1) PRIMARY KEY,
    [MemberID] int NOT NULL DEFAULT 0,
    [CategoryID] int NOT NULL DEFAULT 0,
    [Title] nvarchar(255) NOT NULL,
    [DiaryPic] nvarchar(255) DEFAULT '',
    [Intro] ntext DEFAULT '',
    [Content] ntext DEFAULT '',
    [KeyTag] nvarchar(255) DEFAULT '',
    [IsTop] int NOT NULL DEFAULT 0,
    [CommentNum] int NOT NULL DEFAULT 0,
    [ViewNum] int NOT NULL DEFAULT 0,
    [AddTime] datetime,
    [VisitURL] nvarchar(255) DEFAULT ''
);
CREATE TABLE [Mimero_Comment] (
    [CommentID] int IDENTITY(1,1) PRIMARY KEY,
    [DiaryID] int NOT NULL DEFAULT 0,
    [Email] nvarchar(64) DEFAULT '',
    [Nickname] nvarchar(64) DEFAULT '',
    [Content] ntext DEFAULT '',
    [IsElite] int NOT NULL DEFAULT 0,
    [AddTime] datetime
);
CREATE TABLE [Mimero_Page] (
    [PageID] int IDENTITY(1,1) PRIMARY KEY,
    [Title] nvarchar(255) NOT NULL,
    [Content] ntext DEFAULT '',
    [HtmlDir] nvarchar(255) NOT NULL,
    [HtmlFile] nvarchar(100) NOT NULL,
    [AddTime] datetime,
    [VisitURL] nvarchar(255) DEFAULT ''
);
CREATE TABLE [Mimero_Database] (
    [DbID] int IDENTITY(1,1) PRIMARY KEY,
    [DbName] nvarchar(100) NOT NULL,
    [DbPath] nvarchar(255) NOT NULL,
    [AddTime] datetime
);
