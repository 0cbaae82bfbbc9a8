-- The question-bank schema. DBUpdater runs it batch by batch, split at lines that hold only GO.
-- Every table is made only when it is missing, so the script can run again on a database that
-- has it; each procedure is dropped and made anew.

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'SystemConfig' AND xtype = 'U')
CREATE TABLE SystemConfig (
    ItemName nvarchar(50) NOT NULL PRIMARY KEY,
    [Value] nvarchar(255) NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'SUBJECT' AND xtype = 'U')
CREATE TABLE SUBJECT (
    SUBJECTID int IDENTITY(1,1) PRIMARY KEY,
    [NAME] nvarchar(100) NOT NULL,
    [DESCRIPTION] nvarchar(500) NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate(),
    Created datetime NULL,
    CreateID int NULL
)
GO

IF NOT EXISTS (SELECT * FROM SUBJECT WHERE SUBJECTID = -1)
BEGIN
    SET IDENTITY_INSERT SUBJECT ON
    INSERT INTO SUBJECT (SUBJECTID, [NAME], [DESCRIPTION]) VALUES (-1, N'All subjects', N'Values that hold for every subject')
    SET IDENTITY_INSERT SUBJECT OFF
END
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'COURSE' AND xtype = 'U')
CREATE TABLE COURSE (
    COURSEID int IDENTITY(1,1) PRIMARY KEY,
    [NAME] nvarchar(100) NOT NULL,
    [DESCRIPTION] nvarchar(500) NULL,
    KEYSUBJECTID int NULL,
    SUBJECTSENSITIVE int NOT NULL DEFAULT 0,
    MULTISUBJECT int NOT NULL DEFAULT 0,
    CONTENTHIERARCHY ntext NULL,
    CourseCode nvarchar(100) NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate(),
    Created datetime NULL,
    CreateID int NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CONTENT' AND xtype = 'U')
CREATE TABLE CONTENT (
    CONTENTID int IDENTITY(1,1) PRIMARY KEY,
    COURSEID int NOT NULL,
    [NAME] nvarchar(200) NOT NULL,
    [DESCRIPTION] nvarchar(500) NULL,
    PARENTCONTENTID int NULL,
    [LEVEL] int NOT NULL DEFAULT 0,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'COURSESSUBJECTS' AND xtype = 'U')
CREATE TABLE COURSESSUBJECTS (
    COURSEID int NOT NULL,
    SUBJECTID int NOT NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CoursesGroups' AND xtype = 'U')
CREATE TABLE CoursesGroups (
    CourseID int NOT NULL,
    GroupID int NOT NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CoursesUsers' AND xtype = 'U')
CREATE TABLE CoursesUsers (
    CourseID int NOT NULL,
    UserID int NOT NULL,
    [Role] int NOT NULL DEFAULT 0
)
GO

-- Course rights of older databases; DBUpdater copies them into CoursesUsers.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CoursePermission' AND xtype = 'U')
CREATE TABLE CoursePermission (
    CourseID int NOT NULL,
    UserID int NOT NULL,
    [Role] int NOT NULL DEFAULT 0
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'SYLLABUS' AND xtype = 'U')
CREATE TABLE SYLLABUS (
    CONTENTID int NOT NULL,
    SUBJECTID int NOT NULL,
    DEFAULTWEIGHT float NULL,
    REQUIREMENT float NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'FEATUREFORMAT' AND xtype = 'U')
CREATE TABLE FEATUREFORMAT (
    FEATUREFORMATID int IDENTITY(1,1) PRIMARY KEY,
    [FORMAT] ntext NOT NULL,
    [NAME] nvarchar(100) NULL,
    [DESCRIPTION] nvarchar(500) NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'FEATURE' AND xtype = 'U')
CREATE TABLE FEATURE (
    FEATUREID int IDENTITY(1,1) PRIMARY KEY,
    FEATUREFORMATID int NULL,
    FEATURENUMBER int NOT NULL DEFAULT 0,
    [TYPE] int NOT NULL DEFAULT 0,
    SUBJECTSENSITIVE int NOT NULL DEFAULT 0,
    MINIMUM float NULL,
    MAXIMUM float NULL,
    VALUEINCREMENT float NULL,
    DEFAULTVALUE float NULL,
    [SYSTEM] int NOT NULL DEFAULT 0,
    SIGNIFICANCE float NULL,
    EXTPROPERTIESMETA ntext NULL,
    [NAME] nvarchar(100) NULL,
    [DESCRIPTION] nvarchar(500) NULL,
    SCRIPTS ntext NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate(),
    Created datetime NULL,
    CreateID int NULL,
    FeatureCode nvarchar(50) NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'FEATUREPARTITION' AND xtype = 'U')
CREATE TABLE FEATUREPARTITION (
    FEATUREPARTITIONID int IDENTITY(1,1) PRIMARY KEY,
    FEATUREID int NOT NULL,
    FEATUREPARTITIONNUMBER int NOT NULL DEFAULT 0,
    MINIMUM float NULL,
    MAXIMUM float NULL,
    EXTPROPERTIES ntext NULL,
    [NAME] nvarchar(100) NULL,
    [DESCRIPTION] nvarchar(500) NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate(),
    Created datetime NULL,
    CreateID int NULL,
    FeaturePartitionCode nvarchar(50) NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'COURSESFEATUREPARTITIONS' AND xtype = 'U')
CREATE TABLE COURSESFEATUREPARTITIONS (
    COURSEID int NOT NULL,
    FEATUREPARTITIONID int NOT NULL,
    DEFAULTWEIGHT float NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PROBLEMGROUP' AND xtype = 'U')
CREATE TABLE PROBLEMGROUP (
    PROBLEMGROUPID int IDENTITY(1,1) PRIMARY KEY,
    PREAMBLE ntext NULL,
    PROBLEMHIERARCHY ntext NULL,
    SCRIPTS ntext NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PROBLEM' AND xtype = 'U')
CREATE TABLE PROBLEM (
    PROBLEMID int IDENTITY(1,1) PRIMARY KEY,
    PROBLEMGROUPID int NULL,
    DETAILS ntext NULL,
    SCRIPTS ntext NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate(),
    ProblemCode nvarchar(50) NULL,
    Created datetime NULL,
    CreateID int NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PROBLEMSCONTENTS' AND xtype = 'U')
CREATE TABLE PROBLEMSCONTENTS (
    PROBLEMID int NOT NULL,
    CONTENTID int NOT NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PROBLEMSFEATURES' AND xtype = 'U')
CREATE TABLE PROBLEMSFEATURES (
    PROBLEMID int NOT NULL,
    FEATUREID int NOT NULL,
    SUBJECTID int NOT NULL DEFAULT -1,
    [VALUE] float NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PAPERDESIGN' AND xtype = 'U')
CREATE TABLE PAPERDESIGN (
    PAPERDESIGNID int IDENTITY(1,1) PRIMARY KEY,
    SUBJECTID int NULL,
    PAPERTYPE int NULL,
    [WEIGHT] float NULL,
    SCORE float NULL,
    TIMEALLOCATED int NULL,
    PASSINGSCORE float NULL,
    LOCKPROBLEMSTODATE datetime NULL,
    CONTENTSUSED ntext NULL,
    RULESUSED ntext NULL,
    [NAME] nvarchar(200) NULL,
    [DESCRIPTION] nvarchar(500) NULL,
    DATEPUBLISH datetime NULL,
    TEMPLATE bit NOT NULL DEFAULT 0,
    TEMPLATEDESCRIPTION ntext NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PAPER' AND xtype = 'U')
CREATE TABLE PAPER (
    PAPERID int IDENTITY(1,1) PRIMARY KEY,
    PAPERDESIGNID int NULL,
    PROBLEMS ntext NULL,
    DATEUSED datetime NULL,
    DATESTARTED datetime NULL,
    DATEENDED datetime NULL,
    RANDOMTEST bit NULL,
    [NAME] nvarchar(200) NULL,
    [DESCRIPTION] nvarchar(500) NULL,
    PWD nvarchar(50) NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate(),
    MultiTeacher bit NULL,
    FixedTime bit NULL,
    TeacherUserID int NULL,
    GradeType int NULL,
    AnswerType int NULL,
    AutoChange bit NULL,
    Created datetime NULL,
    CreateID int NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PaperPrintSetting' AND xtype = 'U')
CREATE TABLE PaperPrintSetting (
    PaperID int NOT NULL,
    Settings ntext NULL,
    IsTemplate bit NOT NULL DEFAULT 0,
    TemplateName nvarchar(100) NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PaperTeacher' AND xtype = 'U')
CREATE TABLE PaperTeacher (
    PaperID int NOT NULL,
    TeacherUserID int NOT NULL,
    ScoreRule ntext NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PaperTeacherProblem' AND xtype = 'U')
CREATE TABLE PaperTeacherProblem (
    PaperID int NOT NULL,
    TeacherUserID int NOT NULL,
    ProblemID int NOT NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PaperTeacherStudent' AND xtype = 'U')
CREATE TABLE PaperTeacherStudent (
    PaperID int NOT NULL,
    TeacherUserID int NOT NULL,
    StudentUserID int NOT NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'TestArrange' AND xtype = 'U')
CREATE TABLE TestArrange (
    TestArrangeID int IDENTITY(1,1) PRIMARY KEY,
    PaperID int NOT NULL,
    AdminUserID int NULL,
    TestArrangeName nvarchar(200) NULL,
    TestBeginTime datetime NULL,
    TestEndTime datetime NULL,
    IsFreeTimeStart int NOT NULL DEFAULT 0
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'TestSetting' AND xtype = 'U')
CREATE TABLE TestSetting (
    PaperID int NOT NULL,
    Status int NOT NULL DEFAULT 0,
    IsInRandomGroup bit NOT NULL DEFAULT 0,
    Settings ntext NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'TestStudent' AND xtype = 'U')
CREATE TABLE TestStudent (
    TestArrangeID int NULL,
    StudentUserID int NOT NULL,
    PaperID int NOT NULL,
    Position nvarchar(50) NULL,
    CommitStatus int NOT NULL DEFAULT 0,
    CommitDate datetime NULL,
    LoginDate datetime NULL,
    LoginTimes int NOT NULL DEFAULT 0,
    CurPosition nvarchar(50) NULL,
    FinishedProblems int NOT NULL DEFAULT 0
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ANSWERSHEET' AND xtype = 'U')
CREATE TABLE ANSWERSHEET (
    STUDENTID nvarchar(50) NOT NULL,
    PAPERID int NOT NULL,
    STUDENTNAME nvarchar(100) NULL,
    DATESUBMITTED datetime NULL,
    RESULTS ntext NULL,
    VALID bit NOT NULL DEFAULT 1,
    SCORE float NULL,
    SCORED bit NOT NULL DEFAULT 0,
    PASSED bit NOT NULL DEFAULT 0,
    NOTES ntext NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'Practice' AND xtype = 'U')
CREATE TABLE Practice (
    PracticeID int IDENTITY(1,1) PRIMARY KEY,
    UserID int NOT NULL,
    ContentID int NULL,
    PracticeTitle nvarchar(200) NULL,
    StartTime datetime NOT NULL DEFAULT getdate(),
    EndTime datetime NULL,
    During int NOT NULL DEFAULT 0,
    Finished int NOT NULL DEFAULT 0,
    PracticeType int NOT NULL DEFAULT 0,
    TotalCount int NOT NULL DEFAULT 0,
    ObjectiveCount int NOT NULL DEFAULT 0,
    ObjectiveRightCount int NOT NULL DEFAULT 0
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PracticeResult' AND xtype = 'U')
CREATE TABLE PracticeResult (
    PracticeID int NOT NULL,
    ProblemID int NOT NULL,
    Result ntext NULL,
    Scored bit NOT NULL DEFAULT 0,
    Score float NULL,
    [Right] bit NOT NULL DEFAULT 0,
    TimeSpend int NOT NULL DEFAULT 0
)
GO

-- PWD and Role are kept from older databases: DBUpdater reads them once to move users to the
-- Password column and to USERROLE.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'USERINFO' AND xtype = 'U')
CREATE TABLE USERINFO (
    USERID int IDENTITY(1,1) PRIMARY KEY,
    [NAME] nvarchar(100) NOT NULL,
    UserCode nvarchar(100) NULL,
    [Password] nvarchar(100) NULL,
    PWD nvarchar(100) NULL,
    CHINESENAME nvarchar(100) NULL,
    DefaultSubjectID int NULL,
    COURSEID int NULL,
    [Role] int NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate(),
    Created datetime NULL,
    CreateID int NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'GROUPINFO' AND xtype = 'U')
CREATE TABLE GROUPINFO (
    GROUPID int IDENTITY(1,1) PRIMARY KEY,
    [NAME] nvarchar(100) NOT NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'GROUPUSER' AND xtype = 'U')
CREATE TABLE GROUPUSER (
    GROUPID int NOT NULL,
    USERID int NOT NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'GROUPROLE' AND xtype = 'U')
CREATE TABLE GROUPROLE (
    GROUPID int NOT NULL,
    ROLEID int NOT NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ROLEADMIN' AND xtype = 'U')
CREATE TABLE ROLEADMIN (
    ROLEID int NOT NULL PRIMARY KEY,
    RoleName nvarchar(100) NOT NULL,
    Permission int NOT NULL DEFAULT 0,
    [Description] nvarchar(500) NULL,
    Created datetime NULL,
    CreateID int NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'USERROLE' AND xtype = 'U')
CREATE TABLE USERROLE (
    USERID int NOT NULL,
    ROLEID int NOT NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'RolesRights' AND xtype = 'U')
CREATE TABLE RolesRights (
    RoleID int NOT NULL,
    RightID int NOT NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'UsersRights' AND xtype = 'U')
CREATE TABLE UsersRights (
    UserID int NOT NULL,
    RightID int NOT NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'USERLOG' AND xtype = 'U')
CREATE TABLE USERLOG (
    LogID int IDENTITY(1,1) PRIMARY KEY,
    USERID int NOT NULL,
    ACTIONTIME datetime NOT NULL DEFAULT getdate(),
    IP nvarchar(50) NULL,
    [ACTION] nvarchar(200) NULL,
    [Description] ntext NULL,
    [Parameters] ntext NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'USERFAVORITETYPE' AND xtype = 'U')
CREATE TABLE USERFAVORITETYPE (
    FavoriteID int IDENTITY(1,1) PRIMARY KEY,
    UserID int NOT NULL,
    [Name] nvarchar(100) NULL,
    Color nvarchar(50) NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'USERPROBLEM' AND xtype = 'U')
CREATE TABLE USERPROBLEM (
    UserID int NOT NULL,
    ProblemID int NOT NULL,
    FavoriteID int NULL,
    Point int NULL,
    [Description] ntext NULL,
    LastUpdated datetime NOT NULL DEFAULT getdate()
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'UserTextSettings' AND xtype = 'U')
CREATE TABLE UserTextSettings (
    SettingID int IDENTITY(1,1) PRIMARY KEY,
    UserID int NOT NULL,
    [Name] nvarchar(100) NULL,
    Settings ntext NULL
)
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_subject' AND xtype = 'P')
    DROP PROCEDURE sp_drop_subject
GO
-- A subject and what names it: its syllabus weights, course links and problem feature values.
CREATE PROCEDURE sp_drop_subject
    @subjectid int
AS
    DELETE FROM SYLLABUS WHERE SUBJECTID = @subjectid
    DELETE FROM COURSESSUBJECTS WHERE SUBJECTID = @subjectid
    DELETE FROM PROBLEMSFEATURES WHERE SUBJECTID = @subjectid
    DELETE FROM SUBJECT WHERE SUBJECTID = @subjectid
GO
