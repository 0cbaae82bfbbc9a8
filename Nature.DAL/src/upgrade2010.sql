-- The question-bank schema. DBUpdater runs it batch by batch, split at lines that hold only GO.
-- Every table is made only when it is missing, so the script can run again on a database that
-- has it; each procedure is dropped and made anew. Tables that services read with select * by
-- position (USERINFO, PAPER, TestArrange, TestSetting, TestStudent, the PaperTeacher tables) keep
-- their columns in that order.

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
    KEYSUBJECTID int NOT NULL DEFAULT 0,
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
    DEFAULTWEIGHT float NOT NULL DEFAULT 0,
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
    FEATUREFORMATID int NOT NULL DEFAULT 0,
    FEATURENUMBER int NOT NULL DEFAULT 0,
    [TYPE] int NOT NULL DEFAULT 0,
    SUBJECTSENSITIVE int NOT NULL DEFAULT 0,
    MINIMUM float NOT NULL DEFAULT 0,
    MAXIMUM float NOT NULL DEFAULT 0,
    VALUEINCREMENT float NOT NULL DEFAULT 0,
    DEFAULTVALUE float NOT NULL DEFAULT 0,
    [SYSTEM] int NOT NULL DEFAULT 0,
    SIGNIFICANCE float NOT NULL DEFAULT 0,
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

-- The system features the services name by id: 1 the problem type (a list: each partition is a
-- type, found by its MINIMUM), 2 the mark, 3 the difficulty and 4 the division of a problem.
SET IDENTITY_INSERT FEATURE ON
IF NOT EXISTS (SELECT * FROM FEATURE WHERE FEATUREID = 1)
    INSERT INTO FEATURE (FEATUREID, [TYPE], [SYSTEM], [NAME]) VALUES (1, 0, 1, N'Problem type')
IF NOT EXISTS (SELECT * FROM FEATURE WHERE FEATUREID = 2)
    INSERT INTO FEATURE (FEATUREID, [TYPE], [SYSTEM], [NAME], MAXIMUM) VALUES (2, 1, 1, N'Mark', 100)
IF NOT EXISTS (SELECT * FROM FEATURE WHERE FEATUREID = 3)
    INSERT INTO FEATURE (FEATUREID, [TYPE], [SYSTEM], [NAME], MAXIMUM) VALUES (3, 1, 1, N'Difficulty', 1)
IF NOT EXISTS (SELECT * FROM FEATURE WHERE FEATUREID = 4)
    INSERT INTO FEATURE (FEATUREID, [TYPE], [SYSTEM], [NAME], MINIMUM, MAXIMUM) VALUES (4, 1, 1, N'Division', -1, 1)
SET IDENTITY_INSERT FEATURE OFF
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'FEATUREPARTITION' AND xtype = 'U')
CREATE TABLE FEATUREPARTITION (
    FEATUREPARTITIONID int IDENTITY(1,1) PRIMARY KEY,
    FEATUREID int NOT NULL,
    FEATUREPARTITIONNUMBER int NOT NULL DEFAULT 0,
    MINIMUM float NOT NULL DEFAULT 0,
    MAXIMUM float NOT NULL DEFAULT 0,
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
    DEFAULTWEIGHT float NOT NULL DEFAULT 0,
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
    PROBLEMS ntext NULL,
    DATEUSED datetime NULL,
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
    PAPERDESIGNID int NULL,
    DATESTARTED datetime NULL,
    DATEENDED datetime NULL,
    RANDOMTEST bit NULL,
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
    BeginTestFlag bit NOT NULL DEFAULT 0,
    AlreadyTest bit NOT NULL DEFAULT 0,
    IsFreeTimeStart int NOT NULL DEFAULT 0,
    IsInRandomGroup int NOT NULL DEFAULT 0
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'TestSetting' AND xtype = 'U')
CREATE TABLE TestSetting (
    PaperID int NOT NULL,
    Status int NOT NULL DEFAULT 0,
    Settings ntext NULL,
    IsInRandomGroup bit NOT NULL DEFAULT 0
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'TestStudent' AND xtype = 'U')
CREATE TABLE TestStudent (
    TestArrangeID int NULL,
    StudentUserID int NOT NULL,
    PaperID int NOT NULL,
    Position nvarchar(50) NULL,
    CommitStatus int NULL,
    CommitDate datetime NULL,
    LoginDate datetime NULL,
    LoginTimes int NULL,
    CurPosition nvarchar(50) NULL,
    FinishedProblems int NULL
)
GO

IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ANSWERSHEET' AND xtype = 'U')
CREATE TABLE ANSWERSHEET (
    ANSWERSHEETID int IDENTITY(1,1) PRIMARY KEY,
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
    COURSEID int NULL,
    [NAME] nvarchar(100) NOT NULL,
    PWD nvarchar(100) NULL,
    [Role] int NULL,
    CHINESENAME nvarchar(100) NULL,
    LASTUPDATED datetime NOT NULL DEFAULT getdate(),
    UserCode nvarchar(100) NULL,
    Created datetime NULL,
    CreateID int NULL,
    [Password] nvarchar(100) NULL,
    DefaultSubjectID int NULL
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

-- The roles the services name by id: 0 the administrators, -1 the ordinary users.
IF NOT EXISTS (SELECT * FROM ROLEADMIN WHERE ROLEID = 0)
    INSERT INTO ROLEADMIN (ROLEID, RoleName) VALUES (0, N'Administrator')
IF NOT EXISTS (SELECT * FROM ROLEADMIN WHERE ROLEID = -1)
    INSERT INTO ROLEADMIN (ROLEID, RoleName) VALUES (-1, N'User')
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

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_course' AND xtype = 'P')
    DROP PROCEDURE sp_drop_course
GO
-- A course with its contents and their problem links and syllabus weights, and its links to
-- subjects, feature partitions, groups and users.
CREATE PROCEDURE sp_drop_course
    @courseid int
AS
    DELETE FROM PROBLEMSCONTENTS WHERE CONTENTID IN (SELECT CONTENTID FROM CONTENT WHERE COURSEID = @courseid)
    DELETE FROM SYLLABUS WHERE CONTENTID IN (SELECT CONTENTID FROM CONTENT WHERE COURSEID = @courseid)
    DELETE FROM CONTENT WHERE COURSEID = @courseid
    DELETE FROM COURSESSUBJECTS WHERE COURSEID = @courseid
    DELETE FROM COURSESFEATUREPARTITIONS WHERE COURSEID = @courseid
    DELETE FROM CoursesGroups WHERE CourseID = @courseid
    DELETE FROM CoursesUsers WHERE CourseID = @courseid
    DELETE FROM COURSE WHERE COURSEID = @courseid
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_content' AND xtype = 'P')
    DROP PROCEDURE sp_drop_content
GO
-- A content with the contents under it, and their problem links and syllabus weights.
CREATE PROCEDURE sp_drop_content
    @contentid int
AS
    WITH tree (CONTENTID) AS (SELECT CONTENTID FROM CONTENT WHERE CONTENTID = @contentid
        UNION ALL SELECT c.CONTENTID FROM CONTENT c INNER JOIN tree t ON c.PARENTCONTENTID = t.CONTENTID)
    DELETE FROM PROBLEMSCONTENTS WHERE CONTENTID IN (SELECT CONTENTID FROM tree);
    WITH tree (CONTENTID) AS (SELECT CONTENTID FROM CONTENT WHERE CONTENTID = @contentid
        UNION ALL SELECT c.CONTENTID FROM CONTENT c INNER JOIN tree t ON c.PARENTCONTENTID = t.CONTENTID)
    DELETE FROM SYLLABUS WHERE CONTENTID IN (SELECT CONTENTID FROM tree);
    WITH tree (CONTENTID) AS (SELECT CONTENTID FROM CONTENT WHERE CONTENTID = @contentid
        UNION ALL SELECT c.CONTENTID FROM CONTENT c INNER JOIN tree t ON c.PARENTCONTENTID = t.CONTENTID)
    DELETE FROM CONTENT WHERE CONTENTID IN (SELECT CONTENTID FROM tree)
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_feature' AND xtype = 'P')
    DROP PROCEDURE sp_drop_feature
GO
-- A feature with its partitions, their course links, and the problems' values of it.
CREATE PROCEDURE sp_drop_feature
    @featureid int
AS
    DELETE FROM PROBLEMSFEATURES WHERE FEATUREID = @featureid
    DELETE FROM COURSESFEATUREPARTITIONS WHERE FEATUREPARTITIONID IN (SELECT FEATUREPARTITIONID FROM FEATUREPARTITION WHERE FEATUREID = @featureid)
    DELETE FROM FEATUREPARTITION WHERE FEATUREID = @featureid
    DELETE FROM FEATURE WHERE FEATUREID = @featureid
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_featurepartition' AND xtype = 'P')
    DROP PROCEDURE sp_drop_featurepartition
GO
-- A feature partition and its course links.
CREATE PROCEDURE sp_drop_featurepartition
    @featurepartitionid int
AS
    DELETE FROM COURSESFEATUREPARTITIONS WHERE FEATUREPARTITIONID = @featurepartitionid
    DELETE FROM FEATUREPARTITION WHERE FEATUREPARTITIONID = @featurepartitionid
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_course_featurepartition' AND xtype = 'P')
    DROP PROCEDURE sp_drop_course_featurepartition
GO
-- After a course loses a feature partition: the link goes, and so do the values of that feature
-- held by the course's problems that lie in the partition's range.
CREATE PROCEDURE sp_drop_course_featurepartition
    @courseid int,
    @featurepartitionid int
AS
    DELETE pf
    FROM PROBLEMSFEATURES pf INNER JOIN FEATUREPARTITION fp ON fp.FEATUREID = pf.FEATUREID
    WHERE fp.FEATUREPARTITIONID = @featurepartitionid AND pf.[VALUE] >= fp.MINIMUM AND pf.[VALUE] <= fp.MAXIMUM
        AND pf.PROBLEMID IN (SELECT pc.PROBLEMID FROM PROBLEMSCONTENTS pc INNER JOIN CONTENT c ON c.CONTENTID = pc.CONTENTID WHERE c.COURSEID = @courseid)
    DELETE FROM COURSESFEATUREPARTITIONS WHERE COURSEID = @courseid AND FEATUREPARTITIONID = @featurepartitionid
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_problem' AND xtype = 'P')
    DROP PROCEDURE sp_drop_problem
GO
-- A problem with its content links, feature values, users' notes and markers' assignments.
CREATE PROCEDURE sp_drop_problem
    @problemid int
AS
    DELETE FROM PROBLEMSCONTENTS WHERE PROBLEMID = @problemid
    DELETE FROM PROBLEMSFEATURES WHERE PROBLEMID = @problemid
    DELETE FROM USERPROBLEM WHERE ProblemID = @problemid
    DELETE FROM PaperTeacherProblem WHERE ProblemID = @problemid
    DELETE FROM PROBLEM WHERE PROBLEMID = @problemid
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_paper' AND xtype = 'P')
    DROP PROCEDURE sp_drop_paper
GO
-- A paper with its tests, students, settings, answer sheets and marking teachers.
CREATE PROCEDURE sp_drop_paper
    @paperid int
AS
    DELETE FROM TestStudent WHERE PaperID = @paperid
    DELETE FROM TestArrange WHERE PaperID = @paperid
    DELETE FROM TestSetting WHERE PaperID = @paperid
    DELETE FROM ANSWERSHEET WHERE PAPERID = @paperid
    DELETE FROM PaperPrintSetting WHERE PaperID = @paperid
    DELETE FROM PaperTeacherStudent WHERE PaperID = @paperid
    DELETE FROM PaperTeacherProblem WHERE PaperID = @paperid
    DELETE FROM PaperTeacher WHERE PaperID = @paperid
    DELETE FROM PAPER WHERE PAPERID = @paperid
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_role' AND xtype = 'P')
    DROP PROCEDURE sp_drop_role
GO
-- A role with its rights and its links to users and groups.
CREATE PROCEDURE sp_drop_role
    @roleid int
AS
    DELETE FROM RolesRights WHERE RoleID = @roleid
    DELETE FROM USERROLE WHERE ROLEID = @roleid
    DELETE FROM GROUPROLE WHERE ROLEID = @roleid
    DELETE FROM ROLEADMIN WHERE ROLEID = @roleid
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_drop_user' AND xtype = 'P')
    DROP PROCEDURE sp_drop_user
GO
-- A user with the rows that belong to the user: roles, groups, rights, courses, favourites and
-- notes, text settings.
CREATE PROCEDURE sp_drop_user
    @userid int
AS
    DELETE FROM USERROLE WHERE USERID = @userid
    DELETE FROM GROUPUSER WHERE USERID = @userid
    DELETE FROM UsersRights WHERE UserID = @userid
    DELETE FROM CoursesUsers WHERE UserID = @userid
    DELETE FROM USERPROBLEM WHERE UserID = @userid
    DELETE FROM USERFAVORITETYPE WHERE UserID = @userid
    DELETE FROM UserTextSettings WHERE UserID = @userid
    DELETE FROM USERINFO WHERE USERID = @userid
GO

IF EXISTS (SELECT * FROM sysobjects WHERE name = 'sp_Update_ProblemsContents' AND xtype = 'P')
    DROP PROCEDURE sp_Update_ProblemsContents
GO
-- Links a problem to a content; a link that is already there is only marked as updated.
CREATE PROCEDURE sp_Update_ProblemsContents
    @PROBLEMID int,
    @CONTENTID int
AS
    IF EXISTS (SELECT * FROM PROBLEMSCONTENTS WHERE PROBLEMID = @PROBLEMID AND CONTENTID = @CONTENTID)
        UPDATE PROBLEMSCONTENTS SET LASTUPDATED = getdate() WHERE PROBLEMID = @PROBLEMID AND CONTENTID = @CONTENTID
    ELSE
        INSERT INTO PROBLEMSCONTENTS (PROBLEMID, CONTENTID) VALUES (@PROBLEMID, @CONTENTID)
GO
